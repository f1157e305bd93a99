using System;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CTEntry control.
    /// </summary>
    public class CTEntry : Entry
    {
        /// <summary>
        /// The float literal widens to exactly 6.0 and is the default for UnderlineSpacingProperty.
        /// </summary>
        public const double UnderlineSpacingDefaultValue = 6.0f;

        /// <summary>
        /// The CursorColor property.
        /// </summary>
        public static readonly BindableProperty CursorColorProperty =
            BindableProperty.Create(nameof(CursorColor), typeof(Color), typeof(CTEntry), null);

        /// <summary>
        /// The DrawUnderline property.
        /// </summary>
        public static readonly BindableProperty DrawUnderlineProperty =
            BindableProperty.Create(nameof(DrawUnderline), typeof(bool), typeof(CTEntry), false);

        /// <summary>
        /// The Return_Type property.
        /// </summary>
        public static readonly BindableProperty Return_TypeProperty =
            BindableProperty.Create(nameof(Return_Type), typeof(ReturnType), typeof(CTEntry), ReturnType.Done);

        /// <summary>
        /// The TextChangedCommand property.
        /// </summary>
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableProperty.Create(nameof(TextChangedCommand), typeof(Command<TextChangedEventArgs>), typeof(CTEntry), null, propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Bindings write through SetValue, not the CLR setter, so this routes a non-null
                // command through the setter to subscribe TextChanged. The value written equals
                // the current one, so this callback does not fire again.
                var command = newValue as Command<TextChangedEventArgs>;
                if (command != null)
                {
                    var CTEntry = bindable as CTEntry;
                    if (CTEntry != null)
                        CTEntry.TextChangedCommand = command;
                }
            });

        /// <summary>
        /// The TextRightInset property.
        /// </summary>
        public static readonly BindableProperty TextRightInsetProperty =
            BindableProperty.Create(nameof(TextRightInset), typeof(double), typeof(CTEntry), 0.0);

        /// <summary>
        /// The UnderlineFocused property.
        /// </summary>
        public static readonly BindableProperty UnderlineFocusedColorProperty =
            BindableProperty.Create(nameof(UnderlineFocusedColor), typeof(Color), typeof(CTEntry), null);

        /// <summary>
        /// The UnderlineHeight property.
        /// </summary>
        public static readonly BindableProperty UnderlineHeightProperty =
            BindableProperty.Create(nameof(UnderlineHeight), typeof(double), typeof(CTEntry), 1.0);

        /// <summary>
        /// The UnderlineSpacing property.
        /// </summary>
        public static readonly BindableProperty UnderlineSpacingProperty =
            BindableProperty.Create(nameof(UnderlineSpacing), typeof(double), typeof(CTEntry), UnderlineSpacingDefaultValue);

        /// <summary>
        /// The UnderlineUnFocused property.
        /// </summary>
        public static readonly BindableProperty UnderlineUnfocusedColorProperty =
            BindableProperty.Create(nameof(UnderlineUnfocusedColor), typeof(Color), typeof(CTEntry), null);

        /// <summary>
        /// This private event hides Entry.Completed. It fires only through InvokeCompleted, not
        /// when the base Entry raises its own Completed.
        /// </summary>
        event EventHandler Completed;
		public event Action<CTEntry> BackPressed;

		public CTEntry() : base()
        {
            // Goto is subscribed exactly once per instance, so a completion moves focus only one
            // step along the Next chain.
            Completed += Goto;
        }

        ~CTEntry()
        {
            // Removing a handler that was never added does nothing, so this runs whether or not a
            // command was ever set.
            TextChanged -= CKEntry_TextChanged;
            Completed -= Goto;
        }

        /// <summary>
        /// Gets or sets the CursorColor.
        /// </summary>
        public Color CursorColor
        {
            get => (Color)GetValue(CursorColorProperty);
            set => SetValue(CursorColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the DrawUnderline.
        /// </summary>
        public bool DrawUnderline
        {
            get => (bool)GetValue(DrawUnderlineProperty);
            set => SetValue(DrawUnderlineProperty, value);
        }

        /// <summary>
        /// Gets or sets the Next.
        /// </summary>
        public CTEntry Next
        {
            // A plain property, not bindable, so it must be set in code. Null ends the chain, and
            // Goto then does nothing.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Return_Type.
        /// </summary>
        public ReturnType Return_Type
        {
            get => (ReturnType)GetValue(Return_TypeProperty);
            set => SetValue(Return_TypeProperty, value);
        }

        /// <summary>
        /// Gets or sets the TextChangedCommand.
        /// </summary>
        public Command<TextChangedEventArgs> TextChangedCommand
        {
            get => (Command<TextChangedEventArgs>)GetValue(TextChangedCommandProperty);
            set
            {
                SetValue(TextChangedCommandProperty, value);
                // A null command leaves any existing subscription in place; CKEntry_TextChanged
                // then does nothing because of the null check.
                if (value != null)
                {
                    // Removing before adding keeps exactly one subscription. Otherwise each
                    // assignment would add a handler and run the command once more per text
                    // change.
                    TextChanged -= CKEntry_TextChanged;
                    TextChanged += CKEntry_TextChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the TextRightInsetProperty.
        /// </summary>
        public double TextRightInset
        {
            get => (double)GetValue(TextRightInsetProperty);
            set => SetValue(TextRightInsetProperty, value);
        }

        /// <summary>
        /// Gets or sets the UnderlineFocused.
        /// </summary>
        public Color UnderlineFocusedColor
        {
            get => (Color)GetValue(UnderlineFocusedColorProperty);
            set => SetValue(UnderlineFocusedColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the UnderlineHeight.
        /// </summary>
        public double UnderlineHeight
        {
            get => (double)GetValue(UnderlineHeightProperty);
            set => SetValue(UnderlineHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the UnderlineSpacing.
        /// </summary>
        public double UnderlineSpacing
        {
            get => (double)GetValue(UnderlineSpacingProperty);
            set => SetValue(UnderlineSpacingProperty, value);
        }

        /// <summary>
        /// Gets or sets the UnderlineUnfocused.
        /// </summary>
        public Color UnderlineUnfocusedColor
        {
            get => (Color)GetValue(UnderlineUnfocusedColorProperty);
            set => SetValue(UnderlineUnfocusedColorProperty, value);
        }

        /// <summary>
        /// Event handler for the TextChanged event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        void CKEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The raw TextChangedEventArgs become the command parameter, so the command must take
            // that type.
            TextChangedCommand?.Execute(e);
        }

        /// <summary>
        /// Goes to the next control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void Goto(object sender, EventArgs e)
        {
            // The sender is checked rather than this, so a sender that is not a CTEntry moves no
            // focus.
            var entry = sender as CTEntry;
            if (entry != null && entry.Next != null)
                entry.Next.Focus();
        }

        /// <summary>
        /// Invokes the Completed event on the Entry.
        /// </summary>
        public void InvokeCompleted()
        {
            // EventArgs are passed as null, so handlers must not read e.
            Completed?.Invoke(this, null);
        }

		public void OnBackPressed()
		{
			BackPressed?.Invoke(this);
		}
	}
}
