using System.Threading.Tasks;
using Xunit;
using Zensano.Tenant.Tests.Harness;

namespace Zensano.Tenant.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public async Task ANewResidentSignsUpFromTheStartAndTheNextLaunchAsksForThePin()
        {
            await using var phone = await Phone.StartAsync();

            await phone.SignUpAsMariaAsync();

            phone.Launch();
            await phone.OnScreen<PinEnterViewModel>();
        }
    }
}
