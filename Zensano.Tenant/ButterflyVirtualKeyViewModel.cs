/*
 * Holds the URL and loading flag that the instructions page binds to, raising change notifications
 * through SetProperty.
 */
using System;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace Zensano.Tenant
{
  public class ButterflyVirtualKeyViewModel : BaseViewModel, IDefaultControlTemplateUser
  {
    bool _isLoading;
    string _url;
    public ButterflyVirtualKeyViewModel(string url)
    {
      Url = url;
      // Starts true so the page shows as loading until its Navigated handler sets the flag to
      // false.
      IsLoading = true;
    }
    /// <summary>
    /// These overrides supply a left arrow icon with no click handler and the default color.
    /// </summary>
    public override string LeftIcon => Images.BlueLeftArrow18;
    public override EventHandler LeftIconClick => null;
    public override Color LeftIconColor => Color.Default;
    [LocalizedString]
    public override string PageTitle => LocalizedString("KeyInstructions");
    public string Url
    {
      get { return _url; }
      set { SetProperty(ref _url, value); }
    }
    public bool IsLoading
    {
      get { return _isLoading; }
      set { SetProperty(ref _isLoading, value); }
    }
  }
}
