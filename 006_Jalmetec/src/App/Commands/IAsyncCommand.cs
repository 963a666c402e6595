/*
 * Adds an awaitable execution method to the WPF command contract.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace Jalmetec.App.Commands {
  public interface IAsyncCommand : ICommand {
    Task ExecuteAsync(object parameter);
  }
}
