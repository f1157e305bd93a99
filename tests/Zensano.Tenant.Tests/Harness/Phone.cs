using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Zensano.Data;

namespace Zensano.Tenant.Tests.Harness
{
    /// <summary>
    /// A phone with the app installed and a backend stand-in of its own. <see cref="Launch"/> starts the app the way the
    /// launcher does (MainApplication, SplashActivity, MainActivity, App); a second Launch is the app started again on the
    /// same phone: the session kept in its data folder survives, the process state does not.
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        /// <summary>
        /// How long Until polls before it throws a TimeoutException naming the page and view model
        /// on screen.
        /// </summary>
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(20);

        /// <summary>How long a resident looks at a new screen before touching it: its opening animations and loads have begun.</summary>
        private static readonly TimeSpan LookingTime = TimeSpan.FromMilliseconds(300);

        /// <summary>
        /// Pages whose appearing ran and whose disappearing has not. App events write this set and
        /// waits read it, so every use takes the lock.
        /// </summary>
        private readonly HashSet<Page> _appeared = new HashSet<Page>();

        private Phone(Backend backend, string dataDir)
        {
            Backend = backend;
            DataDir = dataDir;
        }

        public Backend Backend { get; }

        public string DataDir { get; }

        /// <summary>
        /// Starts a phone; the test goes on on the phone's main thread, where the app gets a resident's input (taps, typed text, PIN
        /// digits, picker choices) and its screen is read, as on a phone. The test's waits let the app's posted calls run.
        /// </summary>
        public static OnMainThread<Phone> StartAsync() => new OnMainThread<Phone>(StartPhoneAsync());

        private static async Task<Phone> StartPhoneAsync()
        {
            // Each phone has its own data folder, so it never finds a session kept by another
            // phone.
            var dataDir = Path.Combine(Path.GetTempPath(), "zensano-phone-" + Guid.NewGuid().ToString("N"));
            return new Phone(await Backend.StartAsync(), dataDir);
        }

        /// <summary>Awaits a task, then goes on on the main thread; the awaits after it come back there.</summary>
        public readonly struct OnMainThread<T> : INotifyCompletion
        {
            private readonly Task<T> _task;

            public OnMainThread(Task<T> task) => _task = task;

            public OnMainThread<T> GetAwaiter() => this;

            /// <summary>
            /// Always false, so the continuation is always posted to the main thread, even for a
            /// task that has already finished.
            /// </summary>
            public bool IsCompleted => false;

            /// <summary>
            /// The continuation is posted whether the task succeeded or faulted; GetResult then
            /// rethrows any fault on the main thread.
            /// </summary>
            public void OnCompleted(Action continuation) => _task.ContinueWith(_ => Device.BeginInvokeOnMainThread(continuation));

            public T GetResult() => _task.GetAwaiter().GetResult();
        }

        /// <summary>Starts the app (on the main thread); with a push action, as tapping a notification that carries it does.</summary>
        public void Launch(string pushAction = null)
        {
            // Set before the app starts, so its first reads of storage and URLs already point at
            // this phone's folder and backend.
            Environment.SetEnvironmentVariable("STANDIN_DATA_DIR", DataDir);
            ApplicationSettings.ApiUrl = Backend.Url;
            ApplicationSettings.WeatherApiUrl = Backend.Url + "v1/current.json";
            ApplicationSettings.RentPaymentSignOnUrl = Backend.Url + "rest/v1/proxysignon";
            ApplicationSettings.RentPaymentPortalUrl = Backend.Url;
            ApplicationSettings.FreshserviceTicketsUrl = Backend.Url + "api/v2/tickets";

            // Singletons, push handlers and popups from an earlier launch are dropped, and so are
            // the pages that appeared in it; only the data folder carries over.
            ForgetProcessState();
            lock (_appeared)
                _appeared.Clear();
            // Attached only for this launch, to hook the Application it creates. It is removed in
            // finally so that a later launch does not hook it twice.
            Forms.ApplicationLoaded += Follow;
            try
            {
                var extras = pushAction == null ? null : new Android.OS.Bundle();
                extras?.PutString(Zensano.Tenant.Droid.MainActivity.PushActionExtra, pushAction);
                AndroidLauncher.Program.Launch(extras);
            }
            finally
            {
                Forms.ApplicationLoaded -= Follow;
            }

            // The page on screen once the launch returns counts as appeared without waiting for a
            // PageAppearing event.
            lock (_appeared)
                _appeared.Add(Shown);
        }

        /// <summary>Keeps the pages that have appeared (their OnAppearing has run), as a resident sees a page once it is up.</summary>
        private void Follow(object sender, Application app)
        {
            app.PageAppearing += (s, page) => { lock (_appeared) _appeared.Add(page); };
            app.PageDisappearing += (s, page) => { lock (_appeared) _appeared.Remove(page); };
        }

        private bool HasAppeared(Page page)
        {
            lock (_appeared)
                return page != null && _appeared.Contains(page);
        }

        /// <summary>The page on screen: the top popup, else the top modal page, else the current page of the main page.</summary>
        public Page Shown
        {
            get
            {
                // Popups sit above modal pages, and modal pages above the main page.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    return PopupNavigation.Instance.PopupStack.Last();

                var page = Application.Current?.MainPage;
                if (page?.Navigation.ModalStack.Count > 0)
                    page = page.Navigation.ModalStack.Last();
                // Loops because a NavigationPage may hold another NavigationPage.
                while (page is NavigationPage navigationPage)
                    page = navigationPage.CurrentPage;
                return page;
            }
        }

