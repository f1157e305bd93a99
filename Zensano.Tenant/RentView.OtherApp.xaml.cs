// This file has been auto generated.

#pragma warning disable
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
	[XamlFilePath("Modules\\Rent\\RentView.xaml")]
	public partial class RentView : BindableContentView<RentViewModel>
	{
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private BindableContentView<RentViewModel> @this;
		[GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private CollectionView collectionView;
		private void __InitComponentRuntime()
		{
			this.LoadFromXaml(typeof(RentView));
			@this = this.FindByName<BindableContentView<RentViewModel>>("this");
			collectionView = this.FindByName<CollectionView>("collectionView");
		}
	}
}
