/*
 * Handles the signed-in tenant user's account actions by combining the account service, the HTTP
 * service, the query-string builder and the user context. Creating or resetting a PIN signs the
 * user in: the login name is stored in the user context and fresh user info is fetched and cached
 * there. Profile photo reads, deletes and uploads go to tenant-file routes built by
 * CompileFileUrl. Several methods refresh the user info cached in the user context as a side
 * effect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Zensano.Data;
using Zensano.Data.Security;
using Zensano.Tenant.Domain.Common;
using Newtonsoft.Json;

namespace Zensano.Tenant.Domain
{
    public class UserService : IUserService
    {
        private readonly IAccountService _accountService;
        private readonly IHttpService _httpService;
        private readonly IUrlQueryStringService _urlQueryStringService;
        private readonly IUserContext _userContext;
        private readonly string _tenantUserFileEntryRoute = "mobile/tenant-app/tenantfile";

        public UserService(IHttpService httpService, IAccountService accountService, IUrlQueryStringService urlQueryStringService, IUserContext userContext)
        {
            _accountService = accountService;
            _httpService = httpService;
            _urlQueryStringService = urlQueryStringService;
            _userContext = userContext;
        }

        /// <summary>
        /// "link" becomes "mobile/tenant-app/tenantfile/link". A null or empty value gives the
        /// route itself.
        /// </summary>
        private string CompileFileUrl(string relativeUrl)
        {
            return !string.IsNullOrEmpty(relativeUrl) ? _tenantUserFileEntryRoute + "/" + relativeUrl : _tenantUserFileEntryRoute;
        }

        public async Task<(bool, string)> CreatePinAsync(string code, Guid verificationId, bool isResetPinRequest = false)
        {
            var model = new RegisterUserModel
            {
                Pin = code,
                VerificationId = verificationId
            };
            // The flag chooses the reset or the register call. Both take the same PIN and
            // verification id.
            var response = isResetPinRequest ? await _accountService.ResetPinAsync(model) : await _accountService.RegisterAsync(model);

            // Success needs both a token and a user name. Only then are the login persisted and
            // user info fetched and cached. The tuple carries either (true, null) or false with a
            // message.
            if (!string.IsNullOrEmpty(response?.Token) && !string.IsNullOrEmpty(response?.UserName))
            {
                var loginIdPersisted = _userContext.TrySetLogin(response.UserName);
                var userInfo = await GetUserInfoAsync();
                if (loginIdPersisted && userInfo != null)
                {
                    _userContext.TrySetUserInfo(userInfo);
                    return (true, null);
                }
                return (false, "Login persist - something went really wrong. Please reach out to customer support for immediate assistance.");
            }

            return (false, "Something went wrong.");
        }

        public async Task<Guid?> GetProfilePhotoIdAsync()
        {
            UserInfoDto userInfoDto = await _accountService.GetUserInfoAsync();
            _userContext.TrySetUserInfo(userInfoDto);
            var userId = userInfoDto?.TenantUserId ?? Guid.Empty;

            if (userInfoDto == null || userId == Guid.Empty)
            {
                return null;
            }
            // Produces "profilePhotoId?tenantUserId=<id>", which CompileFileUrl puts under the
            // tenant-file route.
            var url = _urlQueryStringService.GetUrlWithCustomParams("profilePhotoId", new Dictionary<string, string> { { "tenantUserId", userId.ToString() } });
            var fileId = (await _httpService.GetAsync<Guid>(CompileFileUrl(url), HttpStatusCode.OK)).Data;
            // The server's empty Guid is turned into null, so callers see null for both "no user"
            // and "no photo".
            return fileId != Guid.Empty ? fileId : (Guid?)null;
        }

        /// <summary>
        /// Only builds an absolute address from the API base URL and the photo id; no request is
        /// made.
        /// </summary>
        public string GetTenantUserPhotoUrl(Guid photoId)
        {
            return _urlQueryStringService
                .GetUrlWithCustomParams(ApplicationSettings.ApiUrl + _tenantUserFileEntryRoute + "/fileById", new Dictionary<string, string> { { "photoId", photoId.ToString() } });
        }

        public async Task<UserInfoDto> GetUserInfoAsync()
        {
            var userInfo = await _accountService.GetUserInfoAsync();
            _userContext.TrySetUserInfo(userInfo);

            return userInfo;
        }

        public async Task<bool> RemoveProfilePhotoAsync()
        {
            var userInfo = await _accountService.GetUserInfoAsync();
            if (userInfo == null)
            {
                return false;
            }

            var urlPattern = _urlQueryStringService.GetUrlWithCustomParams("deletePhotoById", new Dictionary<string, string> { { "TenantUserId", userInfo.TenantUserId.ToString() } });
            var result = await _httpService.DeleteAsync(CompileFileUrl(urlPattern));
            // The cached user info loses its image only when the server reports the delete as
            // successful.
            if (result.IsSuccessful)
            {
                userInfo.Image = null;
                _userContext.TrySetUserInfo(userInfo);
            }

            return result.IsSuccessful;
        }

        /// <summary>
        /// The body carries only the user id taken from the user context. The image goes as a
        /// single file part with the given name and content type.
        /// </summary>
        public async Task<bool> SaveProfilePhotoAsync(Guid tenantId, byte[] image, string fileName, string contentType)
        {
            var userId = _userContext.GetUserId();
            try
            {
                var parameters = new List<FileParameter>();
                parameters.Add(new FileParameter(image, fileName, contentType));

                var photo = new
                {
                    userId
                };
                var result = await _httpService.PostAsync<TenantImage>(CompileFileUrl("link"), photo, ContentType.MultipartFiles, HttpStatusCode.OK, false, null, parameters);
                return result.IsSuccessful;
            }
            catch (Exception)
            {
            }
            return false;

        }
    }
}
