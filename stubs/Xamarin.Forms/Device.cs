// Stand-in for Xamarin.Forms.Device (package Xamarin.Forms). The platform is Android. As on Android's main
// looper, there is one main thread with a queue: BeginInvokeOnMainThread and InvokeOnMainThreadAsync post to it
// and return (never run inline), the posted calls run one at a time in order, and a SynchronizationContext on it
// brings the awaits begun there back to it. A host starts the app on it, as Android starts an app on its main
// thread. Timers are real and call back on the main thread; named font sizes are Android's. A call that throws is
// printed and the loop goes on (a phone would close the app).
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform => Android;

        static readonly MainLoop Main = new MainLoop();

        public static void BeginInvokeOnMainThread(Action action) => Main.Post(_ => action(), null);

        public static Task InvokeOnMainThreadAsync(Action action) => Post<object>(() =>
        {
            action();
            return Task.FromResult<object>(null);
        });

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => Post<object>(async () =>
        {
            await funcTask();
            return null;
        });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Post(() => Task.FromResult(func()));

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Post(funcTask);

        /// <summary>Posts the work to the main thread; the task completes when the work, and the task it returns, have.</summary>
        static Task<T> Post<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>();
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    done.SetResult(await work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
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
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
                else
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>The main thread: runs the posted calls one at a time, in order, with itself as their SynchronizationContext.</summary>
        sealed class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback Call, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();

            public MainLoop() => new Thread(Run) { IsBackground = true, Name = "main" }.Start();

            public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

            void Run()
            {
                SetSynchronizationContext(this);
                foreach (var (call, state) in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        call(state);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"[device] a main-thread call failed: {e}");
                    }
                }
            }
        }
    }
}
