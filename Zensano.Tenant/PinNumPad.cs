/*
 * A PIN entry keypad: ten digit keys and a delete key are routed through
 * TapGestureRecognizer_Tapped, which reads the tapped element's ClassId, edits the digit string in
 * _pin, trims it to pinLength, repaints the four pin dots and copies the result into PIN_Text.
 * Bindable styling properties reach the XAML-named keys, labels and dots through
 * PinNumPad_PropertyChanged, which picks one of three Update methods by property name. A PIN_Text
 * written from outside is checked for digits, stored in _pin and replayed through the tap handler
 * with no sender. Each tap briefly flashes the key, and the full key styling is restored about 100
 * ms later on the main thread.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PinNumPad : StackLayout
    {
        /// <summary>
        /// Lowest value ButtonOpacity stores. In the tap handler, a key whose ButtonOpacity is at
        /// or below this counts as hidden, and it is also the dimmed flash value used for visible
        /// keys.
        /// </summary>
        private const double MinButtonOpacity = 0.011;
        /// <summary>
        /// Flash opacity given to a tapped key when the keys are hidden (ButtonOpacity at the
        /// floor), so the tap still shows on screen.
        /// </summary>
        private const double VisibleButtonOpacity = 0.25;
        /// <summary>
        /// Digits entered so far. It is null until the first change, and null += "1" yields "1", so
        /// the first digit needs no set-up. Dot colours and the delete key's enabled look are
        /// derived from its length.
        /// </summary>
        private string _pin;

        /// <summary>
        /// InitializeComponent runs before the handlers are attached, so the named XAML elements
        /// exist before any property change can reach the Update methods.
        /// </summary>
        public PinNumPad()
        {
            InitializeComponent();

            // The control listens to its own bindable property changes, and this handler is what
            // moves every styling value onto the inner elements.
            PropertyChanged += PinNumPad_PropertyChanged;
            PropertyChanging += PinNumPad_PropertyChanging;
        }

        /// <summary>
        /// Detaches the two handlers attached in the constructor.
        /// </summary>
        ~PinNumPad()
        {
            PropertyChanged -= PinNumPad_PropertyChanged;
            PropertyChanging -= PinNumPad_PropertyChanging;
        }


        public Color ButtonBackgroundColor
        {
            get => (Color)GetValue(ButtonBackgroundColorProperty);
            set => SetValue(ButtonBackgroundColorProperty, value);
        }


        public Color ButtonBorderColor
        {
            get => (Color)GetValue(ButtonBorderColorProperty);
            set => SetValue(ButtonBorderColorProperty, value);
        }


        public ImageSource ButtonDeleteImage
        {
            get => (ImageSource)GetValue(ButtonDeleteImageProperty);
            set => SetValue(ButtonDeleteImageProperty, value);
        }


        public int ButtonDeleteImageSize
        {
            get => (int)GetValue(ButtonDeleteImageSizeProperty);
            set => SetValue(ButtonDeleteImageSizeProperty, value);
        }


        public FontAttributes ButtonFontAttributes
        {
            get => (FontAttributes)GetValue(ButtonFontAttributesProperty);
            set => SetValue(ButtonFontAttributesProperty, value);
        }


        public Color ButtonFontColor
        {
            get => (Color)GetValue(ButtonFontColorProperty);
            set => SetValue(ButtonFontColorProperty, value);
        }


        public string ButtonFontFamily
        {
            get => (string)GetValue(ButtonFontFamilyProperty);
            set => SetValue(ButtonFontFamilyProperty, value);
        }


        public int ButtonFontSize
        {
            get => (int)GetValue(ButtonFontSizeProperty);
            set => SetValue(ButtonFontSizeProperty, value);
        }


        public bool ButtonHasShadow
        {
            get => (bool)GetValue(ButtonHasShadowProperty);
            set => SetValue(ButtonHasShadowProperty, value);
        }


        public int ButtonHorizontalSpacing
        {
            get => (int)GetValue(ButtonHorizontalSpacingProperty);
            set => SetValue(ButtonHorizontalSpacingProperty, value);
        }


        /// <summary>
        /// The setter clamps low values, so 0 is stored as 0.011. Only this CLR setter clamps; a
        /// value written straight through SetValue, as bindings do, is stored unchanged.
        /// </summary>
        public double ButtonOpacity
        {
            get => (double)GetValue(ButtonOpacityProperty);
            set => SetValue(ButtonOpacityProperty, value < MinButtonOpacity ? MinButtonOpacity : value);
        }


        public int ButtonSize
        {
            get => (int)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }


        public int ButtonVerticalSpacing
        {
            get => (int)GetValue(ButtonVerticalSpacingProperty);
            set => SetValue(ButtonVerticalSpacingProperty, value);
        }


        /// <summary>
        /// Two-way channel for the entered PIN: the tap handler writes _pin here, and a value set
        /// from outside is validated and copied back into _pin by the PropertyChanged handler.
        /// </summary>
        public string PIN_Text
        {
            get => (string)GetValue(PIN_TextProperty);
            set => SetValue(PIN_TextProperty, value);
        }


        public Color PinDotActiveColor
        {
            get => (Color)GetValue(PinDotActiveColorProperty);
            set => SetValue(PinDotActiveColorProperty, value);
        }


        public Color PinDotBorderColor
        {
            get => (Color)GetValue(PinDotBorderColorProperty);
            set => SetValue(PinDotBorderColorProperty, value);
        }


        public int PinDotDistance
        {
            get => (int)GetValue(PinDotDistanceProperty);
            set => SetValue(PinDotDistanceProperty, value);
        }


        public Color PinDotInactiveColor
        {
            get => (Color)GetValue(PinDotInactiveColorProperty);
            set => SetValue(PinDotInactiveColorProperty, value);
        }


        public double PinDotOpacity
        {
            get => (double)GetValue(PinDotOpacityProperty);
            set => SetValue(PinDotOpacityProperty, value);
        }


        public int PinDotSize
        {
            get => (int)GetValue(PinDotSizeProperty);
            set => SetValue(PinDotSizeProperty, value);
        }


        public int PinDotSpacing
        {
            get => (int)GetValue(PinDotSpacingProperty);
            set => SetValue(PinDotSpacingProperty, value);
        }


        /// <summary>
        /// Sorts property names into three groups. Dot, font and key styling each trigger one
        /// Update method that reapplies every value in its group, not just the changed one.
        /// PIN_Text gets its own validation path.
        /// </summary>
        private void PinNumPad_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(PinDotBorderColor):
                case nameof(PinDotActiveColor):
                case nameof(PinDotOpacity):
                case nameof(PinDotSpacing):
                case nameof(PinDotInactiveColor):
                case nameof(PinDotSize):
                case nameof(PinDotDistance):
                    UpdatePinDotsProperties();
                    break;

                case nameof(ButtonFontSize):
                case nameof(ButtonFontColor):
                case nameof(ButtonFontAttributes):
                case nameof(ButtonFontFamily):
                    UpdateButtonFontProperties();
                    break;

                case nameof(ButtonBorderColor):
                case nameof(ButtonDeleteImage):
                case nameof(ButtonOpacity):
                case nameof(ButtonSize):
                case nameof(ButtonHasShadow):
                case nameof(ButtonHorizontalSpacing):
                case nameof(ButtonVerticalSpacing):
                case nameof(ButtonBackgroundColor):
                case nameof(ButtonDeleteImageSize):
                    UpdatePinButtonsProperties();
                    break;

                // The loop is skipped for a null PIN_Text, because i < null is false. On the first
                // non-digit the text is set to empty, which raises PropertyChanged again and
                // re-enters this case. That nested pass sets _pin to "" and replays the tap
                // handler, so when the outer pass resumes, PIN_Text equals _pin and nothing more
                // happens.
                case nameof(PIN_Text):
                    for (int i = 0; i < PIN_Text?.Length; i++)
                    {
                        if (!char.IsDigit(PIN_Text[i]))
                        {
                            PIN_Text = string.Empty;
                            break;
                        }
                    }

                    // The comparison stops the loop between this handler and the tap handler: the
                    // tap handler writes PIN_Text = _pin, and that write re-enters here with equal
                    // values. Only a value from outside reaches the replay.
                    if (PIN_Text != _pin)
                    {
                        _pin = PIN_Text;
                        // Replaying with the sender being this control matches no key tag, so no
                        // digit changes. The call still applies the pinLength trim, repaints the
                        // dots and syncs PIN_Text. For example, "123456" with pinLength 4 becomes
                        // "1234".
                        TapGestureRecognizer_Tapped(sender, null);
                    }

                    break;
            }
        }

        /// <summary>
        /// Attached in the constructor; takes no action.
        /// </summary>
        private void PinNumPad_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {

        }


        /// <summary>
        /// Key handler for taps and for replays from the PIN_Text path. It works out the tag, edits
        /// _pin, trims, repaints the dots, writes PIN_Text, then schedules the key restyle.
        /// </summary>
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The tag stays empty unless the sender is a Frame, Label or Image. A failed cast, or
            // a null sender's ClassId access, throws and is swallowed. At most one cast can
            // succeed, so the order of the three tries does not matter.
            string tag = string.Empty;
            try
            {
                tag = ((Frame)sender).ClassId;
            }
            catch
            {
            }

            try
            {
                tag = ((Label)sender).ClassId;
            }
            catch
            {
            }

            try
            {
                tag = ((Image)sender).ClassId;
            }
            catch
            {
            }


            // Each digit branch flashes its key and appends one character. A key at ButtonOpacity
            // 0.8 flashes down to 0.011, and a hidden key at 0.011 flashes up to 0.25.
            if (tag == "b1")
            {
                btn1.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "1";
            }
            else if (tag == "b2")
            {
                btn2.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "2";
            }
            else if (tag == "b3")
            {
                btn3.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "3";
            }
            else if (tag == "b4")
            {
                btn4.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "4";
            }
            else if (tag == "b5")
            {
                btn5.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "5";
            }
            else if (tag == "b6")
            {
                btn6.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "6";
            }
            else if (tag == "b7")
            {
                btn7.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "7";
            }
            else if (tag == "b8")
            {
                btn8.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "8";
            }
            else if (tag == "b9")
            {
                btn9.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "9";
            }
            else if (tag == "b0")
            {
                btn0.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                _pin += "0";
            }
            else if (tag == "bd" && deleteImage.Opacity == 1)
            {
                // This branch only runs while deleteImage.Opacity is exactly 1.
                // UpdatePinDotsProperties sets that value only when _pin held at least one digit
                // at its last run, and sets 0.5 otherwise.
                btnd.Opacity = ButtonOpacity <= MinButtonOpacity ? VisibleButtonOpacity : MinButtonOpacity;
                // Deleting from an empty or null PIN leaves _pin unchanged.
                if (_pin?.Length > 0)
                {
                    _pin = _pin.Substring(0, _pin.Length - 1);
                }
            }

            // Digits typed past pinLength are dropped. With pinLength 4, "1234" followed by a tap
            // on 5 gives "12345", which is cut back to "1234".
            if (_pin?.Length > pinLength)
            {
                _pin = _pin.Substring(0, pinLength);
            }

            // The dots are repainted before PIN_Text changes, so the dot state is already current
            // when PIN_Text listeners run.
            UpdatePinDotsProperties();

            // Writing PIN_Text re-enters PinNumPad_PropertyChanged, which finds PIN_Text equal to
            // _pin and stops there.
            if (PIN_Text != _pin)
            {
                PIN_Text = _pin;
            }

            // The wait runs off the UI thread, and the restyle is marshalled back with
            // BeginInvokeOnMainThread because the keys are UI elements. UpdatePinButtonsProperties
            // resets every key's opacity to ButtonOpacity, which ends the flash.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                Device.BeginInvokeOnMainThread(UpdatePinButtonsProperties);
            });
        }

        /// <summary>
        /// Copies the font properties onto the ten digit labels btnt0 to btnt9. The delete key has
        /// no label here. The int font size is widened to the double FontSize expects.
        /// </summary>
        private void UpdateButtonFontProperties()
        {
            btnt1.TextColor = ButtonFontColor;
            btnt2.TextColor = ButtonFontColor;
            btnt3.TextColor = ButtonFontColor;
            btnt4.TextColor = ButtonFontColor;
            btnt5.TextColor = ButtonFontColor;
            btnt6.TextColor = ButtonFontColor;
            btnt7.TextColor = ButtonFontColor;
            btnt8.TextColor = ButtonFontColor;
            btnt9.TextColor = ButtonFontColor;
            btnt0.TextColor = ButtonFontColor;

            btnt1.FontSize = ButtonFontSize * 1d;
            btnt2.FontSize = ButtonFontSize * 1d;
            btnt3.FontSize = ButtonFontSize * 1d;
            btnt4.FontSize = ButtonFontSize * 1d;
            btnt5.FontSize = ButtonFontSize * 1d;
            btnt6.FontSize = ButtonFontSize * 1d;
            btnt7.FontSize = ButtonFontSize * 1d;
            btnt8.FontSize = ButtonFontSize * 1d;
            btnt9.FontSize = ButtonFontSize * 1d;
            btnt0.FontSize = ButtonFontSize * 1d;

            btnt1.FontAttributes = ButtonFontAttributes;
            btnt2.FontAttributes = ButtonFontAttributes;
            btnt3.FontAttributes = ButtonFontAttributes;
            btnt4.FontAttributes = ButtonFontAttributes;
            btnt5.FontAttributes = ButtonFontAttributes;
            btnt6.FontAttributes = ButtonFontAttributes;
            btnt7.FontAttributes = ButtonFontAttributes;
            btnt8.FontAttributes = ButtonFontAttributes;
            btnt9.FontAttributes = ButtonFontAttributes;
            btnt0.FontAttributes = ButtonFontAttributes;

            btnt1.FontFamily = ButtonFontFamily;
            btnt2.FontFamily = ButtonFontFamily;
            btnt3.FontFamily = ButtonFontFamily;
            btnt4.FontFamily = ButtonFontFamily;
            btnt5.FontFamily = ButtonFontFamily;
            btnt6.FontFamily = ButtonFontFamily;
            btnt7.FontFamily = ButtonFontFamily;
            btnt8.FontFamily = ButtonFontFamily;
            btnt9.FontFamily = ButtonFontFamily;
            btnt0.FontFamily = ButtonFontFamily;
        }

        /// <summary>
        /// Applies the key styling to the ten digit frames and btnd, then sizes the grid and the
        /// delete image. It also runs after every tap, which clears any flash opacity.
        /// </summary>
        private void UpdatePinButtonsProperties()
        {
            btn1.Opacity = ButtonOpacity;
            btn2.Opacity = ButtonOpacity;
            btn3.Opacity = ButtonOpacity;
            btn4.Opacity = ButtonOpacity;
            btn5.Opacity = ButtonOpacity;
            btn6.Opacity = ButtonOpacity;
            btn7.Opacity = ButtonOpacity;
            btn8.Opacity = ButtonOpacity;
            btn9.Opacity = ButtonOpacity;
            btn0.Opacity = ButtonOpacity;
            btnd.Opacity = ButtonOpacity;

            btn1.HasShadow = ButtonHasShadow;
            btn2.HasShadow = ButtonHasShadow;
            btn3.HasShadow = ButtonHasShadow;
            btn4.HasShadow = ButtonHasShadow;
            btn5.HasShadow = ButtonHasShadow;
            btn6.HasShadow = ButtonHasShadow;
            btn7.HasShadow = ButtonHasShadow;
            btn8.HasShadow = ButtonHasShadow;
            btn9.HasShadow = ButtonHasShadow;
            btn0.HasShadow = ButtonHasShadow;
            btnd.HasShadow = ButtonHasShadow;

            btn1.BorderColor = ButtonBorderColor;
            btn2.BorderColor = ButtonBorderColor;
            btn3.BorderColor = ButtonBorderColor;
            btn4.BorderColor = ButtonBorderColor;
            btn5.BorderColor = ButtonBorderColor;
            btn6.BorderColor = ButtonBorderColor;
            btn7.BorderColor = ButtonBorderColor;
            btn8.BorderColor = ButtonBorderColor;
            btn9.BorderColor = ButtonBorderColor;
            btn0.BorderColor = ButtonBorderColor;
            btnd.BorderColor = ButtonBorderColor;

            btn1.BackgroundColor = ButtonBackgroundColor;
            btn2.BackgroundColor = ButtonBackgroundColor;
            btn3.BackgroundColor = ButtonBackgroundColor;
            btn4.BackgroundColor = ButtonBackgroundColor;
            btn5.BackgroundColor = ButtonBackgroundColor;
            btn6.BackgroundColor = ButtonBackgroundColor;
            btn7.BackgroundColor = ButtonBackgroundColor;
            btn8.BackgroundColor = ButtonBackgroundColor;
            btn9.BackgroundColor = ButtonBackgroundColor;
            btn0.BackgroundColor = ButtonBackgroundColor;
            btnd.BackgroundColor = ButtonBackgroundColor;

            // A corner radius of half the key size draws each frame as a circle.
            btn1.CornerRadius = ButtonSize / 2f;
            btn2.CornerRadius = ButtonSize / 2f;
            btn3.CornerRadius = ButtonSize / 2f;
            btn4.CornerRadius = ButtonSize / 2f;
            btn5.CornerRadius = ButtonSize / 2f;
            btn6.CornerRadius = ButtonSize / 2f;
            btn7.CornerRadius = ButtonSize / 2f;
            btn8.CornerRadius = ButtonSize / 2f;
            btn9.CornerRadius = ButtonSize / 2f;
            btn0.CornerRadius = ButtonSize / 2f;
            btnd.CornerRadius = ButtonSize / 2f;
            // The delete frame is drawn smaller than a key. With ButtonSize 80, it is 70 wide and
            // 30 high.
            btnd.WidthRequest = ButtonSize - 10d;
            btnd.HeightRequest = (ButtonSize / 2d) - 10d;

            // Four rows and three columns, each ButtonSize wide or high, so every grid cell holds
            // one square key.
            gr0.Height = ButtonSize * 1d;
            gr1.Height = ButtonSize * 1d;
            gr2.Height = ButtonSize * 1d;
            gr3.Height = ButtonSize * 1d;
            gc0.Width = ButtonSize * 1d;
            gc1.Width = ButtonSize * 1d;
            gc2.Width = ButtonSize * 1d;

            numpadGrid.ColumnSpacing = ButtonHorizontalSpacing * 1d;
            numpadGrid.RowSpacing = ButtonVerticalSpacing * 1d;

            // With no ButtonDeleteImage set, the delete image is hidden rather than shown empty.
            deleteImage.IsVisible = ButtonDeleteImage != null;
            deleteImage.Source = ButtonDeleteImage;
            deleteImage.WidthRequest = ButtonDeleteImageSize * 1d;
            deleteImage.HeightRequest = ButtonDeleteImageSize * 1d;
        }

        /// <summary>
        /// Sizes and spaces the four dots, then colours them from the length of _pin. It runs for
        /// dot property changes and after every tap, so the dots and the delete image's opacity
        /// follow each edit.
        /// </summary>
        private void UpdatePinDotsProperties()
        {
            dotFrame.Spacing = PinDotSpacing * 1d;
            // PinDotDistance is applied as a bottom margin on the dot row.
            dotFrame.Margin = new Thickness(0, 0, 0, PinDotDistance * 1d);

            pd1.BorderColor = PinDotBorderColor;
            pd2.BorderColor = PinDotBorderColor;
            pd3.BorderColor = PinDotBorderColor;
            pd4.BorderColor = PinDotBorderColor;

            pd1.WidthRequest = PinDotSize * 1d;
            pd2.WidthRequest = PinDotSize * 1d;
            pd3.WidthRequest = PinDotSize * 1d;
            pd4.WidthRequest = PinDotSize * 1d;
            pd1.HeightRequest = PinDotSize * 1d;
            pd2.HeightRequest = PinDotSize * 1d;
            pd3.HeightRequest = PinDotSize * 1d;
            pd4.HeightRequest = PinDotSize * 1d;

            // A radius of half PinDotSize keeps each dot round.
            pd1.CornerRadius = PinDotSize / 2f;
            pd2.CornerRadius = PinDotSize / 2f;
            pd3.CornerRadius = PinDotSize / 2f;
            pd4.CornerRadius = PinDotSize / 2f;

            // Dot n is active when _pin has at least n characters. For "12", pd1 and pd2 show
            // PinDotActiveColor at full opacity, while pd3 and pd4 show PinDotInactiveColor at
            // PinDotOpacity. A null _pin leaves all four dots inactive.
            if (_pin?.Length > 0)
            {
                pd1.BackgroundColor = PinDotActiveColor;
                pd1.Opacity = 1;
            }
            else
            {
                pd1.BackgroundColor = PinDotInactiveColor;
                pd1.Opacity = PinDotOpacity;
            }

            if (_pin?.Length > 1)
            {
                pd2.BackgroundColor = PinDotActiveColor;
                pd2.Opacity = 1;
            }
            else
            {
                pd2.BackgroundColor = PinDotInactiveColor;
                pd2.Opacity = PinDotOpacity;
            }

            if (_pin?.Length > 2)
            {
                pd3.BackgroundColor = PinDotActiveColor;
                pd3.Opacity = 1;
            }
            else
            {
                pd3.BackgroundColor = PinDotInactiveColor;
                pd3.Opacity = PinDotOpacity;
            }

            if (_pin?.Length > 3)
            {
                pd4.BackgroundColor = PinDotActiveColor;
                pd4.Opacity = 1;
            }
            else
            {
                pd4.BackgroundColor = PinDotInactiveColor;
                pd4.Opacity = PinDotOpacity;
            }

            // This opacity is both the delete key's visual cue and the condition the tap handler
            // checks before deleting, so it must stay exactly 1 whenever a digit is present.
            if (_pin?.Length > 0)
            {
                deleteImage.Opacity = 1;
            }
            else
            {
                deleteImage.Opacity = 0.5;
            }
        }
    }

}
