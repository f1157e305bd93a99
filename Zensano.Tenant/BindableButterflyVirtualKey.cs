/*
 * Maps one keychain user's key details to bindable properties and a tap command that hands this
 * wrapper to the caller's async callback.
 */
using System.Threading.Tasks;

using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
  public class BindableButterflyVirtualKey
  {
    readonly System.Func<BindableButterflyVirtualKey, Task> _onVirtualKeyTappped;
    public BindableButterflyVirtualKey(Zensano.Data.KeychainUserDetails keychainUserDetails, System.Func<BindableButterflyVirtualKey, Task> onVirtualKeyTappped)
    {
      InstructionsUrl = keychainUserDetails.InstructionsUrl;
      Pin = keychainUserDetails.Pin;
      QrCodeImageUrl = keychainUserDetails.QrCodeImageUrl;
      // A non-null SMS number wins, even when it is empty; the email is used only when the number
      // is null.
      Recipient = keychainUserDetails.SmsNumber ?? keychainUserDetails.Email;
      _onVirtualKeyTappped = onVirtualKeyTappped;
      // Taps that arrive while the callback's task is still running do not start another run.
      TappedCommand = new AsyncCommand(OnVirtualKeyTappedAsync, allowsMultipleExecutions: false);
    }
    public string InstructionsUrl { get; set; }
    public string Pin { get; set; }
    public string QrCodeImageUrl { get; set; }
    public string Recipient { get; set; }
    public System.Windows.Input.ICommand TappedCommand { get; set; }
    Task OnVirtualKeyTappedAsync()
    {
      return _onVirtualKeyTappped.Invoke(this);
    }
  }
}
