using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Jalmetec.App.Commands
{
    /// <summary>
    /// A command that runs an action with its parameter and can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public class SimpleCommand : RelayCommand
    {
        public SimpleCommand(Action<object> execute) : base(execute)
        {
        }
    }

    public class AsyncRelayCommand : AsyncCommand
    {
        public AsyncRelayCommand(Func<object, Task> func) : base(func)
        {
        }
    }
}
