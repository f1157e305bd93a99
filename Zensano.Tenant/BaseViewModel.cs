/*
 * Base view model that gives subclasses property-change notification, localization refresh,
 * navigation and alert helpers, and virtual defaults for the navigation bar. Property changes flow
 * through a private event that Dispose clears, which drops all subscribers at once. OnAppearing
 * subscribes to culture changes and refreshes at once, and OnDisappearing unsubscribes; the two
 * must be paired, or each extra OnAppearing adds another handler. Localized property names are
 * found by reflection once per concrete type and cached in a static dictionary shared by all
 * instances. Navigation, page resolution and toasts are resolved from the DI container on each
 * access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using Autofac;
using Zensano.Data;
using Zensano.Tenant.Controls.Compound;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class BaseViewModel : INotifyPropertyChanged, IDisposable, INavigableViewModel, INavigable
    {
        public Action<BaseViewModel> ExternalInitialization;

        protected async Task DisplayAlert(string title, string message, string okText)
        {
            // Shows the alert on the current application's main page and completes when the user
            // dismisses it.
            await Application.Current?.MainPage?.DisplayAlert(title, message, okText);
        }

        protected async Task<bool> DisplayAlert(string title, string message, string okText, string cancelText)
        {
            // Returns the user's choice: true for okText, false for cancelText.
            return await Application.Current?.MainPage?.DisplayAlert(title, message, okText, cancelText);
        }

        private Command _popPageCommand;

        public virtual string PageTitle
            => null;

        /// <summary>
        /// Created on first access and cached, so bindings always get the same Command instance.
        /// </summary>
        public Command PopPageCommand => _popPageCommand
                                         ?? (_popPageCommand = new Command(async () =>
                                             {
                                                 await NavPage.PopPageAsync();
                                             }));

        public virtual bool SearchIconIsVisible
            => false;

        public virtual bool SupportInfoButtonVisible
            => false;

        private Command supportInfoCommand;
        public Command SupportInfoCommand => supportInfoCommand ?? (supportInfoCommand = new Command(async () =>
                                                 {
                                                     await NavPage.PushRgPluginsModalAsync(new CTSupportInfoPopup());
                                                 }));

        public virtual Command ToggleSearchBarCommand
            => null;

        public virtual bool UserIconFrameIsVisible
            => false;

        public virtual ControlTemplate ProvideControlTemplate()
        {
            return null;
        }

        public virtual ImageSource ImageSource { get; } = Images.BlueLeftArrow18;
        public virtual bool HideNavigationBarSeparator { get; } = true;

        #region constructors

        public BaseViewModel()
        {
        }

        #endregion

        public bool IsAndroid => !IsIOS;
        /// <summary>
        /// IsAndroid is simply "not iOS", so it is also true on any other platform.
        /// </summary>
        public bool IsIOS => Device.RuntimePlatform == Device.iOS;

        public virtual Task<bool> OnBackButton()
        {
            return Task.FromResult(false);
        }

        protected virtual void OnLocalizationChanged(CultureInfo obj)
        {
            // The cache key is the concrete type's full name, so each subclass is reflected on
            // once for the whole app.
            var key = GetType().FullName;

            //check if class has been processed before
            if (RegisteredLocalizedStrings.ContainsKey(key))
            {
                // A cached null means the type has no localized properties, so nothing is raised.
                var values = RegisteredLocalizedStrings[key];

                if (values != null)
                {
                    foreach (var value in values)
                    {
                        RaisePropertyChanged(value);
                    }
                }
            }
            else
            {
                // First visit: GetRuntimeProperties includes inherited public and non-public
                // properties.
                var properties = GetType().GetRuntimeProperties();

                //if no properties are found, assume class has been processed and mark it null to ensure no future
                //lookups occur. this marginally improves performance.
                if (properties == null || !properties.Any())
                {
                    RegisteredLocalizedStrings.Add(key, null);
                }

                foreach (var property in properties)
                {
                    // Only properties marked LocalizedString or LocalizedObject are refreshed;
                    // Union removes names that carry both attributes.
                    var localizedStringProps = properties.Where(p => p.GetCustomAttribute(typeof(LocalizedStringAttribute)) != null)
                        .Select(p => p.Name)
                        .ToList();

                    var localizedObjectProps = properties.Where(p => p.GetCustomAttribute(typeof(LocalizedObjectAttribute)) != null)
                        .Select(p => p.Name)
                        .ToList();

                    var localizedProps = localizedStringProps.Union(localizedObjectProps);

                    // With no marked properties the type is cached as null and the method returns,
                    // so later culture changes skip reflection.
                    if (localizedProps == null || !localizedProps.Any())
                    {
                        //if no localized attributes are found, assume class has been processed and mark it null to ensure no future
                        //lookups occur. this marginally improves performance.
                        RegisteredLocalizedStrings.Add(key, null);
                        return;
                    }

                    //if first time locating class, add to collection
                    if (!RegisteredLocalizedStrings.ContainsKey(key))
                    {
                        RegisteredLocalizedStrings.Add(key, localizedProps);
                    }

                    //raise property changed for each localized property
                    foreach (var prop in localizedProps)
                    {
                        // A change notification for each localized property makes bindings re-read
                        // their text in the new culture.
                        RaisePropertyChanged(prop);
                    }
                }
            }
        }

        public string LocalizedString(string nameofKey)
        {
            return ResourceLoader.Instance.GetString(nameofKey).Value;
        }

        public string ConstructLookupKey(string abrv)
        {
            // Splits on hyphens and capitalizes each part's first letter: "my-page-key" gives
            // "MyPageKey". An empty part, from a doubled, leading or trailing hyphen, makes First
            // throw.
            return string.Join("", abrv.Split('-').Select(str => $"{char.ToUpper(str.First())}{str.Substring(1)}"));
        }
        public virtual string BrandIconFileName
            => Images.BlueArrowButton;

        public virtual int BrandIconHeight
            => 24;
        public virtual int BrandIconWidth
            => 24;


        // icons
        public virtual string LeftIcon
            => null;
        public virtual EventHandler LeftIconClick
            => null;
        public virtual Color LeftIconColor
            => default(Color);

        // texts
        public virtual string LeftText
            => null;

        public virtual Color NavigationBarSeparatorColor
            => Color.FromRgba(0, 0, 0, 76);

        public virtual EventHandler LeftTextClick
            => null;
        public virtual Color LeftTextColor
            => default(Color);
        public virtual string RightText
            => null;
        public virtual EventHandler RightTextClick
            => null;
        public virtual Color RightTextColor
            => default(Color);


        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Nulling the private handler detaches every PropertyChanged subscriber at
                    // once.
                    _propertyHandler = null;
                    // Subclass hook; it runs only on the first explicit Dispose.
                    OnManagedDispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public virtual void OnManagedDispose()
        {
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by all view models and lives as long as the process; a type name
        /// maps to its localized property names, or to null when it has none.
        /// </summary>
        private static Dictionary<string, IEnumerable<string>> RegisteredLocalizedStrings = new Dictionary<string, IEnumerable<string>>();

        #region Property Changed handler

        private event PropertyChangedEventHandler _propertyHandler;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Does nothing when no one is subscribed.
            _propertyHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses object.Equals, so an equal value leaves the field unchanged, raises nothing and
            // returns false; callers can use the result to skip dependent work.
            if (Equals(prop, value))
                return false;

			prop = value;
            RaisePropertyChanged(propertyName);

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            // The public event is routed to the private field so Dispose can clear all
            // subscribers.
            add
            {
                _propertyHandler += value;
            }
            remove
            {
                _propertyHandler -= value;
            }
        }

        #endregion
        public virtual void PreReloadData()
        {

        }

        public virtual void ReloadData()
        {

        }

        public virtual Task InitializeViewModelFromChatbotResponseAsync(ChatbotViewModelInfo viewModelInfo)
        {
            return Task.CompletedTask;
        }

        protected IPageResolver PageResolver => DIContainer.Instance.Resolve<IPageResolver>();

        protected IToastProvider ToastProvider => DIContainer.Instance.Resolve<IToastProvider>();

        public INavigationPage NavPage => DIContainer.Instance.Resolve<INavigationPage>();

        private bool disposedValue;

        public virtual void OnAppearing()
        {
            // Refreshes right away with the current culture, since it may have changed while the
            // page was hidden.
            ResourceLoader.Instance.OnCultureInfoChanged += OnLocalizationChanged;
            OnLocalizationChanged(ResourceLoader.Instance.GetCultureInfo());
        }

        public virtual void OnDisappearing()
        {
            ResourceLoader.Instance.OnCultureInfoChanged -= OnLocalizationChanged;
        }

        private void InvokeOnMainThread(Func<bool> predicate, Action action)
        {
            // The predicate runs on the caller's thread; the action is posted to the main thread
            // only when it is true and is dropped otherwise.
            if (predicate.Invoke())
            {
                Device.BeginInvokeOnMainThread(() => action?.Invoke());
            }
        }

        public void Android_InvokeOnMainThread(Action action)
        {
            // Checks for Android itself, unlike IsAndroid, so nothing runs on platforms other than
            // Android.
            InvokeOnMainThread(() => Device.RuntimePlatform == Device.Android, action);
        }

        public void iOS_InvokeOnMainThread(Action action)
        {
            InvokeOnMainThread(() => Device.RuntimePlatform == Device.iOS, action);
        }
    }
}
