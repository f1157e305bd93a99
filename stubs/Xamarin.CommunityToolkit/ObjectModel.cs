// Stand-in for the ObjectModel part of Xamarin.CommunityToolkit (package Xamarin.CommunityToolkit):
// AsyncCommand and AsyncCommand<T> with the package's behaviour: canExecute, onException,
// continueOnCapturedContext, allowsMultipleExecutions (CanExecute is false while one execution runs when
// multiple executions are not allowed; CanExecuteChanged is raised when execution starts and ends),
// ICommand.Execute fires the task and forgets it (an exception goes to onException, else it is rethrown as
// from an async void method), ExecuteAsync awaits it, and a command parameter of the wrong type throws
// InvalidCommandParameterException.
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel.Internals;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        void RaiseCanExecuteChanged();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        void RaiseCanExecuteChanged();
    }

    public class AsyncCommand : BaseAsyncCommand<object, object>, IAsyncCommand
    {
        public AsyncCommand(Func<Task> execute,
            Func<object, bool> canExecute = null,
            Action<Exception> onException = null,
            bool continueOnCapturedContext = false,
            bool allowsMultipleExecutions = true)
            : base(ConvertExecute(execute), canExecute, onException, continueOnCapturedContext, allowsMultipleExecutions)
        {
        }

        public AsyncCommand(Func<Task> execute,
            Func<bool> canExecute,
            Action<Exception> onException = null,
            bool continueOnCapturedContext = false,
            bool allowsMultipleExecutions = true)
            : this(execute, ConvertCanExecute(canExecute), onException, continueOnCapturedContext, allowsMultipleExecutions)
        {
        }

        public Task ExecuteAsync() => ExecuteAsync(null);

        static Func<object, Task> ConvertExecute(Func<Task> execute)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute), $"{nameof(execute)} cannot be null");
            return _ => execute();
        }

        static Func<object, bool> ConvertCanExecute(Func<bool> canExecute)
        {
            if (canExecute == null)
                return null;
            return _ => canExecute();
        }
    }

    public class AsyncCommand<T> : BaseAsyncCommand<T, object>, IAsyncCommand<T>
    {
        public AsyncCommand(Func<T, Task> execute,
            Func<object, bool> canExecute = null,
            Action<Exception> onException = null,
            bool continueOnCapturedContext = false,
            bool allowsMultipleExecutions = true)
            : base(execute ?? throw new ArgumentNullException(nameof(execute), $"{nameof(execute)} cannot be null"),
                canExecute, onException, continueOnCapturedContext, allowsMultipleExecutions)
        {
        }

        public AsyncCommand(Func<T, Task> execute,
            Func<bool> canExecute,
            Action<Exception> onException = null,
            bool continueOnCapturedContext = false,
            bool allowsMultipleExecutions = true)
            : this(execute, canExecute == null ? (Func<object, bool>)null : _ => canExecute(), onException, continueOnCapturedContext, allowsMultipleExecutions)
        {
        }

        public new Task ExecuteAsync(T parameter) => base.ExecuteAsync(parameter);
    }
}

namespace Xamarin.CommunityToolkit.Exceptions
{
    public class InvalidCommandParameterException : Exception
    {
        public InvalidCommandParameterException(Type expectedType, Type actualType)
            : base($"Invalid type for parameter. Expected Type: {expectedType}, but received Type: {actualType}")
        {
        }

        public InvalidCommandParameterException(Type expectedType)
            : base($"Invalid type for parameter. Expected Type {expectedType}")
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel.Internals
{
    using Xamarin.CommunityToolkit.Exceptions;

    public abstract class BaseCommand<TCanExecute>
    {
        readonly Func<TCanExecute, bool> canExecute;
        int executionCount;

        protected BaseCommand(Func<TCanExecute, bool> canExecute, bool allowsMultipleExecutions)
        {
            this.canExecute = canExecute ?? (_ => true);
            AllowsMultipleExecutions = allowsMultipleExecutions;
        }

        /// <summary>
        /// Handlers are held by ordinary strong references here; the package keeps them in a
        /// WeakEventManager, so subscribing does not keep a subscriber alive.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool AllowsMultipleExecutions { get; }

        public bool IsExecuting => ExecutionCount > 0;

        protected int ExecutionCount
        {
            get => executionCount;
            set
            {
                var shouldRaise = !AllowsMultipleExecutions && ((executionCount == 0 && value > 0) || (executionCount > 0 && value == 0));
                executionCount = value;
                if (shouldRaise)
                    RaiseCanExecuteChanged();
            }
        }

        public bool CanExecute(TCanExecute parameter) => AllowsMultipleExecutions
            ? canExecute(parameter)
            : ExecutionCount == 0 && canExecute(parameter);

        /// <summary>
        /// Raises the event on the calling thread; the package raises it on the main thread,
        /// posting it there when called from another thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected static bool IsNullable<T>()
        {
            var type = typeof(T);
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
    }

    public abstract class BaseAsyncCommand<TExecute, TCanExecute> : BaseCommand<TCanExecute>, ICommand
    {
        readonly Func<TExecute, Task> execute;
        readonly Action<Exception> onException;
        readonly bool continueOnCapturedContext;

        protected BaseAsyncCommand(Func<TExecute, Task> execute,
            Func<TCanExecute, bool> canExecute,
            Action<Exception> onException,
            bool continueOnCapturedContext,
            bool allowsMultipleExecutions)
            : base(canExecute, allowsMultipleExecutions)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute), $"{nameof(execute)} cannot be null");
            this.onException = onException;
            this.continueOnCapturedContext = continueOnCapturedContext;
        }

        bool ICommand.CanExecute(object parameter) => parameter switch
        {
            TCanExecute validParameter => CanExecute(validParameter),
            null when IsNullable<TCanExecute>() => CanExecute(default),
            null => throw new InvalidCommandParameterException(typeof(TCanExecute)),
            _ => throw new InvalidCommandParameterException(typeof(TCanExecute), parameter.GetType()),
        };

        void ICommand.Execute(object parameter)
        {
            switch (parameter)
            {
                case TExecute validParameter:
                    Fire(validParameter);
                    break;
                case null when IsNullable<TExecute>():
                    Fire(default);
                    break;
                case null:
                    throw new InvalidCommandParameterException(typeof(TExecute));
                default:
                    throw new InvalidCommandParameterException(typeof(TExecute), parameter.GetType());
            }
        }

        void Fire(TExecute parameter) => SafeFireAndForget(ExecuteAsync(parameter), onException, continueOnCapturedContext);

        protected async Task ExecuteAsync(TExecute parameter)
        {
            ExecutionCount++;
            try
            {
                await execute(parameter).ConfigureAwait(continueOnCapturedContext);
            }
            finally
            {
                ExecutionCount--;
            }
        }

        protected static async void SafeFireAndForget(Task task, Action<Exception> onException, bool continueOnCapturedContext)
        {
            try
            {
                await task.ConfigureAwait(continueOnCapturedContext);
            }
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
        }
    }
}
