/*
 * Turns a caller-supplied asynchronous delegate into a command that can always execute.
 * ExecuteAsync passes the parameter straight to that delegate and returns its task.
 */
using System;
using System.Threading.Tasks;

namespace ZenveVia.Common.Tools.Wpf.Commands
{
    public class AsyncCommand : AsyncCommandBase
    {
        public Func<object, Task> Func { get; }

        public AsyncCommand(Func<object, Task> func)
        {
            Func = func;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override Task ExecuteAsync(object parameter)
        {
            return Func(parameter);
        }
    }
}
