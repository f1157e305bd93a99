/*
 * Declares the contracts the sign-in flow uses. IAccountService covers PIN login, registration,
 * PIN reset and MFA code verify and resend. IUserService covers PIN creation and the profile
 * photo. IRegistrationManager exposes a phone validation result and a PIN and can be cleared.
 * IPinViewModelFacade bundles these with the property, broadcast, toast and user-context services
 * behind one dependency.
 */
using System;
using System.Threading.Tasks;
using Zensano.Data;

namespace Zensano.Tenant.Domain
{
    public interface IAccountService
    {
        Task<string> GetPhoneNumberLastFourDigits(string tenantUserId);

        Task<string> GetTenantObfuscatedEmail(string tenantUserId);

        Task<UserInfoDto> GetUserInfoAsync();

        Task<UserLoginResponse> LoginAsync(string pin);

        Task<RegisterUserResponseModel> RegisterAsync(RegisterUserModel model);

        Task<PhoneNumberResendResultModel> ResendMfaCodeAsync(Guid vfId, VerificationMessageType messageRoute);

        Task<RegisterUserResponseModel> ResetPinAsync(RegisterUserModel model);

        Task<PhoneNumberValidationResultDto> ValidateResetPinAsync(Guid tenantId);

        Task<PhoneNumberConfirmationResultDto> VerifyMfaCodeAsync(string mfaCode, Guid vfId);

        Task<TenantUserInfo> VerifyTenantUserDataAsync(string lastName, string phone);
    }

    public interface IUserService
    {
        /// <summary>
        /// The bool and string of the returned tuple are unnamed; isResetPinRequest defaults to
        /// false.
        /// </summary>
        Task<(bool, string)> CreatePinAsync(string code, Guid verificationId, bool isResetPinRequest = false);

        Task<Guid?> GetProfilePhotoIdAsync();

        string GetTenantUserPhotoUrl(Guid photoId);

        Task<UserInfoDto> GetUserInfoAsync();

        Task<bool> RemoveProfilePhotoAsync();

        Task<bool> SaveProfilePhotoAsync(Guid tenantId, byte[] image, string fileName, string contentType);
    }

    public interface IRegistrationManager
    {
        PhoneNumberValidationResultDto PhoneNumberValidationResult { get; set; }

        string PinToValidate { get; }

        bool Clear();
    }

    public interface IPinViewModelFacade
    {
        IAccountService AccountService { get; }

        IBroadcastService BroadcastService { get; }

        ILookupPropertyService LookupPropertyService { get; }

        IPropertyService PropertyService { get; }

        IRegistrationManager RegistrationManager { get; }

        IToastProvider ToastProvider { get; }

        /// <summary>
        /// Fully qualified because Zensano.Data.Security is not imported in this file.
        /// </summary>
        Zensano.Data.Security.IUserContext UserContext { get; }

        IUserService UserService { get; }
    }

    public interface IFreshTicketService
    {
        Task<bool> AddTicketAsync(InvalidUserLoginCredentials invalidUserLoginCredentials);
    }

    public interface ISystemService
    {
        Task GetResidentAppHeader();

        Task<string> GetV1DataAsync();
    }
}
