/*
 * Builds the chat input bar in code: an auto-growing editor and a send arrow side by side in a
 * two-column grid. All bindings are by path against the inherited BindingContext, which must
 * expose Message, SendMessageCommand and SendMessageCircleOpacity.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    /// <summary>
    /// The chat input bar: a growing editor for the message and a send button.
    /// </summary>
    public class CTChatInputBarView : ContentView
    {
        public CTChatInputBarView() : base()
        {
            var editor = new CTEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.Transparent,
                FontFamily = Fonts.NunitoRegular,
                FontSize = 16,
                PlaceholderColor = Colors.CasaTextLight,
                TextColor = Colors.DarkBlueTextColor,
                VerticalOptions = LayoutOptions.Center
            };
            editor.SetBinding(Editor.TextProperty, "Message");
            // The placeholder comes from the StringExtension markup extension with key
            // WriteSomething, called directly with a null service provider to obtain a binding.
            editor.SetBinding(InputView.PlaceholderProperty, ((IMarkupExtension<BindingBase>)new StringExtension { Key = "WriteSomething" }).ProvideValue(null));

            var sendTap = new TapGestureRecognizer();
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, "SendMessageCommand");

            // End alignment keeps the arrow at the bottom of the row as the editor grows taller.
            var sendImage = new CTImage
            {
                HeightRequest = 32,
                Source = Images.BlueArrowButton,
                VerticalOptions = LayoutOptions.End,
                WidthRequest = 32
            };
            sendImage.SetBinding(OpacityProperty, "SendMessageCircleOpacity");
            sendImage.GestureRecognizers.Add(sendTap);

            // The star column gives the editor all the width left after the auto-sized arrow
            // column.
            var grid = new Grid
            {
                ColumnSpacing = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            grid.Children.Add(editor, 0, 0);
            grid.Children.Add(sendImage, 1, 0);

            Content = grid;
        }
    }
}
