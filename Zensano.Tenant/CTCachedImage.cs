/*
 * Cached image that shows a placeholder while loading and takes its source from a
 * BindableChatPhoto binding context.
 */
using FFImageLoading.Forms;

namespace Zensano.Tenant
{
    public class CTCachedImage : CachedImage
    {
        protected override void OnBindingContextChanged()
        {
            // Any other context, including null, returns early and skips
            // base.OnBindingContextChanged.
            if (!(BindingContext is BindableChatPhoto photo))
                return;

            Source = photo.PhotoSource;

            base.OnBindingContextChanged();
        }

        public CTCachedImage()
        {
            LoadingPlaceholder = Images.CTImagePlaceholder;
        }
    }
}
