using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZenveVia.Common.Tools.Wpf.Commands
{
    /// <remarks>
    /// CommandManager.RequerySuggested will only keep a weak reference to the command.
    /// Therefore, the command must keep a strong reference . . . i.e., it cannot anonymous.
    /// </remarks>
    /// <seealso cref="System.Windows.Input.ICommand" />
    /// <seealso cref="ZenveVia.Common.Tools.Wpf.Commands.IAsyncCommand" />
    public abstract class AsyncCommandBase : IAsyncCommand
    {
        #region Events

        /// <summary>
        /// Forwarded to CommandManager, which WPF raises on input and focus changes, so CanExecute
        /// is re-queried without an explicit raise.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        #endregion

        #region ICommand Members

        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// This is async void, so exceptions must be caught here; otherwise they surface on the
        /// dispatcher and can end the application.
        /// </summary>
        async void ICommand.Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                // Breaks only in debug builds; release builds keep just the trace output.
                Debug.Assert(false);
            }
        }

        #endregion

        #region IAsyncCommand Members

        public abstract Task ExecuteAsync(object parameter);

        #endregion
    }
}
