/*
 * Tracks the tenant's bearer token and its expiry, and reports a session status from these values
 * together with the user context's login and PIN-lock state. SetSession stores a token and parses
 * its expiry, then rearms a single timer that swaps the main page for a login-required page once
 * that expiry passes. ClearSession goes through the same path with null, which cancels any pending
 * timer without starting a new one.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Zensano.Data.Dto;
using Zensano.Data.Security;
using Zensano.Tenant.Mobile.Core;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Zensano.Tenant.Core.Security
{
    public class UserSessionService 
        : IUserSessionService
    {
        readonly IUserContext _userContext;
        CancellationTokenSource _sessionCts;
        DateTime? _sessionExpirationTime;

        string _token;
        public string AUTHORIZATION_CHALLENGE { get; } = "TenantBearer";

        public UserSessionService(IUserContext userContext)
        {
            _userContext = userContext;
        }

        bool IsSessionExpirationValid()
        {
            // A missing or unparseable expiry counts as expired, so a token without an expiry is
            // never valid.
            if (_sessionExpirationTime != null)
                return _sessionExpirationTime >= DateTime.Now;
            else return false;
        }

        bool IsTokenValid()
        {
            return !string.IsNullOrEmpty(_token) && IsSessionExpirationValid();
        }

        public void ClearSession()
        {
            SetSession(null);
        }

        public UserSessionStatus GetSessionStatus()
        {
            // The checks run in order, so a still-valid token reports Valid even when the PIN is
            // locked.
            if (!_userContext.HasLogin())
                return UserSessionStatus.None;
            if (IsTokenValid())
                return UserSessionStatus.Valid;
            if (_userContext.IsPinLocked())
                return UserSessionStatus.TempLocked;

            return UserSessionStatus.Expired;
        }

        public string GetToken()
        {
            return _token;
        }

        void ResetSessionTimer()
        {
            if (_sessionCts != null)
            {
                // Cancelling the previous delay means only the latest session's expiry can show
                // the expired page.
                _sessionCts.Cancel();
            }


            if (IsTokenValid())
            {
                _sessionCts = new CancellationTokenSource();
#pragma warning disable CS4014
                // The delay is the time left until expiry, and a cancelled delay skips the page
                // change.
                Task.Delay((_sessionExpirationTime.Value.Subtract(DateTime.Now)), _sessionCts.Token).ContinueWith((t) =>
                {
                    if (!t.IsCanceled)
                    {
                        ShowSessionExpiredPage();
                    }
                    return Task.CompletedTask;
                });
#pragma warning restore CS4014
            }
        }

        void ShowSessionExpiredPage()
        {
            // Page changes must run on the UI thread. Any popups are dismissed without animation,
            // a failure there is ignored, and the finally block replaces the main page in every
            // case.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        await PopupNavigation.Instance.PopAllAsync(false);
                }
                catch
                {
                    
                }
                finally
                {
                    Application.Current.MainPage = new LoginRequiredPopUp();
                }
            });
        }

        public void SetSession(SessionInfo sessionInfo)
        {
            _token = sessionInfo?.Token;
            // TokenExpires must be in the round-trip "O" format. AssumeUniversal without
            // AdjustToUniversal gives a local-time result, which matches the DateTime.Now
            // comparisons above.
            _sessionExpirationTime = DateTime.TryParseExact(sessionInfo?.TokenExpires,
                "O",
                CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal,
                out var parsedDate) ? parsedDate : (DateTime?)null;

            ResetSessionTimer();
        }
    }
}
