/*
 * Builds a language list for a settings page from the language service, marks the stored choice as
 * selected, and switches the app culture when a language is picked. Each BindableLanguage gets
 * SelectLanguage_Handler as its callback. The handler persists the choice and then calls
 * SelectLanguageAndNotify, which updates the selection, sets the culture on ResourceLoader and
 * refreshes every entry's localization. _selectedLanguage tracks the current entry.
 */
using Zensano.Tenant.Domain;
using Zensano.Tenant.Domain.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class LanguageSettingsViewModel : BaseViewModel, IDefaultControlTemplateUser
    {
        private readonly ILanguageService _languageService;
        public List<BindableLanguage> Languages { get; set; } = new List<BindableLanguage>();
        public bool IsLoading { get; set; }
        private BindableLanguage _selectedLanguage;
        public LanguageSettingsViewModel(ILanguageService languageService)
        {
            _languageService = languageService;

            var languages = _languageService.SupportedLanguages.Select(l =>
            new BindableLanguage(l.Culture, SelectLanguage_Handler, l.LanguageType, false)).ToList();

            Languages = new List<BindableLanguage>(languages);

            // pre-set languages from stored user prefrences
            SupportedLanguage preselectedLanguage = _languageService.SelectedLanguage();
            // First throws if the stored language matches no supported entry, so construction
            // fails in that case.
            var languageToSelect = Languages.First(l => l.LanguageType.Equals(preselectedLanguage));
            SelectLanguageAndNotify(languageToSelect);
        }
        public override string LeftIcon => Images.ArrowLeftIcon;

        public override EventHandler LeftIconClick => null;

        public override Color LeftIconColor => Color.Default;

        [LocalizedString] 
        public override string PageTitle => LocalizedString("LanguageSettings");
        private void InternalSelectLanguage(BindableLanguage languageToSelect)
        {
            // On the first selection, which comes from the constructor, there is nothing to clear
            // and no change notification is raised.
            if (_selectedLanguage == null)
            {
                languageToSelect.IsSelected = true;
                _selectedLanguage = languageToSelect;
                return;
            }

            if (_selectedLanguage != null)
            {
                // Clearing the previous entry keeps one item marked. Reselecting the same entry
                // clears it and then sets it again.
                _selectedLanguage.IsSelected = false;
            }
            languageToSelect.IsSelected = true;
            _selectedLanguage = languageToSelect;

            // notify list of change
            RaisePropertyChanged(nameof(_selectedLanguage));
        }

        async Task SelectLanguage_Handler(SupportedLanguage language, CultureInfo info)
        {
            // The choice is persisted and awaited before the selection changes, so if persisting
            // throws, the selection and culture stay as they were.
            BindableLanguage languageToSelect = Languages.First(e => e.LanguageType.Equals(language));
            // persist language settings locally
            await _languageService.PersistNewLangugeChoice(languageToSelect.LanguageType);

            // notify list of change
            SelectLanguageAndNotify(languageToSelect);
        }
        public void SelectLanguageAndNotify(BindableLanguage languageToSelect)
        {
            InternalSelectLanguage( languageToSelect );
            ResourceLoader.Instance.SetCultureInfo( languageToSelect.Culture );
            // Runs after the culture change, so each entry refreshes while the new culture is set.
            foreach (BindableLanguage language in Languages)
            {
                language.SetLocalization();
            }
        }
    }
}
