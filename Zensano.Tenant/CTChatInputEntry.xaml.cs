/*
 * Sets the bottom margin of the chat input container by platform and device once the XAML loads,
 * and lets callers dismiss input by unfocusing the entry.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public partial class CTChatInputEntry : ContentView
    {       
        public CTChatInputEntry()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                // Only iPhone X devices get a bottom margin of -15; every other device and
                // platform gets 10.
                if (DependencyService.Get<IDeviceInfoProvider>().IsIphoneXDevice())
                {
                    distanceFromKeyboard.Margin = new Thickness(20, 0, 20, -15);
                }
                else
                {
                    distanceFromKeyboard.Margin = new Thickness(20, 0, 20, 10);
                }
            }
            else
            {
                distanceFromKeyboard.Margin = new Thickness(20, 0, 20, 10);
            }
           
        }
       
        public void unfocusEntry()
        {
            chatInput.Unfocus();
        }
               
    }
}