        /// <summary>Waits until a page with a view model of type T is on screen and returns the view model.</summary>
        public async Task<T> OnScreen<T>() where T : class
        {
            Page shown = null;
            // A matching binding context is not enough: the page must also have appeared. shown is
            // set inside the check, so the view model returned is the one that passed.
            await Until(() => (shown = Shown)?.BindingContext is T && HasAppeared(shown), $"a screen with {typeof(T).Name}");
            // Gives the page's opening animations and loads time to begin before the test touches
            // it.
            await Task.Delay(LookingTime);
            return (T)shown.BindingContext;
        }

        /// <summary>Waits until a page of type T is on screen.</summary>
        public async Task<T> PageOnScreen<T>() where T : Page
        {
            Page shown = null;
            await Until(() => (shown = Shown) is T && HasAppeared(shown), $"the page {typeof(T).Name}");
            await Task.Delay(LookingTime);
            return (T)shown;
        }

        public async Task Until(Func<bool> condition, string what)
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            // The condition runs on the calling thread every 25 ms; between polls the app's posted
            // work runs.
            while (!condition())
            {
                if (waited.Elapsed > Patience)
                    throw new TimeoutException($"waited {Patience.TotalSeconds}s for {what}; on screen: {Shown?.GetType().Name} ({Shown?.BindingContext?.GetType().Name})");
                await Task.Delay(25);
            }
        }

        /// <summary>Every element on screen, the page's tree in order.</summary>
        public IEnumerable<Element> OnScreenElements() => Tree(Shown);

        /// <summary>
        /// Taps what the resident sees for the command: a button, or a view (or a span of a label's text) with a tap gesture bound to it; waits while
        /// that button is greyed out (a resident taps when it is enabled).
        /// </summary>
        public async Task Tap(ICommand command, object parameter = null)
        {
            Action tap = null;
            // FindTap returns null for a disabled matching button, so the wait goes on until it is
            // enabled.
            await Until(() => (tap = FindTap(command, parameter)) != null, "something on screen to tap for that command (enabled)");
            tap();
        }

        private Action FindTap(ICommand command, object parameter)
        {
            foreach (var element in OnScreenElements())
            {
                // The first matching button ends the search, even when disabled; no later element
                // with the same command is tried.
                if (element is Button button && button.Command == command && (parameter == null || Equals(button.CommandParameter, parameter)))
                    return button.IsEnabled && command.CanExecute(button.CommandParameter) ? button.SendClicked : null;

                if (element is View view)
                {
                    // Tap gestures on spans of a formatted label also count, searched together
                    // with the view's own.
                    var spans = (view as Label)?.FormattedText?.Spans ?? new List<Span>();
                    var gesture = view.GestureRecognizers.Concat(spans.SelectMany(s => s.GestureRecognizers)).OfType<TapGestureRecognizer>()
                        .FirstOrDefault(t => t.Command == command && (parameter == null || Equals(t.CommandParameter, parameter)));
                    if (gesture != null)
                        return () => gesture.SendTapped(view);
                }
            }

            return null;
        }

        /// <summary>
        /// Puts the phone away: its app's live connection is closed. Its backend keeps running until the test process ends,
        /// so that what the app still has in flight finishes quietly instead of failing into the next test's screen.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // DIContainer's private _instance is null when the app never launched or was reset,
            // and then there is no connection to close.
            if (typeof(DIContainer).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) != null)
                await Zensano.Tenant.Modules.BroadcastServiceHandler.Disconnect();
            // Kept referenced and never disposed, so the backend answers requests still in flight
            // until the process ends.
            lock (PutAway)
                PutAway.Add(Backend);

            // A toast closes itself after a few seconds: let it go before the next phone starts. One that stays (a toast
            // shown without closing itself) is taken away here.
            try
            {
                // A toast that does not close within Patience is removed without animation.
                await Until(() => !PopupNavigation.Instance.PopupStack.OfType<Zensano.Tenant.Controls.Compound.CTNotification>().Any(), "the last toast to close");
            }
            catch (TimeoutException)
            {
                foreach (var toast in PopupNavigation.Instance.PopupStack.OfType<Zensano.Tenant.Controls.Compound.CTNotification>())
                    await PopupNavigation.Instance.RemovePageAsync(toast, false);
            }
        }

        private static readonly List<Backend> PutAway = new List<Backend>();

        private static IEnumerable<Element> Tree(Element element)
        {
            if (element == null)
                yield break;
            yield return element;
            // ToList copies the children before descending, so the tree changing during the walk
            // does not break the enumeration.
            foreach (var child in element.LogicalChildren.ToList())
                foreach (var descendant in Tree(child))
                    yield return descendant;
        }

        /// <summary>What a new process starts without: the app's singletons, the push listeners and the device's open popups.</summary>
        private static void ForgetProcessState()
        {
            // The private static _instance fields are cleared, so the next use builds new
            // singletons as a new process would.
            SetStatic(typeof(DIContainer), "_instance", null);
            SetStatic(typeof(ResourceLoader), "_instance", null);
            SetStatic(typeof(Zensano.Tenant.Domain.RegistrationManager), "_instance", null);
            // Every delegate field of the push manager is nulled, so handlers added by a previous
            // launch's app do not fire in this one.
            foreach (var handlers in typeof(FirebasePushNotificationManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                handlers.SetValue(CrossFirebasePushNotification.Current, null);
            // Popups are removed top first, each removal finishing before the next.
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.RemovePageAsync(PopupNavigation.Instance.PopupStack.Last(), false).Wait();
        }

        private static void SetStatic(Type type, string field, object value) =>
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }
}
