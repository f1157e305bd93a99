using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    /// <summary>
    /// XAML markup extension that turns a resource key into a binding on ResourceLoader's indexer,
    /// so the displayed text follows culture changes. Key is the content property, so it can be
    /// written without naming it.
    /// </summary>
    [ContentProperty("Key")]
    public class StringExtension : IMarkupExtension<BindingBase>
    {
        public IValueConverter Converter  { get; set; }
        public string          Key        { get; set; }
        public string          StringFormat { get; set; }
        private readonly ResourceLoader loader;

        public StringExtension ()
        {
            this.loader = ResourceLoader.Instance;
        }

        BindingBase IMarkupExtension<BindingBase>.ProvideValue(IServiceProvider serviceProvider)
        {
            // Missing keys and blank values throw while the XAML loads, rather than showing empty
            // text.
            if (string.IsNullOrWhiteSpace(this.Key))
            {
                throw new ArgumentException("Key is empty");
            }

            var loader = this.loader;
            StringResource resource = this.loader.GetString(this.Key);
            if (resource == null)
            {
                throw new ArgumentException("Could not find resource for key \"" + this.Key + "\"");
            }

            if (string.IsNullOrWhiteSpace(resource.Value))
            {
                throw new ArgumentException("Value for key: \"" + this.Key + "\" does not exist");
            }

            // The path "[Key].Value" calls the loader's indexer, which returns the cached
            // StringResource; its Value change notifications refresh the target. The loader is
            // used as the binding source.
            return new Binding($"[{this.Key}].Value", BindingMode.Default, this.Converter, null, this.StringFormat, loader);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as IMarkupExtension<BindingBase>).ProvideValue(serviceProvider);
        }
    }
}
