// Stand-in for part of the Xamarin.Forms package: MessagingCenter (real publish/subscribe), Command and
// Command<T>, and OnPlatform<T>/On, which pick the Android value as the phone this stands in for would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    /// <summary>
    /// Subscriptions are kept in one static list under a lock. Send drops entries whose subscriber
    /// was collected, then picks those that match the message, sender type, argument type and
    /// optional source. It copies the matches out of the lock before invoking them. Command wraps
    /// delegates as ICommand, with Command&lt;T&gt; screening the parameter's type, and
    /// OnPlatform&lt;T&gt; converts the first On entry naming Device.RuntimePlatform, else Default.
    /// </summary>
    public class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type SenderType;
            public Type ArgsType;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> Subscriptions = new List<Subscription>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class =>
            Deliver(typeof(TSender), typeof(TArgs), sender, message, args);

        public static void Send<TSender>(TSender sender, string message) where TSender : class =>
            Deliver(typeof(TSender), null, sender, message, null);

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class =>
            Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class =>
            Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class =>
            Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class =>
            Remove(subscriber, message, typeof(TSender), null);

        /// <summary>
        /// Unlike Xamarin.Forms, which throws ArgumentNullException for a null callback, this stub
        /// stores it, and the failure comes only as a NullReferenceException when a matching
        /// message is delivered.
        /// </summary>
        static void Add(object subscriber, string message, Type senderType, Type argsType, object source, Action<object, object> callback)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (Subscriptions)
                Subscriptions.Add(new Subscription
                {
                    Subscriber = new WeakReference(subscriber), Message = message, SenderType = senderType, ArgsType = argsType, Source = source, Callback = callback
                });
        }

        static void Remove(object subscriber, string message, Type senderType, Type argsType)
        {
            lock (Subscriptions)
                Subscriptions.RemoveAll(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType &&
                                             (!s.Subscriber.IsAlive || s.Subscriber.Target == subscriber));
        }

        static void Deliver(Type senderType, Type argsType, object sender, string message, object args)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            List<Subscription> matches;
            lock (Subscriptions)
            {
                Subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                matches = Subscriptions.Where(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType &&
                                                   (s.Source == null || s.Source == sender)).ToList();
            }
            foreach (var subscription in matches)
                subscription.Callback(sender, args);
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;

        public Command(Action<object> execute) => this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) =>
            this.canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o =>
        {
            if (IsValidParameter(o))
                execute((T)o);
        })
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o =>
        {
            if (IsValidParameter(o))
                execute((T)o);
        }, o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
            if (canExecute == null) throw new ArgumentNullException(nameof(canExecute));
        }

        static bool IsValidParameter(object o) =>
            o != null ? o is T : !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
    }

    [ContentProperty(nameof(Value))]
    public class On
    {
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty(nameof(Platforms))]
    public class OnPlatform<T>
    {
        bool hasDefault;
        T defaultValue;

        public OnPlatform() => Platforms = new List<On>();

        public T Default
        {
            get => defaultValue;
            set
            {
                hasDefault = true;
                defaultValue = value;
            }
        }

        public IList<On> Platforms { get; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                {
                    var value = on.Value;
                    if (value is string text && typeof(T) != typeof(string) && typeof(T) != typeof(object))
                        return (T)XamlValues.FromString(text, typeof(T), null);
                    return TypeConversion.TryConvert(ref value, typeof(T)) ? (T)value : default(T);
                }
            return onPlatform.hasDefault ? onPlatform.defaultValue : default(T);
        }
    }
}
