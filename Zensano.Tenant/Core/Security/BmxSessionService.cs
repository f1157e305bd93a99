/*
 * Holds the ButterflyMX bearer token, its expiry and the authentication code for the app session,
 * and passes token requests and session clearing on to IButterflyMXService. SetBmxSession stores
 * all three values and then starts a background check that asks for a new token when the stored
 * one is unusable. ClearSession empties the values and clears the service's own session as well.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data.Security;
using Zensano.Tenant.Domain;

namespace Zensano.Tenant.Core.Security
{
    public class BmxSessionService : IBmxSessionService
    {
        readonly IButterflyMXService _butterflyMXService;

        string _bmxAuthenticationCode;
        System.DateTime _bmxTokenExpirationDate;
        string _bmxBearerToken;

        public BmxSessionService(IButterflyMXService butterflyMXService)
        {
            _butterflyMXService = butterflyMXService;
        }

        public string GetBmxBearerToken()
        {
            return _bmxBearerToken;
        }

        public void SetBmxBearerToken(string butterflyToken)
        {
            _bmxBearerToken = butterflyToken;
        }

        public void ClearSession()
        {
            SetBmxBearerToken(string.Empty);
            // Moving the expiry a day into the past keeps IsBmxTokenValid false even if a token is
            // later set without a new expiry.
            _bmxTokenExpirationDate = DateTime.UtcNow.AddDays(-1);
            _bmxAuthenticationCode = string.Empty;
            _butterflyMXService.ClearSession();
        }

        bool IsBmxSessionExpirationValid()
        {
            // expiryDate is compared by ticks against UtcNow, so it is read as a UTC time.
            return _bmxTokenExpirationDate >= DateTime.UtcNow;
        }


        bool IsBmxTokenValid()
        {
            return !string.IsNullOrEmpty(GetBmxBearerToken()) && IsBmxSessionExpirationValid();
        }

        async Task ResetBmxSessionTimer()
        {
            if (!IsBmxTokenValid())
            {
                // Runs once per SetBmxSession, not on a schedule, and reuses the stored
                // authentication code.
                await _butterflyMXService.GetBearerTokenAsync(_bmxAuthenticationCode);
            }
        }

        public void SetBmxSession(string bearerToken, DateTime expiryDate, string authenticationCode)
        {
            SetBmxBearerToken(bearerToken);
            _bmxTokenExpirationDate = expiryDate;
            _bmxAuthenticationCode = authenticationCode;
            #pragma warning disable CS4014
            Task.Run(() => ResetBmxSessionTimer());
            #pragma warning restore CS4014
        }
    }
}
