/*
 * Builds a framed entry whose title shows as a placeholder while the entry is empty and unfocused,
 * and moves above the frame once it has focus or text. Bindable properties forward their values
 * into the inner entry and frame. The entry's TextChanged handler applies the optional phone mask,
 * writes the result into Text and raises ValidateInput. Focus changes re-run UpdateTitle and raise
 * ScrollToBottom. UpdateTitle is the single place that chooses between placeholder and floating
 * title, so every change of Title, MandatorySign, focus or text passes through it.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// An entry with a title that floats above it once the entry has focus or text.
    /// </summary>
    public class CTFloatingLabelInput : ContentView
    {
        /// <summary>
        /// The Title property.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CTFloatingLabelInput), null, propertyChanged: OnTitleChanged);

        /// <summary>
        /// The Text property.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CTFloatingLabelInput), null, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CTFloatingLabelInput)bindable).entry.Text = (string)newValue;
            });

        /// <summary>
        /// The InputIsValid property.
        /// </summary>
        public static readonly BindableProperty InputIsValidProperty =
            BindableProperty.Create(nameof(InputIsValid), typeof(bool), typeof(CTFloatingLabelInput), true, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CTFloatingLabelInput)bindable).frame.BorderColor = (bool)newValue ? Colors.FormBorderGrey : Colors.RentBalanceRed;
            });

        /// <summary>
        /// The IsMasked property.
        /// </summary>
        public static readonly BindableProperty IsMaskedProperty =
            BindableProperty.Create(nameof(IsMasked), typeof(bool), typeof(CTFloatingLabelInput), false, propertyChanged: (bindable, oldValue, newValue) =>
            {
                // Turning the mask on reformats the current text at once. Turning it off leaves
                // the masked text as it is.
                var input = (CTFloatingLabelInput)bindable;
                if ((bool)newValue)
                    input.entry.Text = PhoneMask(input.entry.Text);
            });

        /// <summary>
        /// The Keyboard property.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(CTFloatingLabelInput), Keyboard.Default, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CTFloatingLabelInput)bindable).entry.Keyboard = (Keyboard)newValue;
            });

        /// <summary>
        /// The MaxLength property.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(CTFloatingLabelInput), int.MaxValue, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((CTFloatingLabelInput)bindable).entry.MaxLength = (int)newValue;
            });

        /// <summary>
        /// The MandatorySign property.
        /// </summary>
        public static readonly BindableProperty MandatorySignProperty =
            BindableProperty.Create(nameof(MandatorySign), typeof(string), typeof(CTFloatingLabelInput), null, propertyChanged: OnTitleChanged);

        /// <summary>
        /// Created once in the constructor. The property-changed callbacks reach into these
        /// controls directly, so they exist before any property change can arrive.
        /// </summary>
        readonly CTEntry entry;
        readonly CTFrame frame;
        readonly Label mandatorySignLabel;
        readonly Label titleLabel;
        readonly StackLayout titleLayout;

        /// <summary>
        /// Raised when the entry gets focus, so the page can scroll it into view.
        /// </summary>
        public event EventHandler ScrollToBottom;

        /// <summary>
        /// Raised when the text changes, so the page can validate it.
        /// </summary>
        public event EventHandler ValidateInput;

        /// <summary>
        /// Builds the title row, the framed entry and the outer stack, and wires the entry events.
        /// It ends with UpdateTitle so the title row starts hidden.
        /// </summary>
        public CTFloatingLabelInput() : base()
        {
            titleLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 12,
                TextColor = Colors.CasaTextLight
            };
            // Stays hidden until UpdateTitle finds a non-empty MandatorySign.
            mandatorySignLabel = new Label
            {
                FontSize = 12,
                IsVisible = false,
                TextColor = Color.Red
            };
            titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                Children = { titleLabel, mandatorySignLabel }
            };

            entry = new CTEntry
            {
                CursorColor = Colors.DarkBlueTextColor,
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                HeightRequest = 50,
                PlaceholderColor = Colors.CasaTextLight,
                TextColor = Colors.DarkBlueTextColor
            };
            // The entry follows this control's own IsEnabled through a binding whose source is
            // this view.
            entry.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));
            // Focus floats the title and asks the page to scroll. Losing focus only re-evaluates
            // the title, so an empty entry goes back to the placeholder.
            entry.Focused += (sender, e) =>
            {
                UpdateTitle();
                ScrollToBottom?.Invoke(this, EventArgs.Empty);
            };
            entry.Unfocused += (sender, e) => UpdateTitle();
            entry.TextChanged += Entry_TextChanged;

            // The left padding insets the text from the rounded border; InputIsValid later
            // switches the border between grey and red.
            frame = new CTFrame
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Colors.FormBorderGrey,
                Content = entry,
                CornerRadius = 9,
                HasShadow = false,
                Padding = new Thickness(16, 0, 0, 0)
            };

            Content = new StackLayout
            {
                Spacing = 4,
                Children = { titleLayout, frame }
            };

            UpdateTitle();
        }

        /// <summary>
        /// Gets or sets the Title.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Gets or sets the Text.
        /// </summary>
        public string Text
        {
            // Text is two-way by default and is written from Entry_TextChanged, so a bound source
            // receives the masked value rather than the raw typing.
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Gets or sets the InputIsValid.
        /// </summary>
        public bool InputIsValid
        {
            get => (bool)GetValue(InputIsValidProperty);
            set => SetValue(InputIsValidProperty, value);
        }

        /// <summary>
        /// Gets or sets the IsMasked. When true the text is kept in the phone format (555) 123-4567.
        /// </summary>
        public bool IsMasked
        {
            get => (bool)GetValue(IsMaskedProperty);
            set => SetValue(IsMaskedProperty, value);
        }

        /// <summary>
        /// Gets or sets the Keyboard.
        /// </summary>
        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        /// <summary>
        /// Gets or sets the MaxLength.
        /// </summary>
        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Gets or sets the MandatorySign.
        /// </summary>
        public string MandatorySign
        {
            get => (string)GetValue(MandatorySignProperty);
            set => SetValue(MandatorySignProperty, value);
        }

        /// <summary>
        /// Shared by Title and MandatorySign, since both feed the placeholder and the title row.
        /// </summary>
        static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CTFloatingLabelInput)bindable).UpdateTitle();
        }

        /// <summary>
        /// Keeps at most the first ten digits, drops every other character, and formats by how many
        /// remain. Example: "5551234567" becomes (555) 123-4567, "55512" becomes (555) 12, "55"
        /// becomes (55, and text without digits becomes empty.
        /// </summary>
        static string PhoneMask(string text)
        {
            var digits = new string((text ?? string.Empty).Where(char.IsDigit).Take(10).ToArray());

            if (digits.Length == 0)
                return string.Empty;
            if (digits.Length <= 3)
                return $"({digits}";
            if (digits.Length <= 6)
                return $"({digits.Substring(0, 3)}) {digits.Substring(3)}";

            return $"({digits.Substring(0, 3)}) {digits.Substring(3, 3)}-{digits.Substring(6)}";
        }

        /// <summary>
        /// Setting entry.Text to the masked value raises TextChanged again, and this call returns
        /// early. The nested call then sees matching text and updates Text, the title and
        /// validation once. Example: typing 4 after "(555) 123" gives "(555) 1234"; the mask turns
        /// it into "(555) 123-4", which is written back and accepted on the second pass.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = IsMasked ? PhoneMask(e.NewTextValue) : e.NewTextValue;
            if (entry.Text != text)
            {
                entry.Text = text;
                return;
            }

            // TextProperty's callback sets entry.Text to the value it already holds, which raises
            // no further TextChanged.
            Text = text;
            UpdateTitle();
            ValidateInput?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Example: with Title "Email" and MandatorySign "*", an empty unfocused entry shows the
        /// placeholder "Email*". On focus the placeholder clears, and the row with Email and a red
        /// * appears above the frame.
        /// </summary>
        void UpdateTitle()
        {
            // Any non-empty text floats the title, so a single space counts.
            var floating = entry.IsFocused || !string.IsNullOrEmpty(entry.Text);

            titleLabel.Text = Title;
            mandatorySignLabel.Text = MandatorySign;
            mandatorySignLabel.IsVisible = !string.IsNullOrEmpty(MandatorySign);
            titleLayout.IsVisible = floating;
            entry.Placeholder = floating ? null : Title + MandatorySign;
        }
    }
}
