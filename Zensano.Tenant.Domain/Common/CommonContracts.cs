/*
 * Declares the shared contracts for permission checks and language choice, plus three services the
 * platform head supplies, and the language and Android API-level enums. The three interfaces
 * marked for DependencyService need an implementation registered in the platform project.
 * AndroidSdkVersion names API level 33 for comparisons such as IsAndroidVersionHigherOrEqual.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Zensano.Data;

namespace Zensano.Tenant.Domain.Common
{
    public interface IPermissionService
    {
        Task DisplayFeatureNotSupportedAsync();

        Task DisplayPermissionNotGrantedAsync();

        Task<PermissionStatus> GetCameraPermissionStatusAsync();

        Task<PermissionStatus> GetStoragePermissionStatusAsync();

        Task<bool> IsCameraPermissionGrantedAsync();

        Task<bool> IsLocationServiceGrantedAsync();

        Task<bool> IsPhonePermissionGrantedAsync();

        Task<bool> IsStorageReadWritePermissionGrantedAsync();

        Task<PermissionStatus> RequestCameraPermissionAsync();

        Task<PermissionStatus> RequestStoragePermissionAsync();
    }

    public interface ILanguageService
    {
        ICollection<Language> SupportedLanguages { get; }

        void ClearLanguageSettings();

        Task<bool> PersistNewLangugeChoice(SupportedLanguage languageToPersist);

        SupportedLanguage SelectedLanguage();
    }

    public enum SupportedLanguage
    {
        /// <summary>
        /// Enum values start at 0 with EnglishUS, so a default SupportedLanguage is EnglishUS.
        /// </summary>
        EnglishUS,
        Spanish
    }

    /// <summary>
    /// Pairs a CultureInfo with its enum value; both are set once in the constructor and are
    /// read-only afterwards.
    /// </summary>
    public class Language
    {
        public Language(CultureInfo culture, SupportedLanguage languageType)
        {
            Culture = culture;
            LanguageType = languageType;
        }

        public CultureInfo Culture { get; }

        public SupportedLanguage LanguageType { get; }
    }

    /// <summary>Implemented by the platform head, found through DependencyService.</summary>
    public interface IAndroidVersionChecker
    {
        /// <summary>
        /// Takes a raw API level, so an AndroidSdkVersion value needs an int cast:
        /// (int)AndroidSdkVersion.Android13_T gives 33.
        /// </summary>
        bool IsAndroidVersionHigherOrEqual(int sdkVersion);
    }

    /// <summary>Implemented by the platform head, found through DependencyService.</summary>
    public interface IReadMediaImagesPermission
    {
        Task<PermissionStatus> CheckStatusAsync();

        Task<PermissionStatus> RequestAsync();
    }

    /// <summary>Implemented by the platform head, found through DependencyService.</summary>
    public interface IFileSavingService
    {
        Task<StoreFileResult> StoreFileToDownloadsAsync(byte[] bytes, string fileName);
    }

    public enum AndroidSdkVersion
    {
        /// <summary>
        /// The explicit value follows Android's API level numbering, so casting to int gives the
        /// level directly.
        /// </summary>
        Android13_T = 33
    }
}
