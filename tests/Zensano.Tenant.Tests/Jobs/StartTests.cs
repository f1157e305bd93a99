/*
 * Simulates sign-up on a fresh phone, relaunches it with "ChatMessage", enters a PIN and checks
 * that the chat page ends up on top of the root page.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public async Task ANewResidentSignsUpFromTheStartAndTheNextLaunchFromAChatPushAsksForThePinThenShowsTheChat()
        {
            // await using disposes the phone even when an assertion throws.
            await using var phone = await Phone.StartAsync();

            await phone.SignUpAsMariaAsync();

            phone.Launch("ChatMessage");
            await phone.OnScreen<PinEnterViewModel>();
            phone.TypePin("1357");
            await phone.OnScreen<ChatPageViewModel>();
            // The stack must hold exactly these two page types, in this order.
            Assert.Equal(new[] { typeof(RootPage), typeof(ChatPage) }, Application.Current.MainPage.Navigation.NavigationStack.Select(page => page.GetType()));
        }
    }
}
