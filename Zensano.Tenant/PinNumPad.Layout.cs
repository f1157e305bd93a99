/*
 * Builds a PIN pad in code: a row of dots above a 3×4 grid of tappable digit cells and a delete
 * cell. Each cell's ClassId is "b" plus its key, the form AddPinDigit strips to choose between
 * adding a digit and deleting one. The number of dots in dotFrame is the PIN progress: AddPinDigit
 * adds one per digit and raises PinEntered when the count reaches pinLength.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{

    public partial class PinNumPad : StackLayout
    {
        /// <summary>
        /// Compared against the number of dots in dotFrame, not against enteredPin's length.
        /// </summary>
        int pinLength = 4;
        string enteredPin = "";

        StackLayout dotFrame;
        Frame pd1;
        Frame pd2;
        Frame pd3;
        Frame pd4;
        Grid numpadGrid;
        RowDefinition gr0;
        RowDefinition gr1;
        RowDefinition gr2;
        RowDefinition gr3;
        ColumnDefinition gc0;
        ColumnDefinition gc1;
        ColumnDefinition gc2;
        Frame btn1;
        Label btnt1;
        Frame btn2;
        Label btnt2;
        Frame btn3;
        Label btnt3;
        Frame btn4;
        Label btnt4;
        Frame btn5;
        Label btnt5;
        Frame btn6;
        Label btnt6;
        Frame btn7;
        Label btnt7;
        Frame btn8;
        Label btnt8;
        Frame btn9;
        Label btnt9;
        Frame btn0;
        Label btnt0;
        Frame btnd;
        Image deleteImage;

        public delegate void PinEntredHandler(object sender, string e);
        public event PinEntredHandler PinEntered;
        public event EventHandler Deleted;
        public event EventHandler DeleteHeld;

        /// <summary>
        /// Must run before AddPinDigit or ClearDotFrame touches dotFrame or deleteImage. The PINDot
        /// style stored in dotFrame's resources is the one AddPinDigit looks up for new dots.
        /// </summary>
        private void InitializeComponent()
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            VerticalOptions = LayoutOptions.CenterAndExpand;
            BackgroundColor = Color.Transparent;

            var pinDotStyle = new Style(typeof(Frame));
            pinDotStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) });
            pinDotStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            pinDotStyle.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 7f });
            pinDotStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 14d });
            pinDotStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 14d });

            dotFrame = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 0, 0, 20),
                Spacing = 10
            };
            dotFrame.Resources.Add("PINDot", pinDotStyle);

            pd1 = new Frame { Style = pinDotStyle };
            pd2 = new Frame { Style = pinDotStyle };
            pd3 = new Frame { Style = pinDotStyle };
            pd4 = new Frame { Style = pinDotStyle };
            dotFrame.Children.Add(pd1);
            dotFrame.Children.Add(pd2);
            dotFrame.Children.Add(pd3);
            dotFrame.Children.Add(pd4);
            Children.Add(dotFrame);

            numpadGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColumnSpacing = 25,
                RowSpacing = 25
            };

            var digitButtonStyle = new Style(typeof(Frame));
            digitButtonStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) });
            digitButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0) });
            digitButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            digitButtonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            numpadGrid.Resources.Add("DigitButton", digitButtonStyle);

            var digitNumberStyle = new Style(typeof(Label));
            digitNumberStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 40d });
            digitNumberStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            digitNumberStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            digitNumberStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            numpadGrid.Resources.Add("DigitNumber", digitNumberStyle);

            gr0 = new RowDefinition { Height = 66 };
            gr1 = new RowDefinition { Height = 66 };
            gr2 = new RowDefinition { Height = 66 };
            gr3 = new RowDefinition { Height = 66 };
            numpadGrid.RowDefinitions.Add(gr0);
            numpadGrid.RowDefinitions.Add(gr1);
            numpadGrid.RowDefinitions.Add(gr2);
            numpadGrid.RowDefinitions.Add(gr3);

            gc0 = new ColumnDefinition { Width = 66 };
            gc1 = new ColumnDefinition { Width = 66 };
            gc2 = new ColumnDefinition { Width = 66 };
            numpadGrid.ColumnDefinitions.Add(gc0);
            numpadGrid.ColumnDefinitions.Add(gc1);
            numpadGrid.ColumnDefinitions.Add(gc2);

            AddDigitButton("1", 0, 0, digitButtonStyle, digitNumberStyle, out btn1, out btnt1);
            AddDigitButton("2", 1, 0, digitButtonStyle, digitNumberStyle, out btn2, out btnt2);
            AddDigitButton("3", 2, 0, digitButtonStyle, digitNumberStyle, out btn3, out btnt3);
            AddDigitButton("4", 0, 1, digitButtonStyle, digitNumberStyle, out btn4, out btnt4);
            AddDigitButton("5", 1, 1, digitButtonStyle, digitNumberStyle, out btn5, out btnt5);
            AddDigitButton("6", 2, 1, digitButtonStyle, digitNumberStyle, out btn6, out btnt6);
            AddDigitButton("7", 0, 2, digitButtonStyle, digitNumberStyle, out btn7, out btnt7);
            AddDigitButton("8", 1, 2, digitButtonStyle, digitNumberStyle, out btn8, out btnt8);
            AddDigitButton("9", 2, 2, digitButtonStyle, digitNumberStyle, out btn9, out btnt9);
            AddDigitButton("0", 1, 3, digitButtonStyle, digitNumberStyle, out btn0, out btnt0);

            btnd = new Frame { Style = digitButtonStyle, ClassId = "bd" };
            Grid.SetColumn(btnd, 2);
            Grid.SetRow(btnd, 3);
            AddTapHandler(btnd);
            numpadGrid.Children.Add(btnd);

            deleteImage = new Image
            {
                ClassId = "bd",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(deleteImage, 2);
            Grid.SetRow(deleteImage, 3);
            AddTapHandler(deleteImage);
            numpadGrid.Children.Add(deleteImage);

            Children.Add(numpadGrid);
        }

        void AddDigitButton(string digit, int column, int row, Style buttonStyle, Style numberStyle, out Frame button, out Label text)
        {
            // The label sits on top of the frame in the same cell. Both get the same ClassId and a
            // tap handler, so a tap on either one gives the same key.
            button = new Frame { Style = buttonStyle, ClassId = "b" + digit };
            Grid.SetColumn(button, column);
            Grid.SetRow(button, row);
            AddTapHandler(button);
            numpadGrid.Children.Add(button);

            text = new Label { Text = digit, Style = numberStyle, ClassId = "b" + digit };
            Grid.SetColumn(text, column);
            Grid.SetRow(text, row);
            AddTapHandler(text);
            numpadGrid.Children.Add(text);
        }

        void AddTapHandler(View view)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += TapGestureRecognizer_Tapped;
            view.GestureRecognizers.Add(tap);
        }

        void AddPinDigit(string digitValue)
        {
            if (digitValue == null) return;
            // Strips the prefix, so "b7" becomes "7" and "bd" becomes "d". Any keyed tap also
            // clears the delete icon.
            if (digitValue.Contains("b"))
            {
                deleteImage.Source = null;
                digitValue = digitValue.Replace("b", "");
            }

            if (digitValue == "d")
            {
                if (dotFrame.Children.Count > 0)
                {
                    // Drops the last dot and digit. SetBinding restores the icon from the
                    // BindingContext's Ic_PinDelete.
                    dotFrame.Children.RemoveAt(dotFrame.Children.Count - 1);
                    if (enteredPin.Length > 0) enteredPin = enteredPin.Substring(0, enteredPin.Length - 1);
                    deleteImage.SetBinding(Image.SourceProperty, "Ic_PinDelete");
                    Deleted?.Invoke(this, EventArgs.Empty);
                }
                return;
            }

            // Example: with three dots, "7" adds the fourth dot and appends "7" to enteredPin, and
            // PinEntered fires with the whole string. Later digits are ignored until a delete or a
            // clear.
            if (dotFrame.Children.Count < pinLength)
            {
                dotFrame.Children.Add(new Frame() { Style = (Style)dotFrame.Resources["PINDot"] });
                enteredPin += digitValue;

                if (dotFrame.Children.Count == pinLength)
                {
                    PinEntered?.Invoke(this, enteredPin);
                }

            }
            else
            {
                return;
            }

        }

        public void ClearDotFrame()
        {
            // Null until InitializeComponent has run, in which case nothing is reset.
            if (dotFrame != null)
            {
                dotFrame.Children.Clear();
                enteredPin = "";
            }
            else
            {
                return;
            }
            deleteImage.Source = null;
        }
    }

}
