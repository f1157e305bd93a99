/*
 * Checks that the user session outlives the process. One UserContext writes the login, user info,
 * current property and PIN lock through LocalStorage. A second UserContext over a fresh
 * LocalStorage reads them back. It then checks which values InvalidateLogin and Clear remove.
 */
using System;
using System.IO;
using Xunit;
using Zensano.Data;
using Zensano.Tenant.Domain.Services;

namespace Zensano.Tenant.Tests.Domain
{
    public class UserContextTests
    {
        [Fact]
        public void ASecondLaunchFindsTheSessionAndForgettingTheLoginKeepsThePinLock()
        {
            // A new temporary folder per run keeps LocalStorage from reading a session left by an
            // earlier run.
            Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", Path.Combine(Path.GetTempPath(), "zensano-tests-" + Guid.NewGuid()));
            var userId = Guid.NewGuid();
            var propertyId = Guid.NewGuid();

            var firstLaunch = new UserContext(new LocalStorage());
            firstLaunch.TrySetLogin(userId.ToString());
            firstLaunch.TrySetUserInfo(new UserInfoDto { TenantUserId = userId, FirstName = "Ana" });
            firstLaunch.SetCurrentPropertyId(propertyId);
            firstLaunch.SetPinLocked(true);

            // A new context over a new storage only sees what the first one persisted, as a
            // relaunch would.
            var secondLaunch = new UserContext(new LocalStorage());
            Assert.True(secondLaunch.HasLogin());
            Assert.Equal(userId.ToString(), secondLaunch.GetUserId());
            Assert.Equal("Ana", secondLaunch.GetUserInfo().FirstName);
            Assert.Equal(propertyId, secondLaunch.GetCurrentPropertyId());

            // Forgetting the login clears the user id, but the PIN lock must stay set.
            Assert.True(secondLaunch.InvalidateLogin());
            Assert.False(secondLaunch.HasLogin());
            Assert.Null(secondLaunch.GetUserId());
            Assert.True(secondLaunch.IsPinLocked());

            // Clear is what removes the PIN lock and the current property.
            secondLaunch.Clear();
            Assert.False(secondLaunch.IsPinLocked());
            Assert.Null(secondLaunch.GetCurrentPropertyId());
        }
    }
}
