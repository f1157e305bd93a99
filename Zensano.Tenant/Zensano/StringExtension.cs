/*
 * A XAML markup extension that turns a resource key into a binding on the shared ResourceLoader,
 * with path "[Key].Value", instead of returning a fixed string. Before building the binding it
 * checks that the key is not blank and resolves to a non-blank value, throwing otherwise, so a bad
 * key fails when the XAML loads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano
{
	// You exclude the 'Extension' suffix when using in Xaml markup
	[ContentProperty("Key")]
	public class StringExtension : IMarkupExtension<BindingBase>
	{
		private readonly Zensano.Tenant.ResourceLoader loader;

		public StringExtension()
		{
			loader = Zensano.Tenant.ResourceLoader.Instance;
		}

		//optional convert between value and localized value
		public IValueConverter Converter { get; set; }
		//Key to use in resources file
		public string Key { get; set; }
		//optional string format
		public string StringFormat { get; set; }

		BindingBase IMarkupExtension<BindingBase>.ProvideValue(IServiceProvider serviceProvider)
		{
			// Blank keys, unknown keys and blank values all throw here, at XAML load time.
			if (string.IsNullOrWhiteSpace(Key)) throw new ArgumentException($"{nameof(Key)} is empty");

			var loader = this.loader;
			var resourceValue = this.loader.GetString(Key);

			if (resourceValue == null) throw new ArgumentException($"Could not find resource for key \"{Key}\"");
			if (string.IsNullOrWhiteSpace(resourceValue.Value)) throw new ArgumentException($"Value for key: \"{Key}\" does not exist");

			// For Key "Greeting" the path is "[Greeting].Value", read through the loader's
			// indexer.
			var bindingPath = string.Format($"[{Key}].Value");
			var bindingMode = BindingMode.Default;

			// The loader is the binding source, so the binding reads through its indexer rather
			// than copying the value.
			return new Binding(bindingPath, bindingMode, Converter, null, StringFormat, loader);
		}

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			return (this as IMarkupExtension<BindingBase>).ProvideValue(serviceProvider);
		}
	}
}
