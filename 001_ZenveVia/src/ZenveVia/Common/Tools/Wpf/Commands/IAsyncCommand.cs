using System.Threading.Tasks;
using System.Windows.Input;

namespace ZenveVia.Common.Tools.Wpf.Commands
{
    /// <summary>
    /// Defines a command that executes an asynchronous action, similair to <see cref="ICommand"/> but with asynchronous delegate.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// Actually executes the command.
        /// </summary>
        /// <param name="parameter">The command parameter, can be <see langword="null"/>.</param>
        /// <remarks>
        /// Used in <see cref="IAsyncCommand"/> implementations for the
        /// <see cref="System.Windows.Input.ICommand.Execute"/> method.
        /// </remarks>
        Task ExecuteAsync(object parameter);
    }
}
