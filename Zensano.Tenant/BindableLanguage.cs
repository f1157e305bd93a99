/*
 * Represents one selectable language entry. It holds a culture, a language enum value, a selected
 * flag and a localized display name, and its command passes the language and culture back to the
 * receiver delegate supplied by the owner. The owner decides what a selection does, including
 * whether to update IsSelected.
 */
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Zensano.Tenant.Domain.Common;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BindableLanguage : BaseViewModel
    {
        /// <summary>
        /// Callback the owner supplies to react when this entry is chosen.
        /// </summary>
        public delegate Task SelectedLanguage(SupportedLanguage language, CultureInfo info);

        #region Constructor

        public BindableLanguage(CultureInfo culture, SelectedLanguage receiver, SupportedLanguage languageType,
            bool isSelected = false)
        {
            _selectedLanguageReceiver = receiver;
            Culture = culture;
            LanguageType = languageType;
            IsSelected = isSelected;

            // Must run after LanguageType is assigned, because it switches on that value.
            SetLocalization();

            // Reads LanguageType and Culture when the command runs, not when it is built. Because
            // Culture has a public setter, a later change to it alters what the receiver gets.
            SelectLanguageCommand = new Command(() =>
            {
                _selectedLanguageReceiver(LanguageType, Culture);
            });
        }

        #endregion


        #region Properties

        public CultureInfo Culture { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        [LocalizedString]
        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public SupportedLanguage LanguageType { get; }

        public ICommand SelectLanguageCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the enum to a localized name. Spanish uses the Language_SpanishUS key, and any
        /// other value not handled here gets an empty display name.
        /// </summary>
        public void SetLocalization()
        {
            switch (LanguageType)
            {
                case SupportedLanguage.EnglishUS:
                    {
                        DisplayName = LocalizedString(nameof(Global.Language_EnglishUS));
                        break;
                    }
                case SupportedLanguage.Spanish:
                    {
                        DisplayName = LocalizedString(nameof(Global.Language_SpanishUS));
                        break;
                    }
                default:
                    {
                        DisplayName = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// Drops the delegate reference so this entry no longer keeps the receiver's target
        /// reachable after disposal.
        /// </summary>
        public override void OnManagedDispose()
        {
            base.OnManagedDispose();
            _selectedLanguageReceiver = null;
        }

        #endregion

        #region Fields

        private bool _isSelected;

        private string _displayName;

        private SelectedLanguage _selectedLanguageReceiver;

        #endregion
    }
}
