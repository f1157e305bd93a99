/*
 * Stores the chosen UI language in secure local storage as the enum's integer text and reads it
 * back. When nothing is stored, it falls back to US English.
 */
using Zensano.Data.Storage;
using Zensano.Tenant.Domain.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Zensano.Tenant.Domain
{
    public class LanguageService : ILanguageService
    {
        private const SupportedLanguage DefaultSelectedLanguage = SupportedLanguage.EnglishUS;
        private const string Key_SelectedLanguage = "keysSelanguaSjex_11-";

        private readonly ILocalStorage _localStorage;

        public LanguageService(ILocalStorage localStorage)
        {
            _localStorage = localStorage;
        }

        public ICollection<Language> SupportedLanguages
        {
            get
            {
                // A new list is built on every read, so changes made to the returned collection
                // are not kept.
                return new List<Language>
                {
                    new Language(new CultureInfo("en-US"), SupportedLanguage.EnglishUS),
                    new Language(new CultureInfo("es"), SupportedLanguage.Spanish)
                };
            }
        }

        public async Task<bool> PersistNewLangugeChoice(SupportedLanguage languageToPersist)
        {
            var saveNewLanguage = await _localStorage
                    .TrySetSecure(Key_SelectedLanguage, ((int)languageToPersist).ToString());

            return saveNewLanguage;
        }

        public void ClearLanguageSettings()
        {
            // The write is queued on the thread pool and not awaited, so this returns before US
            // English is stored.
            Task.Run(async () => { return await PersistNewLangugeChoice(SupportedLanguage.EnglishUS); });
        }

        public SupportedLanguage SelectedLanguage()
        {
            // Waits synchronously on the async read; Item2 holds the stored text.
            var result = _localStorage.TryGetSecure<string>(Key_SelectedLanguage).Result;

            if (!string.IsNullOrWhiteSpace(result.Item2))
            {
                // The stored integer text is cast straight back to the enum. Text that is not
                // numeric makes int.Parse throw.
                return (SupportedLanguage)int.Parse(result.Item2);
            }

            return DefaultSelectedLanguage;
        }
    }
}
