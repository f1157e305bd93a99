/*
 * Builds the new maintenance request page in code. Converters and styles go into Resources first,
 * then a vertical form of category and unit pickers, subject and details editors, time-of-day
 * choices, permission options and attachments, followed by a submit area. Each control is bound by
 * property path to the page's binding context. IsLoading, through the negation converter, switches
 * between the spinner and the form with its actions. Item templates for appointments and photos
 * are filled lazily by small loader objects that call back into the page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

namespace Zensano.Tenant
{
    public partial class MaintenanceNewRequestPage : BindableNavigablePage<MaintenanceNewRequestViewModel>
    {
        private MaintenanceNewRequestPage @this;
        private CTEditor messageEditor;

        private void InitializeComponent()
        {
            var booleanNegationConverter = new BooleanNegationConverter();

            var checkboxImageSource = new BooleanToImageSourceConverter();
            checkboxImageSource.SetValue(BooleanToImageSourceConverter.InvalidImageProperty, (ImageSource)Images.Circle17);
            checkboxImageSource.SetValue(BooleanToImageSourceConverter.ValidImageProperty, (ImageSource)Images.RoundCheckbox27);

            var selectedItemColorConverter = new BooleanToColorConverter();
            selectedItemColorConverter.SetValue(BooleanToColorConverter.InvalidColorProperty, Colors.GreyBlue);
            selectedItemColorConverter.SetValue(BooleanToColorConverter.ValidColorProperty, Colors.SplashScreenBlue);

            var toggleColorConverter = new BooleanToColorConverter();
            toggleColorConverter.SetValue(BooleanToColorConverter.InvalidColorProperty, Colors.GreyTextColor2);
            toggleColorConverter.SetValue(BooleanToColorConverter.ValidColorProperty, Colors.White);

            var mandatorySign = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(8, 0, 0, 0) },
                    new Setter { Property = Label.FontSizeProperty, Value = 14d },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Red }
                }
            };
            var mandatoryResources = new ResourceDictionary { { "MandatorySign", mandatorySign } };

            @this = this;

            Title = "New request";
            BackgroundColor = Color.White;

            Resources.Add("BooleanNegationConverter", booleanNegationConverter);
            Resources.Add("CheckboxImageSource", checkboxImageSource);
            Resources.Add("BooleanToSelectedItemColorConverter", selectedItemColorConverter);
            Resources.Add("BooleanToToggleColorConverter", toggleColorConverter);

            Resources.Add(new Style(typeof(CTFrame))
            {
                Class = "MaintenanceInputContainer",
                Setters = { new Setter { Property = CTFrame.PaddingProperty, Value = PlatformValue<Thickness>("12", "12,6") } }
            });
            Resources.Add(new Style(typeof(CTGrid))
            {
                Class = "AddPhotosFrameContainer",
                Setters = { new Setter { Property = Layout.PaddingProperty, Value = PlatformValue<Thickness>("0,16", "12,16") } }
            });
            Resources.Add(new Style(typeof(RadioButton))
            {
                Class = "Default",
                Setters = { new Setter { Property = RadioButton.FontSizeProperty, Value = PlatformValue<double>("12", "10") } }
            });
            Resources.Add(new Style(typeof(Label))
            {
                Class = "AddPhotosFrameLabel",
                Setters = { new Setter { Property = View.MarginProperty, Value = PlatformValue<Thickness>("0", "0,-5,0,0") } }
            });

            var timeOfDayTemplate = new DataTemplate();
            ((IDataTemplate)timeOfDayTemplate).LoadTemplate = new TimeOfDayTemplateLoader
            {
                parentValues = new object[] { timeOfDayTemplate, this },
                root = this
            }.LoadDataTemplate;
            Resources.Add("PickingTemplate", timeOfDayTemplate);

            var photoTemplate = new DataTemplate();
            ((IDataTemplate)photoTemplate).LoadTemplate = new PhotoTemplateLoader
            {
                parentValues = new object[] { photoTemplate, this },
                root = this
            }.LoadDataTemplate;
            Resources.Add("PhotoTemplate", photoTemplate);

            Resources.Add(mandatoryResources);

            var loadingIndicator = new ActivityIndicator
            {
                Margin = new Thickness(0, 0, 0, 22),
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");

            // Category picker
            var categoryLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            categoryLabel.SetBinding(Label.TextProperty, "SelectedCategory.Name");
            var categoryPicker = new CTFrame
            {
                Padding = new Thickness(12, 14),
                BorderColor = Colors.FormBorderGrey,
                CornerRadius = 12f,
                VerticalOptions = LayoutOptions.Center,
                Content = new Grid { Children = { new CTGrid { Children = { categoryLabel, CreateArrow() } } } }
            };
            var categoryTap = new TapGestureRecognizer();
            categoryTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenCategoriesPickerCommand");
            categoryPicker.GestureRecognizers.Add(categoryTap);

            // Unit picker
            var unitTitle = new Label
            {
                Margin = new Thickness(0, 16, 0, 4),
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor
            };
            unitTitle.SetBinding(VisualElement.IsVisibleProperty, "MultipleUnits");
            unitTitle.SetBinding(Label.TextProperty, Translate("PickTheUnit"));

            var unitLabel = new Label
            {
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            unitLabel.SetBinding(Label.TextProperty, "SavedUnit.Name");
            var unitPicker = new CTFrame
            {
                Padding = new Thickness(12, 14),
                BorderColor = Colors.FormBorderGrey,
                CornerRadius = 12f,
                VerticalOptions = LayoutOptions.Center,
                Content = new Grid { Children = { new CTGrid { Children = { unitLabel, CreateArrow() } } } }
            };
            var unitTap = new TapGestureRecognizer();
            unitTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenUnitsPickerCommand");
            unitPicker.GestureRecognizers.Add(unitTap);

            var unitGrid = new CTGrid { Padding = new Thickness(0), Children = { unitPicker } };
            unitGrid.SetBinding(VisualElement.IsVisibleProperty, "MultipleUnits");
            var unitContainer = new CTFrame
            {
                Padding = new Thickness(0),
                BorderColor = Colors.FormBorderGrey,
                CornerRadius = 12f,
                VerticalOptions = LayoutOptions.Center,
                Content = unitGrid
            };
            unitContainer.SetBinding(VisualElement.IsVisibleProperty, "MultipleUnits");

            // Subject
            var subjectTitle = new Label { FontSize = 16, TextColor = Colors.DarkBlueTextColor };
            subjectTitle.SetBinding(Label.TextProperty, Translate("Subject"));

            var subjectLengthSpan = new Span();
            subjectLengthSpan.SetBinding(Span.TextProperty, "Subject.Length");
            var subjectLimitSpan = new Span();
            subjectLimitSpan.SetBinding(Span.TextProperty, "SubjectLengthLimit");
            var subjectLength = new FormattedString();
            subjectLength.Spans.Add(subjectLengthSpan);
            subjectLength.Spans.Add(new Span { Text = "/" });
            subjectLength.Spans.Add(subjectLimitSpan);

            var subjectLengthLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Opacity = 0.5,
                TextColor = Colors.DarkBlueTextColor,
                FormattedText = subjectLength
            };

            var subjectHeader = new StackLayout
            {
                Margin = new Thickness(0, 16, 0, 4),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    subjectTitle,
                    new Label { Style = mandatorySign, Text = "*", VerticalOptions = LayoutOptions.Center },
                    subjectLengthLabel
                }
            };
            Grid.SetRow(subjectHeader, 0);

            messageEditor = new CTEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.White,
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            messageEditor.SetBinding(Editor.TextProperty, "Subject");
            messageEditor.TextChanged += SubjectEditor_TextChanged;

            var messageFrame = new CTFrame
            {
                BorderColor = Colors.FormBorderGrey,
                CornerRadius = 12f,
                StyleClass = new List<string> { "MaintenanceInputContainer" },
                Content = new CTGrid { Children = { messageEditor } }
            };
            var messageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            messageTap.Tapped += MessageFrame_Tapped;
            messageFrame.GestureRecognizers.Add(messageTap);

            // Details
            var detailsTitle = new Label { FontSize = 16, TextColor = Colors.DarkBlueTextColor };
            detailsTitle.SetBinding(Label.TextProperty, Translate("Details"));
            var detailsHeader = new StackLayout
            {
                Margin = new Thickness(0, 16, 0, 4),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    detailsTitle,
                    new Label { Style = mandatorySign, Text = "*", VerticalOptions = LayoutOptions.Center }
                }
            };
            Grid.SetRow(detailsHeader, 0);

            var detailsEditor = new CTEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                FontFamily = Fonts.NunitoBold,
                FontSize = 16,
                Keyboard = Keyboard.Chat,
                TextColor = Colors.DarkBlueTextColor
            };
            detailsEditor.SetBinding(Editor.TextProperty, "Detail");
            var detailsFrame = new CTFrame
            {
                BorderColor = Colors.FormBorderGrey,
                CornerRadius = 12f,
                StyleClass = new List<string> { "MaintenanceInputContainer" },
                Content = new CTGrid { Children = { detailsEditor } }
            };

            // Preferred appointment
            var appointmentTitle = new Label
            {
                Margin = new Thickness(0, 20, 0, 4),
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor
            };
            appointmentTitle.SetBinding(Label.TextProperty, Translate("WhatTimeOfTheDayWorksBestForYou"));

            var appointments = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            BindableLayout.SetItemTemplate(appointments, timeOfDayTemplate);
            appointments.SetBinding(BindableLayout.ItemsSourceProperty, "PreferredAppointments");
            appointments.SetBinding(RadioButtonGroup.SelectedValueProperty, "SelectedAppointmentId");
            var appointmentFrame = new CTFrame
            {
                HasShadow = false,
                HeightRequest = 42,
                HorizontalOptions = LayoutOptions.Start,
                Content = appointments
            };

            // Permission to enter
            var permissionTitle = new Label
            {
                Margin = new Thickness(0, 16, 0, 4),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(permissionTitle, 0);
            permissionTitle.SetBinding(Label.TextProperty, Translate("PermissionToEnter"));

            var permissionOptions = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children =
                {
                    CreatePermissionOption(true, "HasPermissionToEnter", "Yes", checkboxImageSource),
                    CreatePermissionOption(false, "HasNotPermissionToEnter", "No", checkboxImageSource)
                }
            };

            // Photos
            var addPhotoLabel = new Label { FontSize = 16, TextColor = Colors.DarkBlueTextColor, StyleClass = new List<string> { "AddPhotosFrameLabel" } };
            addPhotoLabel.SetBinding(Label.TextProperty, Translate("Attachments"));
            var addPhoto = new CTGrid
            {
                StyleClass = new List<string> { "AddPhotosFrameContainer" },
                Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new CTImage { HeightRequest = 24, Source = Images.Staple24 }, addPhotoLabel } } }
            };
            var addPhotoTap = new TapGestureRecognizer();
            addPhotoTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddPhotoCommand");
            addPhoto.GestureRecognizers.Add(addPhotoTap);

            var photos = new StackLayout { Orientation = StackOrientation.Horizontal };
            BindableLayout.SetItemTemplate(photos, photoTemplate);
            photos.SetBinding(BindableLayout.ItemsSourceProperty, "ImageSources");

            var form = new StackLayout
            {
                Children =
                {
                    categoryPicker,
                    unitTitle,
                    unitContainer,
                    subjectHeader,
                    messageFrame,
                    detailsHeader,
                    detailsFrame,
                    appointmentTitle,
                    appointmentFrame,
                    permissionTitle,
                    permissionOptions,
                    addPhoto,
                    photos
                }
            };
            form.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: booleanNegationConverter));

            // Submit
            var sendingIndicator = new ActivityIndicator
            {
                HeightRequest = 48,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            sendingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsSendingRequest");
            sendingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsSendingRequest");

            var submitButton = new CTButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 150
            };
            submitButton.SetBinding(CTButton.CTEnabledProperty, new Binding("IsButtonDisabled", converter: booleanNegationConverter));
            submitButton.SetBinding(CTButton.CommandProperty, "SendMaintenanceRequestCommand");
            submitButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSendingRequest", converter: booleanNegationConverter));
            submitButton.SetBinding(CTButton.TextProperty, Translate("Submit"));

            var actions = new CTGrid
            {
                Margin = new Thickness(0, 30, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                Children = { sendingIndicator, submitButton }
            };
            actions.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoading", converter: booleanNegationConverter));

            Content = new Grid
            {
                Children =
                {
                    new ScrollView
                    {
                        Margin = new Thickness(20, 0, 20, 10),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                        Content = new StackLayout { Children = { loadingIndicator, form, actions } }
                    }
                }
            };
        }

        /// <summary>
        /// Builds one Yes or No row. A tap sends value as the parameter of
        /// TogglePermissionToEnterCommand, while the boolean at checkedPath picks the image: with
        /// HasPermissionToEnter true the Yes row shows the round checkbox, and with it false that
        /// row shows the plain circle.
        /// </summary>
        private StackLayout CreatePermissionOption(bool value, string checkedPath, string textKey, IValueConverter checkboxImageSource)
        {
            var checkbox = new CTImage
            {
                HeightRequest = 26,
                WidthRequest = 26
            };
            checkbox.SetBinding(Image.SourceProperty, new Binding(checkedPath, converter: checkboxImageSource));

            var checkboxFrame = new CTFrame
            {
                BackgroundColor = Colors.White,
                CornerRadius = 13f,
                HeightRequest = 26,
                WidthRequest = 26,
                Content = checkbox
            };
            Grid.SetColumn(checkboxFrame, 0);

            var label = new Label
            {
                Margin = new Thickness(8, 0, 0, 0),
                FontFamily = Fonts.NunitoRegular,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Colors.TextGrey,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, Translate(textKey));

            // The first column is fixed at 26 to match the checkbox frame, and the label takes the
            // remaining width.
            var option = new CTGrid
            {
                Margin = new Thickness(0, 0, 0, 8),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(26) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { checkboxFrame, label }
            };
            var tap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                CommandParameter = value
            };
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "TogglePermissionToEnterCommand");
            option.GestureRecognizers.Add(tap);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { option }
            };
        }

        /// <summary>
        /// Rotating the right arrow by 90 degrees makes it point down. A new Image is made per call
        /// because each picker needs its own child view.
        /// </summary>
        private static Image CreateArrow()
        {
            return new Image
            {
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = 8,
                HorizontalOptions = LayoutOptions.End,
                Rotation = 90,
                Source = Images.DarkBlueRightArrow,
                VerticalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// Turns a localization key into a binding through the StringExtension markup extension,
        /// called with a null service provider. Callers pass the result to SetBinding for
        /// translated text.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new StringExtension { Key = key }).ProvideValue(null);
        }

        /// <summary>
        /// Takes the Android value first and the iOS value second, written in the text form XAML
        /// uses, such as "12,6" for a Thickness.
        /// </summary>
        private static OnPlatform<T> PlatformValue<T>(string android, string ios)
        {
            var value = new OnPlatform<T>();
            value.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = android });
            value.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = ios });
            return value;
        }

        private sealed class TimeOfDayTemplateLoader
        {
            internal object[] parentValues;
            internal MaintenanceNewRequestPage root;

            /// <summary>
            /// Runs each time the template is instantiated, for example once per item of
            /// PreferredAppointments, and builds new content from a freshly created template.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.CreateTimeOfDayItemTemplate().CreateContent();
            }
        }

        private sealed class PhotoTemplateLoader
        {
            internal object[] parentValues;
            internal MaintenanceNewRequestPage root;

            internal object LoadDataTemplate()
            {
                return root.CreatePhotoItemTemplate().CreateContent();
            }
        }
    }
}
