// Stands in for the phone's launcher. It starts the Android head as Android does, on the main thread (the Forms
// stand-in's main loop): it creates the head's [Application] class (ctor(IntPtr, JniHandleOwnership)) and calls
// OnCreate, then starts the activity marked [Activity(MainLauncher = true)] with an intent, as tapping the app
// icon does (the Mono.Android stand-in creates it and runs OnCreate(null), OnStart, OnResume; SplashActivity then
// starts MainActivity, which loads the Forms app). From then on it prints one line per page shown, "[screen] PageType (ViewModelType)", until
// its standard input ends; then it sends the app to sleep (as leaving the app does) and exits.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using FormsApplication = Xamarin.Forms.Application;
using FormsNavigationPage = Xamarin.Forms.NavigationPage;
using FormsPage = Xamarin.Forms.Page;

namespace AndroidLauncher
{
    public static class Program
    {
        const string HeadAssembly = "Zensano.Tenant.Mobile.Android";

        public static int Main()
        {
            Xamarin.Forms.Forms.ApplicationLoaded += (sender, app) => Follow(app);

            try
            {
                Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => Launch()).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[launcher] the app stopped while starting: {(e as TargetInvocationException)?.InnerException ?? e}");
                return 1;
            }

            while (Console.In.ReadLine() != null)
            {
            }

            Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => FormsApplication.Current?.SendSleep()).Wait();
            Console.WriteLine("[launcher] app sent to sleep; bye");
            Environment.Exit(0);
            return 0;
        }

        /// <summary>
        /// Starts the head, on the main thread, as tapping the app icon does: the [Application] class, then the MainLauncher activity;
        /// or as tapping a notification does, with the notification's data as the intent's extras.
        /// </summary>
        public static void Launch(Bundle extras = null)
        {
            var head = Assembly.Load(HeadAssembly);
            var types = LoadableTypes(head);
            var applicationType = types.Single(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcherType = types.Single(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            application.StartActivity(new Intent(application, launcherType).AddFlags(ActivityFlags.NewTask).PutExtras(extras));
        }

        /// <summary>Prints the page on screen now, then every page that appears.</summary>
        static void Follow(FormsApplication app)
        {
            app.PageAppearing += (sender, page) =>
            {
                if (!(page is FormsNavigationPage))
                    Print(page);
            };
            FormsPage current = app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (current is FormsNavigationPage navigationPage)
                current = navigationPage.CurrentPage;
            if (current != null)
                Print(current);
        }

        static void Print(FormsPage page)
        {
            var viewModel = page.BindingContext;
            Console.WriteLine(viewModel == null
                ? $"[screen] {Name(page.GetType())}"
                : $"[screen] {Name(page.GetType())} ({Name(viewModel.GetType())})");
        }

        static string Name(Type type)
        {
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
