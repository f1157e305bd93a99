// Stand-in for Xamarin.Forms.Device (package Xamarin.Forms). The platform is Android; there is no UI
// thread here, so main-thread calls run at once on the calling thread, one at a time as on the one UI thread
// (up to the first await of an async call); timers are real; named font sizes are Android's.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform => Android;

        /// <summary>Held while a main-thread call runs: the calls of several threads do not run at once.</summary>
        static readonly object MainThread = new object();

        public static void BeginInvokeOnMainThread(Action action)
        {
            lock (MainThread)
                action();
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            try
            {
                BeginInvokeOnMainThread(action);
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            lock (MainThread)
                return funcTask();
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            try
            {
                lock (MainThread)
                    return Task.FromResult(func());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            lock (MainThread)
                return funcTask();
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());

        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Default:
                    return targetElementType != null && (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType)) ? 18 : 14;
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback())
                    timer.Dispose();
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }, null, interval, Timeout.InfiniteTimeSpan);
        }
    }
}
