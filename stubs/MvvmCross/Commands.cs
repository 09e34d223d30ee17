// Stand-in for MvvmCross (commands): plain and async commands; an async command cannot run again until it has finished.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();
        void Execute();
        bool CanExecute();
    }

    public interface IMvxAsyncCommand : IMvxCommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    public abstract class MvxCommandBase : IMvxCommand
    {
        /// <summary>
        /// CanExecuteChanged is a plain event here that holds its handlers strongly and is raised
        /// on whichever thread calls RaiseCanExecuteChanged, whereas MvvmCross's command base keeps
        /// handlers through weak references and can raise the event on the UI thread.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        public void Execute() => Execute(null);

        public bool CanExecute() => CanExecute(null);

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        protected static T Arg<T>(object parameter) => parameter == null ? default : (T)parameter;
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => canExecute == null || canExecute();

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                execute();
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => canExecute == null || canExecute(Arg<T>(parameter));

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
                execute(Arg<T>(parameter));
        }
    }

    public abstract class MvxAsyncCommandBase : MvxCommandBase, IMvxAsyncCommand
    {
        private readonly bool allowConcurrentExecutions;
        private int running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            this.allowConcurrentExecutions = allowConcurrentExecutions;
        }

        protected abstract bool CanRun(object parameter);

        protected abstract Task Run(object parameter);

        public override bool CanExecute(object parameter) =>
            (allowConcurrentExecutions || running == 0) && CanRun(parameter);

        /// <summary>Fire and forget; a failure is rethrown on the caller's context.</summary>
        public override async void Execute(object parameter) => await ExecuteAsync(parameter);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
                return;
            Interlocked.Increment(ref running);
            RaiseCanExecuteChanged();
            try
            {
                await Run(parameter);
            }
            finally
            {
                Interlocked.Decrement(ref running);
                RaiseCanExecuteChanged();
            }
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> execute;
        private readonly Func<bool> canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanRun(object parameter) => canExecute == null || canExecute();

        protected override Task Run(object parameter) => execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> execute;
        private readonly Func<T, bool> canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        protected override bool CanRun(object parameter) => canExecute == null || canExecute(Arg<T>(parameter));

        protected override Task Run(object parameter) => execute(Arg<T>(parameter));
    }
}
