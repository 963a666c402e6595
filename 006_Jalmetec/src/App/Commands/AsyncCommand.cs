/*
 * Wraps a delegate as an asynchronous command that is always enabled; executing it forwards the
 * parameter to the supplied function and returns that function's task.
 */
using System;
using System.Threading.Tasks;
using ZenveVia.Common.Tools.Wpf.Commands;

namespace Jalmetec.App.Commands {
  public class AsyncCommand : AsyncCommandBase {

    public Func<object, Task> Func { get; }

    public AsyncCommand(Func<object, Task> func) {
      Func = func;
    }

    public override bool CanExecute(object parameter) => true;

    public override Task ExecuteAsync(object parameter) => Func(parameter);
  }
}
