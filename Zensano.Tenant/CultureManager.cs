/*
 * Picks the starting culture by finding the selected language among the supported ones, and
 * exposes it together with the app's global resource manager. The lookup is done once, in the
 * constructor.
 */
using System.Globalization;
using System.Linq;

using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;

namespace Zensano.Tenant
{
    public class CultureManager
    {
        public CultureManager(ILanguageService languageService)
        {
            var targetLanguage = languageService.SelectedLanguage();
            // First throws if no supported language matches the selected language type.
            var language       = languageService.SupportedLanguages.First(l => l.LanguageType.Equals(targetLanguage));

            InitialCulture = language.Culture;
            ResourceManager = Global.ResourceManager;
        }

        public CultureInfo InitialCulture { get; }

        public System.Resources.ResourceManager ResourceManager { get; }
    }
}
