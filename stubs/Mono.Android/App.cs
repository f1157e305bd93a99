// Stand-in for Android.App (Mono.Android): Application, Activity and the manifest attributes. What Android does
// for activities is done for real, in this process: StartActivity creates the activity class an Intent names,
// gives it the Intent and runs OnCreate(null), OnStart and OnResume, pausing the activity that was on top and
// stopping it (and destroying it when its [Activity] says NoHistory); Finish pauses, stops and destroys an
// activity. A start asked for during another activity's lifecycle call runs after that call returns, as on a
// phone. The Application's registered IActivityLifecycleCallbacks hear every step. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool AllowBackup { get; set; }
        public bool Debuggable { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string NetworkSecurityConfig { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public class Application : ContextWrapper
    {
        static Application current;
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
            current = this;
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this()
        {
        }

        /// <summary>The global application context: the Application created by the host.</summary>
        public static Android.Content.Context Context => current;

        internal static Application Current => current;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
                callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks)
                callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            List<IActivityLifecycleCallbacks> list;
            lock (callbacks)
                list = callbacks.ToList();
            foreach (var callback in list)
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : ContextWrapper
    {
        static readonly object Gate = new object();
        static readonly List<Activity> Stack = new List<Activity>();
        static readonly Queue<Intent> Pending = new Queue<Intent>();
        static bool starting;

        readonly Android.Views.Window window = new Android.Views.Window();

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual Intent Intent { get; set; }
        public Android.Views.Window Window => window;
        public Application Application => Application.Current;
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>The activities alive now, bottom first (the task's back stack).</summary>
        internal static IReadOnlyList<Activity> BackStack
        {
            get
            {
                lock (Gate)
                    return Stack.ToList();
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) => Application.Current?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

        protected virtual void OnStart() => Application.Current?.Dispatch(c => c.OnActivityStarted(this));

        protected virtual void OnResume() => Application.Current?.Dispatch(c => c.OnActivityResumed(this));

        protected virtual void OnPause() => Application.Current?.Dispatch(c => c.OnActivityPaused(this));

        protected virtual void OnStop() => Application.Current?.Dispatch(c => c.OnActivityStopped(this));

        protected virtual void OnDestroy() => Application.Current?.Dispatch(c => c.OnActivityDestroyed(this));

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>The back key: by default the activity finishes.</summary>
        public virtual void OnBackPressed() => Finish();

        public override void StartActivity(Intent intent) => Start(intent);

        /// <summary>
        /// The layout id is ignored and no views are built, where Android inflates the layout into
        /// the window.
        /// </summary>
        public void SetContentView(int layoutResID)
        {
        }

        /// <summary>
        /// Pause, stop and destroy all run at once inside this call, and the activity below is
        /// resumed; Android only marks the activity as finishing and delivers those calls after the
        /// current one returns.
        /// </summary>
        public virtual void Finish()
        {
            lock (Gate)
            {
                if (IsFinishing)
                    return;
                IsFinishing = true;
            }
            var top = BackStack.LastOrDefault() == this;
            if (top)
                OnPause();
            OnStop();
            Destroy();
            if (top)
                BackStack.LastOrDefault()?.Resume();
        }

        public void FinishAffinity()
        {
            foreach (var activity in BackStack.Reverse())
                activity.Finish();
        }

        /// <summary>
        /// No OnRestart comes before OnStart when a stopped activity is brought back, unlike
        /// Android, which calls onRestart first.
        /// </summary>
        void Resume()
        {
            OnStart();
            OnResume();
        }

        void Destroy()
        {
            IsFinishing = true;
            OnDestroy();
            IsDestroyed = true;
            lock (Gate)
                Stack.Remove(this);
        }

        /// <summary>Carries out a start: queued while another start runs, then run in order.</summary>
        internal static void Start(Intent intent)
        {
            if (intent == null) throw new ArgumentNullException(nameof(intent));
            // Only explicit intents resolve: an intent that carries just an action throws here,
            // whereas Android looks for an activity with a matching intent filter.
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
                throw new ActivityNotFoundException($"No Activity found to handle {intent.ComponentType?.FullName ?? intent.Action}");
            lock (Gate)
            {
                Pending.Enqueue(intent);
                if (starting)
                    return;
                starting = true;
            }
            try
            {
                while (true)
                {
                    Intent next;
                    lock (Gate)
                    {
                        if (Pending.Count == 0)
                            return;
                        next = Pending.Dequeue();
                    }
                    Launch(next);
                }
            }
            finally
            {
                lock (Gate)
                {
                    starting = false;
                    Pending.Clear();
                }
            }
        }

        static void Launch(Intent intent)
        {
            var previous = BackStack.LastOrDefault();
            // Only the SingleTop intent flag reuses the top activity. The LaunchMode in [Activity]
            // and flags such as ClearTop or NewTask are ignored, while Android also reuses the top
            // activity for launchMode singleTop and acts on those flags.
            if (previous != null && previous.GetType() == intent.ComponentType && (intent.Flags & ActivityFlags.SingleTop) != 0)
            {
                previous.OnPause();
                // Android leaves Intent as the first intent unless the activity sets it itself;
                // this stub replaces it before OnNewIntent runs.
                previous.Intent = intent;
                previous.OnNewIntent(intent);
                previous.OnResume();
                return;
            }

            previous?.OnPause();
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            lock (Gate)
                Stack.Add(activity);
            activity.OnCreate(null);
            if (!activity.IsFinishing)
                activity.Resume();

            if (previous != null && !previous.IsDestroyed)
            {
                previous.OnStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    previous.Destroy();
            }
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }
}
