// Stand-in for part of the Xamarin.Forms package: pages, NavigationPage with a real navigation stack, the modal
// stack, and Application. As on a phone, the page shown is the top of the modal stack, else the MainPage (down
// through NavigationPage.CurrentPage); every change of it sends OnDisappearing to the old page and then
// OnAppearing to the new one. Alerts and action sheets print and answer "cancel".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    /// <summary>
    /// Each change to the page tree runs inside Application.ChangeShownPage: a push, pop or
    /// removal, a modal change or a new MainPage. That method compares Application.ShownPages
    /// before and after the change, so appearing events depend on Application.Current being set.
    /// NavigationProxy sends stack calls to the nearest NavigationPage up the Parent chain and
    /// modal calls to Application.Current. The hasAppeared flag keeps SendAppearing and
    /// SendDisappearing from repeating. Each of them also reports to the nearest Application
    /// ancestor's PageAppearing or PageDisappearing event.
    /// </summary>
    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty BackgroundImageSourceProperty = BindableProperty.Create(nameof(BackgroundImageSource), typeof(ImageSource), typeof(Page), null);

        bool hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public ImageSource BackgroundImageSource { get => (ImageSource)GetValue(BackgroundImageSourceProperty); set => SetValue(BackgroundImageSourceProperty, value); }

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        /// <summary>By default a modal page pops itself; any other page leaves the back press to the host.</summary>
        protected virtual bool OnBackButtonPressed()
        {
            if (!(Parent is Application app) || this == app.MainPage || !app.ModalStack.Contains(this))
                return false;
            app.PopModal();
            return true;
        }

        /// <summary>Shows the page: raises OnAppearing/Appearing once until it disappears again.</summary>
        public void SendAppearing()
        {
            if (hasAppeared)
                return;
            hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            FindApplication()?.OnPageAppearing(this);
        }

        public void SendDisappearing()
        {
            if (!hasAppeared)
                return;
            hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
            FindApplication()?.OnPageDisappearing(this);
        }

        Application FindApplication()
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is Application app)
                    return app;
            return null;
        }

        /// <summary>The hardware back button: the page may handle it; a NavigationPage pops otherwise.</summary>
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        /// <summary>
        /// Unlike Xamarin.Forms, which shows a dialog and completes only when the user dismisses
        /// it, this stub prints a line and completes at once, as do the overloads below.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Console.WriteLine($"[alert] {title}: {message} [{cancel}]");
            return Task.CompletedTask;
        }

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            Console.WriteLine($"[alert] {title}: {message} [{accept}] [{cancel}] -> {cancel}");
            return Task.FromResult(false);
        }

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            Console.WriteLine($"[action sheet] {title}: {string.Join(", ", buttons ?? Array.Empty<string>())} [{destruction}] [{cancel}] -> {cancel}");
            return Task.FromResult(cancel);
        }
    }

    public class TemplatedPage : Page, IControlTemplated
    {
        public static readonly BindableProperty ControlTemplateProperty = BindableProperty.Create(nameof(ControlTemplate), typeof(ControlTemplate), typeof(TemplatedPage), null,
            propertyChanged: TemplateUtilities.OnControlTemplateChanged);

        public ControlTemplate ControlTemplate { get => (ControlTemplate)GetValue(ControlTemplateProperty); set => SetValue(ControlTemplateProperty, value); }

        Element IControlTemplated.TemplateRoot { get; set; }

        void IControlTemplated.OnTemplateRootChanged() => OnTemplateRootChanged();

        internal virtual void OnTemplateRootChanged()
        {
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : TemplatedPage
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) => TemplateUtilities.PlaceContent((ContentPage)b, (ContentPage)b, (View)o, (View)n));

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        internal override void OnTemplateRootChanged() => TemplateUtilities.PlaceContent(this, this, null, Content);
    }

    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root) => PushPage(root);

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        public Page CurrentPage => stack.LastOrDefault();
        public Page RootPage => stack.FirstOrDefault();
        internal IReadOnlyList<Page> Stack => stack.ToList();

        /// <summary>
        /// Xamarin.Forms rejects a page that already has any parent; this stub rejects only a page
        /// already in this stack, so a page parented elsewhere is accepted.
        /// </summary>
        void PushPage(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page))
                throw new InvalidOperationException("Page must not already have a parent.");
            stack.Add(page);
            AddLogicalChild(page);
        }

        void Remove(Page page)
        {
            stack.Remove(page);
            RemoveLogicalChild(page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// The animated flag is ignored and the push finishes synchronously, whereas in
        /// Xamarin.Forms the task completes after the platform's transition.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            Application.ChangeShownPage(() => PushPage(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var page = CurrentPage;
            Application.ChangeShownPage(() => Remove(page));
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            Application.ChangeShownPage(() =>
            {
                foreach (var page in stack.Skip(1).Reverse().ToList())
                    Remove(page);
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Xamarin.Forms throws ArgumentException when page is already in the navigation stack;
        /// this stub inserts it a second time.
        /// </summary>
        internal void InsertPageBefore(Page page, Page before)
        {
            var index = stack.IndexOf(before);
            if (index < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            stack.Insert(index, page);
            AddLogicalChild(page);
        }

        internal void RemovePage(Page page)
        {
            if (!stack.Contains(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page", nameof(page));
            if (page == CurrentPage && page == RootPage)
                throw new InvalidOperationException("Cannot remove root page when it is also the currently displayed page.");
            Application.ChangeShownPage(() => Remove(page));
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage?.SendBackButtonPressed() == true)
                return true;
            if (stack.Count <= 1)
                return false;
            PopAsync();
            return true;
        }
    }

    /// <summary>An element's Navigation: stack operations go to the nearest NavigationPage above it, modal ones to the application.</summary>
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element owner;

        public NavigationProxy(Element owner) => this.owner = owner;

        NavigationPage NavigationPage
        {
            get
            {
                for (var e = owner; e != null; e = e.Parent)
                    if (e is NavigationPage navigationPage)
                        return navigationPage;
                return null;
            }
        }

        NavigationPage RequireNavigationPage(string operation) =>
            NavigationPage ?? throw new InvalidOperationException($"{operation} is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> NavigationStack => NavigationPage?.Stack ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();

        public void InsertPageBefore(Page page, Page before) => RequireNavigationPage(nameof(InsertPageBefore)).InsertPageBefore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => RequireNavigationPage(nameof(PopAsync)).PopAsync(animated);
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => RequireNavigationPage(nameof(PopToRootAsync)).PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => RequireNavigationPage(nameof(PushAsync)).PushAsync(page, animated);
        public void RemovePage(Page page) => RequireNavigationPage(nameof(RemovePage)).RemovePage(page);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task PushModalAsync(Page page, bool animated)
        {
            RequireApplication().PushModal(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(RequireApplication().PopModal());

        static Application RequireApplication() =>
            Application.Current ?? throw new InvalidOperationException("There is no Application to show a modal page.");
    }

    public class Application : Element
    {
        static Application current;
        readonly List<Page> modalStack = new List<Page>();
        Page mainPage;
        ResourceDictionary resources;

        public Application() => Current = this;

        /// <summary>Raised for every page that appears or disappears under this application (the host can follow the screen with them).</summary>
        public event EventHandler<Page> PageAppearing;
        public event EventHandler<Page> PageDisappearing;

        internal void OnPageAppearing(Page page) => PageAppearing?.Invoke(this, page);
        internal void OnPageDisappearing(Page page) => PageDisappearing?.Invoke(this, page);

        public static Application Current
        {
            get => current;
            set => current = value;
        }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (mainPage == value)
                    return;
                OnPropertyChanging();
                ChangeShownPage(() =>
                {
                    RemoveLogicalChild(mainPage);
                    mainPage = value;
                    AddLogicalChild(mainPage);
                });
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null)
                    Resources = new ResourceDictionary();
                return resources;
            }
            set
            {
                if (resources != null)
                    resources.ValuesChanged -= OnResourcesChanged;
                resources = value;
                if (resources != null)
                    resources.ValuesChanged += OnResourcesChanged;
                ApplyStylesDeep();
            }
        }

        internal override ResourceDictionary ResourcesOrNull => resources;

        void OnResourcesChanged(object sender, EventArgs e) => ApplyStylesDeep();

        internal IReadOnlyList<Page> ModalStack => modalStack.ToList();

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSleep()
        {
        }

        protected virtual void OnResume()
        {
        }

        // Internal in Xamarin.Forms (the platform calls them); public here so the host program can start, sleep and resume the app.
        public void SendStart() => OnStart();

        public void SendSleep() => OnSleep();

        public void SendResume() => OnResume();

        internal void PushModal(Page page)
        {
            ChangeShownPage(() =>
            {
                modalStack.Add(page);
                AddLogicalChild(page);
            });
        }

        internal Page PopModal()
        {
            if (modalStack.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because the ModalStack is empty.");
            var page = modalStack[modalStack.Count - 1];
            ChangeShownPage(() =>
            {
                modalStack.Remove(page);
                RemoveLogicalChild(page);
            });
            return page;
        }

        /// <summary>The pages shown now, outermost first: the top modal page or the MainPage, then down each NavigationPage's CurrentPage.</summary>
        internal List<Page> ShownPages()
        {
            var pages = new List<Page>();
            for (var page = modalStack.LastOrDefault() ?? mainPage; page != null; page = (page as NavigationPage)?.CurrentPage)
                pages.Add(page);
            return pages;
        }

        /// <summary>Runs a change of the page tree and sends OnDisappearing to the pages no longer shown, then OnAppearing to the new ones.</summary>
        internal static void ChangeShownPage(Action change)
        {
            var app = Current;
            var before = app?.ShownPages() ?? new List<Page>();
            change();
            var after = app?.ShownPages() ?? new List<Page>();
            foreach (var page in Enumerable.Reverse(before).Where(p => !after.Contains(p)))
                page.SendDisappearing();
            foreach (var page in after.Where(p => !before.Contains(p)))
                page.SendAppearing();
        }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    using FormsElement = Xamarin.Forms.Application;

    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }

    public static class Application
    {
        public static readonly BindableProperty WindowSoftInputModeAdjustProperty = BindableProperty.CreateAttached("WindowSoftInputModeAdjust",
            typeof(WindowSoftInputModeAdjust), typeof(FormsElement), WindowSoftInputModeAdjust.Pan);

        public static WindowSoftInputModeAdjust GetWindowSoftInputModeAdjust(BindableObject element) =>
            (WindowSoftInputModeAdjust)element.GetValue(WindowSoftInputModeAdjustProperty);

        public static void SetWindowSoftInputModeAdjust(BindableObject element, WindowSoftInputModeAdjust value) =>
            element.SetValue(WindowSoftInputModeAdjustProperty, value);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    using FormsElement = Xamarin.Forms.Application;

    public static class Application
    {
        public static readonly BindableProperty EnableAccessibilityScalingForNamedFontSizesProperty = BindableProperty.CreateAttached(
            "EnableAccessibilityScalingForNamedFontSizes", typeof(bool), typeof(FormsElement), true);

        public static bool GetEnableAccessibilityScalingForNamedFontSizes(BindableObject element) =>
            (bool)element.GetValue(EnableAccessibilityScalingForNamedFontSizesProperty);

        public static void SetEnableAccessibilityScalingForNamedFontSizes(BindableObject element, bool value) =>
            element.SetValue(EnableAccessibilityScalingForNamedFontSizesProperty, value);
    }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Xamarin.Forms.Page), false);

        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);

        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }
}
