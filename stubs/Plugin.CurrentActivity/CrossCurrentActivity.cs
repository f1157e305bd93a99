// Stand-in for Plugin.CurrentActivity: keeps the activity on top. Init(Application) follows the application's
// activity lifecycle (as the package does), and the head may also set Activity itself.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// The plugin's interface also has an ActivityStateChanged event and WaitForActivityAsync,
    /// which this stub lacks.
    /// </summary>
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Android.Content.Context AppContext { get; }
        void Init(Application application);
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        static readonly Lazy<ICurrentActivity> Implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

        public static ICurrentActivity Current => Implementation.Value;
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        Application application;
        bool registered;

        /// <summary>
        /// The plugin holds the activity through a weak reference. This stub keeps a strong one
        /// until it is replaced or destroyed.
        /// </summary>
        public Activity Activity { get; set; }

        public Android.Content.Context AppContext => application ?? Application.Context;

        public void Init(Application application)
        {
            this.application = application;
            if (registered || application == null)
                return;
            registered = true;
            application.RegisterActivityLifecycleCallbacks(new Callbacks(this));
        }

        public void Init(Activity activity, Bundle bundle)
        {
            Init(activity.Application);
            Activity = activity;
        }

        sealed class Callbacks : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            readonly CurrentActivityImplementation owner;

            public Callbacks(CurrentActivityImplementation owner) => this.owner = owner;

            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => owner.Activity = activity;
            public void OnActivityStarted(Activity activity) => owner.Activity = activity;
            public void OnActivityResumed(Activity activity) => owner.Activity = activity;
            public void OnActivityPaused(Activity activity) { }
            public void OnActivityStopped(Activity activity) { }
            public void OnActivitySaveInstanceState(Activity activity, Bundle outState) { }

            public void OnActivityDestroyed(Activity activity)
            {
                if (owner.Activity == activity)
                    owner.Activity = null;
            }
        }
    }
}
