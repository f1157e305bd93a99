/*
 * Holds the app's user-facing text in one static class: screen and menu labels, prompts, and error
 * and success messages, plus a version label. Every member except VersionInfo is a compile-time
 * constant. VersionInfo is built at runtime from Xamarin.Essentials' AppInfo, which is the only
 * reason that namespace is imported.
 */
using Xamarin.Essentials;

namespace Zensano.Tenant
{
    /// <summary>
    /// Callers read these members directly, for example Strings.Cancel, since a static class cannot
    /// be instantiated. C# copies const string values into each assembly that references them when
    /// that assembly is compiled. After editing a text here, rebuild every project that uses it, or
    /// it keeps showing the old value.
    /// </summary>
    public static class Strings
    {
        public const string ActiveTickets = "Active Tickets";
        public const string Attachments = "Attachments";
        public const string Camera = "Camera";
        public const string Cancel = "Cancel";
        public const string Chat = "Chat";
        public const string ChatMessageFailedToSent = "Something went wrong while sending your message. Please try again.";
        public const string ClosedTickets = "Closed Ticekts";
        public const string CodeDoesntMatch = "Code doesn't match";
        public const string ContactAs = "Contact us at";
        public const string DialerAppOpeningError = "Unable to open Dialer app.";
        public const string EditPersonalData = "Edit Personal Data";
        public const string EmergencyMessages = "Emergency messages";
        public const string EnterPin = "Enter pin";
        public const string ErrorFetchingUserData = "Something went wrong, we can’t fetch your data.";
        public const string FeatureNotSupported = "Feature is not supported on this device.";
        public const string FileTooLarge = "The file you're trying to upload is too big.";
        public const string HomeScreenError = "Something went wrong with the home screen";
        public const string Information = "Information";
        public const string InvalidCode = "The code you entered is invalid. Please try again.";
        public const string Lease = "My Lease";
        public const string LeaseScreenError = "Something went wrong, we can't fetch your leases.";
        public const string Library = "Library";
        public const string Location = "Location";
        public const string Login = "Login";
        public const string LoginRequired = "Login required";
        public const string LogOut = "Logout";
        public const string Maintenance = "Maintenance";
        public const string MFAFailedToResend = "The code failed to resend. Please click 'Resend your code.'";
        public const string MusicAndAudio = "Music and audio";
        public const string MyCasa = "My Casa";
        public const string MyServices = "My Services";
        public const string MyServicesDescription = "Services in your neighborhood";
        public const string NewMaintenanceRequest = "New request";
        public const string Notifications = "Notifications";
        public const string Okay = "Okay";
        public const string PackageMessages = "Package messages";
        public const string PermissionNotGranted = "Permission not granted.";
        public const string Permissions = "Permissions";
        public const string Phone = "Phone";
        public const string PhotosAndVideos = "Photos and videos";
        public const string PinReset = "Pin reset";
        public const string Property = "Property";
        public const string ReferenceInChat = "Reference in chat";
        public const string Rent = "Rent";
        public const string ResendMfaCode_SuccessMessage = "We’ve sent you a message!";
        public const string ResetPin = "Reset PIN";
        public const string ServicesInNeighborhood = "Services in Neighborhood";
        public const string SomethingWentWrong = "Something went wrong?";
        public const string StartThePinResetProcess_Question = "Start the pin reset process?";
        public const string Storage = "Storage";
        /// <summary>
        /// The 50 here is plain text inside the message. Changing whatever length limit the app
        /// applies does not update this wording, so both must be edited together.
        /// </summary>
        public const string SubjectLongerThan50Characters = "The length of the subject was too long (max 50 characters are allowed)";
        public const string Submit = "Submit";
        public const string SuccessfulNewRequest = "Your request is successfully submitted! We're working on it!";
        public const string SuccessfulPinReset = "You have successfully set your PIN!";
        public const string ButterflyMX = "ButterflyMX";
        public const string ButterflyKeyInstructions = "Key Instructions";
        public const string SupportEmail = "support@homeportal.example";
        /// <summary>
        /// This cannot be const because AppInfo is only known at runtime. The static field
        /// initializer evaluates the interpolation once, when the class is first used. For example,
        /// VersionString "1.2.0" and BuildString "45" produce "Ver 1.2.0-45". Because the field is
        /// neither const nor readonly, any code can reassign it.
        /// </summary>
        public static string VersionInfo = $"Ver {AppInfo.VersionString}-{AppInfo.BuildString}";
    }
}
