/*
 * Builds a row of single-character entry boxes, one per DigitCount, and keeps an
 * ObservableCollection of the digits typed into them. Setting DigitCount rebuilds the boxes from
 * the control's "DigitBackground" and "Digit" styles and wires each box's text, focus and
 * back-press events. Text edits add, replace or remove items in Digits, and each such collection
 * change is passed to DigitEnteredCommand as a DigitAdjustmentArgs. Focus handling moves the caret
 * to the first empty box unless the user taps a gap between filled boxes, and raises
 * ScrollToBottom. A small view model for one PIN digit shows white when entered and transparent
 * otherwise.
 */
using Zensano.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DigitalInputControl : StackLayout
    {
        /// <summary>
        /// Entry boxes in display order; index i here matches the i-th child frame built by
        /// UpdateDigits.
        /// </summary>
        private IList<CTEntry> _digitElements;
        /// <summary>
        /// Digits in the order they were typed; changes to this collection, not to the boxes, are
        /// what reach DigitEnteredCommand.
        /// </summary>
        private ObservableCollection<int> _digits;
        private IToastProvider _toastProvider = new ToastProvider();
        /// <summary>
        /// The rebuild runs in the changing callback with the incoming value, so the boxes already
        /// exist once DigitCount reports the new count.
        /// </summary>
        public static readonly BindableProperty DigitCountProperty = BindableProperty.Create(nameof(DigitCount), typeof(int), typeof(DigitalInputControl), 0, BindingMode.TwoWay, propertyChanged: DigitCount_PropertyChanged, propertyChanging: DigitCount_PropertyChanging);
        public static readonly BindableProperty DigitEnteredCommandProperty = BindableProperty.Create(nameof(DigitEnteredCommand), typeof(Command<DigitAdjustmentArgs>), typeof(DigitalInputControl), null,BindingMode.TwoWay);


        public event EventHandler ScrollToBottom;
        /// <summary>
        /// DigitCount is still its default of 0 here, so no boxes exist until a value is bound or
        /// set.
        /// </summary>
        public DigitalInputControl()
        {
            InitializeComponent();

            Digits.CollectionChanged += Digits_CollectionChanged;
            UpdateDigits(DigitCount);
        }

        private IList<CTEntry> DigitElements
        {
            get
            {
                if (_digitElements is null)
                    return _digitElements = new List<CTEntry>();

                return _digitElements;
            }
        }
        private ObservableCollection<int> Digits
        {
            get
            {
                if (_digits is null)
                    return _digits = new ObservableCollection<int>();

                return _digits;
            }
        }
        public int DigitCount
        {
            get { return (int)GetValue(DigitCountProperty); }
            set { SetValue(DigitCountProperty, value); }
        }

        public Command<DigitAdjustmentArgs> DigitEnteredCommand
        {
            get { return (Command<DigitAdjustmentArgs>)GetValue(DigitEnteredCommandProperty); }
            set { SetValue(DigitEnteredCommandProperty, value); }
        }
        /// <summary>
        /// Detaches the handler the constructor attached to the collection.
        /// </summary>
        ~DigitalInputControl()
        {
            Digits.CollectionChanged -= Digits_CollectionChanged;
        }

        private static void DigitCount_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void DigitCount_PropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as DigitalInputControl).UpdateDigits((int)newValue);

        }

        /// <summary>
        /// Maps collection edits to command arguments. Add sends the new digit, Remove sends a
        /// plain removal, and Replace also sends the index of the focused box. Any other action,
        /// such as Reset or Move, throws.
        /// </summary>
        private void Digits_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    var additionArgs = DigitAdjustmentArgs.AsAddition(int.Parse(e.NewItems[0].ToString()));
                    DigitEnteredCommand?.Execute(additionArgs);

                    break;

                case NotifyCollectionChangedAction.Remove:

                    var removalArgs = DigitAdjustmentArgs.AsRemoval();
                    DigitEnteredCommand?.Execute(removalArgs);

                    break;
                case NotifyCollectionChangedAction.Replace:
                    var ind = GetIndexFocusedEntry();
                    var eventArgs = DigitAdjustmentArgs.AsReplacing(int.Parse(e.NewItems[0].ToString()),ind);
                    DigitEnteredCommand?.Execute(eventArgs);

                    break;

                default:
                    throw new NotSupportedException("DigitalInputControl only works with adding or removing items to the Digits memory storage.");
            }
        }

        /// <summary>
        /// A back press inside a run of filled boxes only clears that box, which lets
        /// Entry_TextChanged mark the slot. Otherwise it drops the last digit and moves focus to
        /// the box that held it. Errors are swallowed.
        /// </summary>
        private void Entry_BackPressed(CTEntry pressed)
        {
            try
            {
                var ind = GetIndexFocusedEntry();
                if (ind < Digits.Count - 1 && !string.IsNullOrEmpty(DigitElements[ind + 1].Text))
                {
                    DigitElements[ind].Text = "";
                }
                else if (Digits.Count > 0)
                {
                    var count = Digits.Count - 1 < 0 ? 0 : Digits.Count - 1;
                    Digits.RemoveAt(count);
                    DigitElements[count].Text = "";
                    DigitElements[count].Focus();
                }
            }
            catch (Exception)
            { }

        }

        /// <summary>
        /// Example with four boxes holding "1","","3","". Focusing box 1 meets cond1 and finds no
        /// other empty box before index 2, so focus stays there to fill the gap. Focusing box 3
        /// meets cond3, but box 1 is empty, so focus jumps to box 1.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            ScrollToBottom?.Invoke(sender, e);
            var ind = GetIndexFocusedEntry();

            var ind_lastEntered = GetIndexOfLastEntered();

            bool cond1 = ind > 0 && ind < DigitCount - 1
                && !string.IsNullOrEmpty(DigitElements[ind - 1].Text)
                && !string.IsNullOrEmpty(DigitElements[ind + 1].Text);

            bool cond2 = ind == 0
                && !string.IsNullOrEmpty(DigitElements[ind + 1].Text);

            bool cond3 = ind == DigitCount - 1
                && !string.IsNullOrEmpty(DigitElements[ind - 1].Text);

            if (cond1 || cond2 || cond3)
            {

                //check if any others are empty
                var prev_empty_available = false;
                for (var i = 0; i < ind_lastEntered; i++)
                {
                    if (i != ind && string.IsNullOrEmpty(DigitElements[i].Text))
                    {
                        prev_empty_available = true;
                    }
                }

                if (!prev_empty_available)
                {
                    return;
                }
            }

            // Moves focus to the first empty box, whatever box received focus.
            for (var i = 0; i < DigitCount; i++)
            {
                if (string.IsNullOrEmpty(DigitElements[i].Text))
                {
                    DigitElements[i].Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// Digits beyond six are trimmed before the new text is handled.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Digits.Count > 6)
            {
                Digits.RemoveAt(Digits.Count - 1);
            }
            try
            {
                var ind = GetIndexFocusedEntry();

                //If someone entered before ind
                if (ind < Digits.Count - 1
                    && !string.IsNullOrEmpty(DigitElements[ind + 1].Text))
                {
                    if (Regex.Match(e.NewTextValue, @"\d").Success)
                    {
                        int.TryParse((sender as CTEntry).Text, out  var dig);
                        Digits[ind] = dig;
                    }
                    else
                    {
                        // A non-digit leaves Int32.MinValue in the slot as an empty marker, and
                        // the box is cleared.
                        Digits[ind] = Int32.MinValue;
                        this.DigitElements[ind].Text = string.Empty;
                    }
                    return;
                }

                var count = DigitElements.Count;

                if (Regex.Match(e.NewTextValue, @"\d").Success)
                {
                    int.TryParse((sender as CTEntry).Text, out  var dig);
                    Digits.Add(dig);
                    // Moves to the box after the last digit, or stays on the last box once all are
                    // filled. With four boxes, the third digit focuses box 3, and the fourth keeps
                    // box 3.
                    DigitElements[Digits.Count < count ? Digits.Count : count - 1].Focus();
                }
                else if (ind == 5)
                {
                    DigitElements[ind].Text = "";
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        this.DigitElements[ind].Focus();
                        Digits.RemoveAt(ind);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns -1 when no box has focus.
        /// </summary>
        private int GetIndexFocusedEntry()
        {
            var val = -1;

            for (var i = 0; i < DigitCount; i++)
            {
                if (DigitElements[i].IsFocused)
                {
                    val = i;
                    break;
                }
            }


            return val;
        }

        /// <summary>
        /// Returns 0 both when only box 0 is filled and when every box is empty.
        /// </summary>
        private int GetIndexOfLastEntered()
        {
            var val = 0;

            for (var i = DigitCount - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(DigitElements[i].Text))
                {
                    val = i;
                    break;
                }
            }


            return val;
        }

        /// <summary>
        /// Removes the old boxes and frames before building count new ones. Digits itself is left
        /// as it is.
        /// </summary>
        private void UpdateDigits(int count)
        {
            DigitElements.Clear();
            Children.Clear();

            var height_frame = this.Resources["DigitBackground"] as Style;
            for (var i = 0; i < count; i++)
            {
                var frame = new CTFrame()
                {
                    Style = height_frame
                };

                Grid.SetColumn(frame, i);

                var entry = new CTEntry()
                {
                    MaxLength = 1,
                    Style = this.Resources["Digit"] as Style
                };
                entry.TextChanged += Entry_TextChanged;
                entry.Focused += Entry_Focused;
                entry.BackPressed += Entry_BackPressed;

                frame.Content = entry;
                Children.Add(frame);

                DigitElements.Add(entry);
            }
        }

        /// <summary>
        /// Each pass removes one digit, which raises one Remove command, and blanks one box.
        /// Focusing box 0 afterwards needs DigitCount to be at least 1.
        /// </summary>
        public void Clear()
        {
            for (var i = 0; i < DigitCount; i++)
            {
                if (Digits.Count > 0)
                {
                    Digits.RemoveAt(Digits.Count - 1);
                }

                DigitElements[i].Text = null;
            }

            DigitElements[0].Focus();
        }
    }

    public class BindableEnteredPinDigitModel : BaseViewModel
    {
        private Color _color;
        private bool _entered;
        private int _index;

        public BindableEnteredPinDigitModel(int index, bool entered)
        {
            Index = index;
            Entered = entered;
            // Runs after Entered, so a new model starts transparent even when entered is true,
            // until Entered is set again.
            Color = Color.Transparent;
        }

        public Color Color
        {
            get => _color;
            set => SetProperty(ref _color, value);
        }

        /// <summary>
        /// Setting Entered also sets Color, to white when true and transparent when false.
        /// </summary>
        public bool Entered
        {
            get => _entered;
            set
            {
                SetProperty(ref _entered, value);
                Color = value ? Colors.White : Color.Transparent;
            }
        }

        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }
    }
}
