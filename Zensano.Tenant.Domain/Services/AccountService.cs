/*
 * Wraps the tenant-app account and tenant HTTP endpoints for sign-up, verification, MFA, PIN reset
 * and login. Account calls go through CompileUrl under the account route, while the user-info and
 * resend-code calls use the tenant route. VerifyTenantUserDataAsync stores the tenant's id as the
 * login in the user context, and LoginAsync reads that login back, so in this class verification
 * is what supplies the login. A successful login then fetches user info and stores it in the same
 * context. Failures come back as empty strings, null, empty models or error flags, depending on
 * the method.
 */
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Data.Storage;
using Zensano.Tenant.Domain.Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain.Services
{
    public class AccountService : BaseCommunicationService, IAccountService
    {
        private readonly IUrlQueryStringService _urlQueryStringService;
        private readonly IHttpService httpService;
        private readonly ILocalStorage localStorage;
        private readonly IUserContext userContext;

        public AccountService(
            IHttpService httpService,
            ILocalStorage localStorage,
            IUrlQueryStringService urlQueryStringService,
            IUserContext userContext)
        {
            this.httpService = httpService;
            this.localStorage = localStorage;
            _urlQueryStringService = urlQueryStringService;
            this.userContext = userContext;

        }

        /// <summary>
        /// Base path for account endpoints, joined to relative paths by CompileUrl.
        /// </summary>
        private readonly string accountRoute = "mobile/tenant-app/account";
        /// <summary>
        /// Base path for the tenant info and resend-code endpoints, which skip CompileUrl.
        /// </summary>
        private readonly string tenantRoute = "mobile/tenant-app/tenant";
        
        /// <summary>
        /// Joins a relative path to the account route with a slash, so "login" gives
        /// "mobile/tenant-app/account/login". A null or empty path gives the bare account route.
        /// </summary>
        private string CompileUrl(string relativeUrl)
        {
            if(!string.IsNullOrEmpty(relativeUrl))
            {
                return accountRoute + "/" + relativeUrl;
            }

            return accountRoute;
        }

        /// <summary>
        /// Any failure yields string.Empty. The throw for an unsuccessful result is caught by the
        /// empty catch below, as are request exceptions, so callers cannot tell "not found" from a
        /// network error.
        /// </summary>
        public async Task<string> GetPhoneNumberLastFourDigits(string tenantUserId)
        {
            string digits = string.Empty;
            try
            {
                var parameters = new Dictionary<string, string>{
                    {"tenantUserId", tenantUserId}
                };
                var queryString = _urlQueryStringService.GetUrlWithCustomParams("phone-info-account", parameters);

                var result = await this.httpService.GetAsync<string>(CompileUrl(queryString), HttpStatusCode.OK, true);
                if(result.IsSuccessful)
                {
                    digits = result.Data;
                }
                else
                {
                    throw new ArgumentException("User not found");
                }
            }
            catch
            {
            }
            return digits;
        }

        /// <summary>
        /// Same pattern as GetPhoneNumberLastFourDigits: every failure, including the thrown "User
        /// not found", ends as string.Empty.
        /// </summary>
        public async Task<string> GetTenantObfuscatedEmail(string tenantUserId)
        {
            string email = string.Empty;
            try
            {
                var parameters = new Dictionary<string, string>{
                    {"tenantUserId", tenantUserId}
                };
                var queryString = _urlQueryStringService.GetUrlWithCustomParams("email-info-account", parameters);

                var result = await this.httpService.GetAsync<string>(CompileUrl(queryString), HttpStatusCode.OK, true);
                if(result.IsSuccessful)
                {
                    email = result.Data;
                }
                else
                {
                    throw new ArgumentException("User not found");
                }
            }
            catch
            {
            }
            return email;
        }

        /// <summary>
        /// Returns null when the request fails or the response is null, through GetResponseData.
        /// </summary>
        public async Task<UserInfoDto> GetUserInfoAsync()
        {
            var route = $"{this.tenantRoute}/info";
            var response = await this.httpService.GetAsync<UserInfoDto>(route, HttpStatusCode.OK);

            return GetResponseData(response);
        }

        /// <summary>
        /// Posts the PIN with the login held in the user context. On success it also loads user
        /// info into that context before returning the server's response.
        /// </summary>
        public async Task<UserLoginResponse> LoginAsync(string pin)
        {
            var login = userContext.GetLogin();
            var response = await this.httpService.PostAsync<UserLoginResponse>(CompileUrl("login"), new
            {
                pin,
                login,
            }, ContentType.Json, HttpStatusCode.OK);

            // A missing body makes HasError == false evaluate to null rather than true, so a
            // successful status with no data is treated as a failure.
            if (response.IsSuccessful && response.Data?.HasError == false)
            {
                // The info is passed to TrySetUserInfo as is, which may be null if the info
                // request fails.
                var info = await GetUserInfoAsync();
                userContext.TrySetUserInfo(info);

                return response.Data;
            }

            // IsUnknownError is true only when no body came back. Otherwise the server's own error
            // message is passed through.
            return new UserLoginResponse
            {
                HasError = true,
                IsUnknownError = response.Data == null,
                ErrorMessage = response.Data == null ? "Something went wrong. Please try again or contact support." : response.Data.ErrorMessage
            };
        }

        /// <summary>
        /// Expects 201 Created. On any other result it returns a new empty model, never null.
        /// </summary>
        public async Task<RegisterUserResponseModel> RegisterAsync(RegisterUserModel model)
        {
            var response = await this.httpService.PostAsync<RegisterUserResponseModel>(CompileUrl("register"), model, ContentType.Json, HttpStatusCode.Created);
            if(response.IsSuccessful)
            {
                return response.Data;
            }

            return new RegisterUserResponseModel();
        }

        /// <summary>
        /// Returns null on failure, through GetResponseData.
        /// </summary>
        public async Task<PhoneNumberResendResultModel> ResendMfaCodeAsync(Guid vfId, VerificationMessageType messageRoute)
        {
            var model = new ResendMfaCodeModel { VerificationId = vfId, MessageRoute = messageRoute };
            var url = this.tenantRoute + "/resend-code";
            var response = await this.httpService.PostAsync<PhoneNumberResendResultModel>(url, model, ContentType.Json, HttpStatusCode.OK);

            return GetResponseData(response);
        }

        /// <summary>
        /// Uses PUT on the same reset-pin path that ValidateResetPinAsync uses with POST, and
        /// expects 201 Created.
        /// </summary>
        public async Task<RegisterUserResponseModel> ResetPinAsync(RegisterUserModel model)
        {
            var response = await this.httpService.PutAsync<RegisterUserResponseModel>(CompileUrl("reset-pin"), model, ContentType.Json, HttpStatusCode.Created);
            if (response.IsSuccessful)
            {
                return response.Data;
            }

            return new RegisterUserResponseModel();
        }

        /// <summary>
        /// The id is sent in the body under the name TenantUserId. Failure returns an empty DTO,
        /// not null.
        /// </summary>
        public async Task<PhoneNumberValidationResultDto> ValidateResetPinAsync(Guid tenantId)
        {
            var model = new TenantIdModel { TenantUserId = tenantId };
            var response = await this.httpService.PostAsync<PhoneNumberValidationResultDto>(CompileUrl("reset-pin"), model, ContentType.Json, HttpStatusCode.OK);
            if (response.IsSuccessful)
            {
                return response.Data;
            }

            return new PhoneNumberValidationResultDto();
        }

        /// <summary>
        /// Posts the code and verification id. Returns null on failure.
        /// </summary>
        public async Task<PhoneNumberConfirmationResultDto> VerifyMfaCodeAsync(string mfaCode, Guid vfId)
        {
            var url = "mfa-code-verification";
            var model = new ConfirmPhoneNumberModel { MfaCode = mfaCode, VerificationId = vfId };
            var response = await this.httpService.PostAsync<PhoneNumberConfirmationResultDto>(CompileUrl(url), model, ContentType.Json, HttpStatusCode.OK);

            return GetResponseData(response);
        }

        /// <summary>
        /// Inputs are trimmed before they are sent, so a null lastName or phone throws
        /// NullReferenceException.
        /// </summary>
        public async Task<TenantUserInfo> VerifyTenantUserDataAsync(string lastName, string phone)
        {
            TenantUserInfo tenantUserInfo = null;
            var parameters = new Dictionary<string, string>{
                {"lastName", lastName.Trim()},
                {"phone", phone.Trim()}
            };
            var queryString = _urlQueryStringService.GetUrlWithCustomParams("verify-tenant-data", parameters);

            var response = await this.httpService.GetAsync<TenantUserInfo>(CompileUrl(queryString), HttpStatusCode.OK, true);
            if(response.IsSuccessful)
            {
                tenantUserInfo = response.Data;
                // Stores the tenant id as the login that LoginAsync later sends.
                userContext.TrySetLogin(tenantUserInfo.Id.ToString());
            }
            else if(response.Code == HttpStatusCode.NotFound)
            {
                // Only a 404 throws here. Any other failure returns null.
                throw new ArgumentException("User not found");
            }
            
            return tenantUserInfo;
        }

        /// <summary>
        /// Request body for ValidateResetPinAsync.
        /// </summary>
        private class TenantIdModel
        {
            public Guid TenantUserId { get; set; }
        }
    }
}
