/*
 * Shows a chosen image in the page's image control and copies that source, its file name and its
 * file id onto the bound view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant.Controls.Compound
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CTPreviewPage : BindableNavigablePage<CTPreviewPageViewModel>
    {
        public CTPreviewPage(CTPreviewPageViewModel vm) : base(vm)
        {
            InitializeComponent();
        }


        public void SetImageSource(ImageSource source, string fileName, Guid fileId)
        {
            // Relies on the constructor's InitializeComponent call, which creates the named
            // imageSource element.
            imageSource.Source = source;

            ViewModel.FileId = fileId;
            ViewModel.SelectedImageSource = source;
            ViewModel.FileName = fileName;
        }
    }
}
