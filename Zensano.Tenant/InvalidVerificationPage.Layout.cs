/*
 * Builds the page's view tree in code as three panels: the initial "not verified" message, the
 * contact form and the submission confirmation. Each panel's visibility is bound to its own
 * view-model flag. Every panel's button is hidden while IsBusy is true, and a spinner is shown in
 * its place. Helpers build the round icon frames, the form inputs and the spinners, and Translate
 * turns a text key into a binding.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvalidVerificationPage : BindableNavigablePage<InvalidVerificationViewModel>
    {
        private void InitializeComponent()
        {
            var negationConverter = new BooleanNegationConverter();

            var infoTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(50d, 10d) },
                    new Setter { Property = Label.FontFamilyProperty, Value = Fonts.NunitoRegular },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.TextColorProperty, Value = Colors.GreyTextColor2 }
                }
            };

            var helpTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(50d, 10d) },
                    new Setter { Property = Label.FontFamilyProperty, Value = Fonts.NunitoRegular },
                    new Setter { Property = Label.FontSizeProperty, Value = 16d },
                    new Setter { Property = Label.TextDecorationsProperty, Value = TextDecorations.Underline },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = Label.TextColorProperty, Value = Colors.SplashScreenBlue }
                }
            };

            var errorTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(50d, 7d, 50d, 0d) },
                    new Setter { Property = Label.FontFamilyProperty, Value = Fonts.NunitoRegular },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                    new Setter { Property = Label.TextColorProperty, Value = Colors.RentBalanceRed }
                }
            };

            var styles = new ResourceDictionary();
            styles.Add("InfoText", infoTextStyle);
            styles.Add("HelpText", helpTextStyle);
            styles.Add("ErrorText", errorTextStyle);
            styles.Add("BooleanToOpacityConverter", new BooleanToOpacityConvertor());

            BackgroundColor = Color.White;
            Resources.Add("BooleanNegationConverter", negationConverter);
            Resources.Add(styles);

            var root = new StackLayout();

            // Initial state
            var initialState = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            initialState.SetBinding(VisualElement.IsVisibleProperty, "IsInitialState");
            initialState.Children.Add(CreateIconFrame(Colors.LightRed, Images.BotMagnifierIcon, new Thickness(0d, 54d, 0d, 0d)));

            var initialTexts = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

            var oopsLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 24d,
                Style = infoTextStyle,
                TextColor = Colors.DarkBlueTextColor
            };
            oopsLabel.SetBinding(Label.TextProperty, Translate("Oops"));
            initialTexts.Children.Add(oopsLabel);

            var notVerifiedLabel = new Label { Style = infoTextStyle };
            notVerifiedLabel.SetBinding(Label.TextProperty, Translate("WeDidntManageToVerifyYourAccount"));
            initialTexts.Children.Add(notVerifiedLabel);

            var getHelpLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = helpTextStyle
            };
            getHelpLabel.SetBinding(Label.TextProperty, Translate("GetHelp"));
            var getHelpTap = new TapGestureRecognizer();
            getHelpTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoToEnterAdditionalInfoCommand");
            getHelpLabel.GestureRecognizers.Add(getHelpTap);
            initialTexts.Children.Add(getHelpLabel);

            initialState.Children.Add(initialTexts);

            var initialButtons = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            var closeButton = new CTButton
            {
                Margin = new Thickness(0d, 24d),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 150d
            };
            closeButton.SetBinding(CTButton.CommandProperty, "CloseApplicationCommand");
            closeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: negationConverter));
            closeButton.SetBinding(CTButton.TextProperty, Translate("Close"));
            initialButtons.Children.Add(closeButton);
            initialButtons.Children.Add(CreateBusyIndicator());
            initialState.Children.Add(initialButtons);

            root.Children.Add(initialState);

            // Enter info state
            var enterInfoState = new StackLayout
            {
                Margin = new Thickness(35d, 24d),
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            enterInfoState.SetBinding(VisualElement.IsVisibleProperty, "IsEnterInfoState");

            var form = new StackLayout
            {
                Spacing = 0d,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var troubleLabel = new Label
            {
                Margin = new Thickness(0d, 0d, 0d, 27d),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 15d,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Colors.DarkBlueTextColor
            };
            troubleLabel.SetBinding(Label.TextProperty, Translate("ItLooksLikeYouAreHavingTroubleLoggingIn"));
            form.Children.Add(troubleLabel);

            var firstNameInput = CreateInput("FirstName", "FirstName");
            firstNameInput.SetValue(CTFloatingLabelInput.InputIsValidProperty, true);
            firstNameInput.SetValue(CTFloatingLabelInput.IsMaskedProperty, false);
            firstNameInput.SetValue(CTFloatingLabelInput.KeyboardProperty, Keyboard.Chat);
            form.Children.Add(firstNameInput);

            var lastNameInput = CreateInput("MandatoryLastName", "LastName");
            lastNameInput.SetValue(CTFloatingLabelInput.InputIsValidProperty, true);
            lastNameInput.IsEnabled = false;
            form.Children.Add(lastNameInput);

            var emailInput = CreateInput("MandatoryEmail", "Email");
            emailInput.SetBinding(CTFloatingLabelInput.InputIsValidProperty, "EmailIsValid");
            emailInput.SetValue(CTFloatingLabelInput.IsMaskedProperty, false);
            emailInput.SetValue(CTFloatingLabelInput.KeyboardProperty, Keyboard.Email);
            emailInput.ValidateInput += Email_ValidateInput;
            form.Children.Add(emailInput);

            var wrongEmailLabel = new Label { Style = errorTextStyle };
            wrongEmailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("EmailIsValid", converter: negationConverter));
            wrongEmailLabel.SetBinding(Label.TextProperty, Translate("WrongEmailFormat"));
            form.Children.Add(wrongEmailLabel);

            var cellPhoneInput = CreateInput("MandatoryCellPhone", "CellPhone");
            cellPhoneInput.SetValue(CTFloatingLabelInput.InputIsValidProperty, true);
            cellPhoneInput.IsEnabled = false;
            form.Children.Add(cellPhoneInput);

            var propertyNameInput = CreateInput("PropertyName", "PropertyName");
            propertyNameInput.SetValue(CTFloatingLabelInput.InputIsValidProperty, true);
            propertyNameInput.SetValue(CTFloatingLabelInput.IsMaskedProperty, false);
            propertyNameInput.SetValue(CTFloatingLabelInput.KeyboardProperty, Keyboard.Chat);
            form.Children.Add(propertyNameInput);

            enterInfoState.Children.Add(form);

            var submitButtons = new StackLayout
            {
                Margin = new Thickness(0d, 24d, 0d, 0d),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            var submitButton = new CTButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 150d
            };
            submitButton.SetBinding(CTButton.CTEnabledProperty, "FormIsValid");
            submitButton.SetBinding(CTButton.CommandProperty, "SubmitDataCommand");
            submitButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: negationConverter));
            submitButton.SetBinding(CTButton.TextProperty, Translate("Submit"));
            submitButtons.Children.Add(submitButton);
            submitButtons.Children.Add(CreateBusyIndicator());
            enterInfoState.Children.Add(submitButtons);

            root.Children.Add(enterInfoState);

            // Submitted state
            var submittedState = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };
            submittedState.SetBinding(VisualElement.IsVisibleProperty, "IsSubmittedState");

            var submittedContent = new StackLayout
            {
                Spacing = 80d,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            submittedContent.Children.Add(CreateIconFrame(Colors.PropertyCardBackground, Images.BotWelcomeIcon155, null));

            var thankYouSpan = new Span { FontFamily = Fonts.NunitoBold };
            thankYouSpan.SetBinding(Span.TextProperty, Translate("ThankYouForYourSubmission"));
            var contactSpan = new Span { FontFamily = Fonts.NunitoRegular };
            contactSpan.SetBinding(Span.TextProperty, Translate("WeWillContactYouSoon"));
            var formattedText = new FormattedString();
            formattedText.Spans.Add(thankYouSpan);
            formattedText.Spans.Add(contactSpan);

            var thankYouLabel = new Label
            {
                FontFamily = Fonts.NunitoRegular,
                FontSize = 15d,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Colors.DarkBlueTextColor,
                FormattedText = formattedText
            };
            submittedContent.Children.Add(thankYouLabel);
            submittedState.Children.Add(submittedContent);

            var leaveButtons = new StackLayout
            {
                Margin = new Thickness(25d, 24d),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            var leaveButton = new CTButton
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 165d
            };
            leaveButton.SetBinding(CTButton.CommandProperty, "CloseApplicationCommand");
            leaveButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: negationConverter));
            leaveButton.SetBinding(CTButton.TextProperty, Translate("LeaveApp"));
            leaveButtons.Children.Add(leaveButton);
            leaveButtons.Children.Add(CreateBusyIndicator());
            submittedState.Children.Add(leaveButtons);

            root.Children.Add(submittedState);

            Content = new ScrollView { Content = root };
        }

        private static BindingBase Translate(string key)
        {
            // Runs the StringExtension markup extension in code with no service provider and
            // returns the binding it yields for the key.
            return ((IMarkupExtension<BindingBase>)new StringExtension { Key = key }).ProvideValue(null);
        }

        private static CTFrame CreateIconFrame(Color backgroundColor, string imageSource, Thickness? margin)
        {
            var frame = new CTFrame
            {
                HeightRequest = 254d,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 254d
            };
            // A null margin, as passed for the submitted-state icon, keeps the frame's default
            // margin.
            if (margin.HasValue)
            {
                frame.SetValue(CTFrame.MarginProperty, margin.Value);
            }
            frame.SetValue(CTFrame.PaddingProperty, new Thickness(0d));
            frame.SetValue(CTFrame.BackgroundColorProperty, backgroundColor);
            // 127 is half of the 254 width and height, so the frame renders as a circle.
            frame.SetValue(CTFrame.CornerRadiusProperty, 127f);
            frame.SetValue(CTFrame.HasShadowProperty, false);

            var image = new Image
            {
                HeightRequest = 202d,
                HorizontalOptions = LayoutOptions.Center,
                Source = imageSource,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 160d
            };
            frame.SetValue(ContentView.ContentProperty, image);
            return frame;
        }

        private static CTFloatingLabelInput CreateInput(string titleKey, string textPath)
        {
            var input = new CTFloatingLabelInput
            {
                Margin = new Thickness(0d, 25d, 0d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The title is a translation key, while textPath is a view-model property path, for
            // example "MandatoryEmail" and "Email".
            input.SetBinding(CTFloatingLabelInput.TitleProperty, Translate(titleKey));
            input.SetBinding(CTFloatingLabelInput.TextProperty, textPath);
            return input;
        }

        private static ActivityIndicator CreateBusyIndicator()
        {
            var indicator = new ActivityIndicator
            {
                HeightRequest = 48d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Both bindings follow IsBusy, so the spinner only runs while it is visible.
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            return indicator;
        }
    }
}
