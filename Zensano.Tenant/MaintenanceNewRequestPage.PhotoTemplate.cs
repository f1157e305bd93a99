/*
 * Builds the tile template for each attached photo: a fixed-size grid holding two framed copies of
 * the item's Source image, where the item's IsSelected flag decides which frame is visible. A
 * one-second long press runs the view model's SelectPhotoToRemoveCommand with the photo item.
 * Converters are looked up in page resources first, then application resources.
 */
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class MaintenanceNewRequestPage : BindableNavigablePage<MaintenanceNewRequestViewModel>
    {
        // Tile for one attached photo; a long press selects it for removal.
        private DataTemplate CreatePhotoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var photoGrid = new CTGrid
                {
                    HeightRequest = 88d,
                    WidthRequest = 114d
                };
                // The source is the page, so the path reaches the page's view model; the
                // template's own binding context is the photo item, which has no such command.
                photoGrid.SetBinding(TouchEffect.LongPressCommandProperty, new Binding("BindingContext.SelectPhotoToRemoveCommand", source: this));
                // The path "." passes the whole photo item as the command parameter.
                photoGrid.SetBinding(TouchEffect.LongPressCommandParameterProperty, new Binding("."));
                photoGrid.SetValue(TouchEffect.LongPressDurationProperty, 1000);

                var plainFrame = new CTFrame
                {
                    IsClippedToBounds = true
                };
                plainFrame.SetValue(CTFrame.BackgroundColorProperty, Color.Transparent);
                plainFrame.SetValue(CTFrame.HasShadowProperty, false);
                // Through the negation converter, the plain frame shows only while the item is not
                // selected.
                plainFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", converter: FindConverter("BooleanNegationConverter")));

                var plainImage = new CTImage
                {
                    Aspect = Aspect.AspectFill
                };
                plainImage.SetBinding(Image.SourceProperty, new Binding("Source"));
                plainFrame.Content = plainImage;
                // Both frames share the same grid cell, so the visibility bindings decide which
                // one is seen.
                photoGrid.Children.Add(plainFrame);

                var selectedFrame = new CTFrame
                {
                    IsClippedToBounds = true
                };
                selectedFrame.SetValue(CTFrame.BackgroundColorProperty, Colors.SplashScreenBlue);
                selectedFrame.SetValue(CTFrame.HasShadowProperty, false);
                selectedFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));

                var selectedImage = new CTImage
                {
                    Margin = new Thickness(3d),
                    Aspect = Aspect.AspectFill
                };
                selectedImage.SetBinding(Image.SourceProperty, new Binding("Source"));
                selectedFrame.Content = selectedImage;
                photoGrid.Children.Add(selectedFrame);

                return photoGrid;
            });
        }

        /// <summary>
        /// Returns null when the key is missing or its value is not an IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
