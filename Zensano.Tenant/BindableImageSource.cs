/*
 * Pairs an image source with a Guid id for binding; only Id raises change notifications through
 * SetProperty, while Source is a plain property.
 */
using System;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableImageSource : BaseViewModel
    {
        private Guid id;

        public BindableImageSource(ImageSource source, Guid id)
        {
            Source = source;
            Id = id;
        }

        public Guid Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public ImageSource Source { get; set; }
    }
}
