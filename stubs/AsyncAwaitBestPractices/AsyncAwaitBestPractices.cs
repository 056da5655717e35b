// Stand-in for AsyncAwaitBestPractices (not served by any registry here): the members NeoNatalie.Live
// calls. A fire-and-forget task's exception is written to the trace log, not rethrown.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace AsyncAwaitBestPractices
{
    public static class SafeFireAndForgetExtensions
    {
        public static async void SafeFireAndForget(this Task task, Action<Exception> onException = null)
        {
            try
            {
                // The stub has no continueOnCapturedContext argument, so this await keeps the
                // captured context; the library's version defaults to not keeping it.
                await task;
            }
            catch (Exception exception)
            {
                Trace.TraceError($"SafeFireAndForget: {exception}");
                onException?.Invoke(exception);
            }
        }
    }
}

namespace AsyncAwaitBestPractices.MVVM
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
    }

    public class AsyncCommand : IAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<object, bool> _canExecute;

        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null)
            => (_execute, _canExecute) = (execute, canExecute);

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public Task ExecuteAsync() => _execute();

        public void Execute(object parameter) => ExecuteAsync().SafeFireAndForget();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
