/*
 * Runs the given action when disposed, so a using block can carry cleanup. Each Dispose call runs
 * the action again.
 */
using System;

namespace ZenveVia.Common.Tools
{
    public sealed class DisposableAction: IDisposable
    {
        private readonly Action _action;

        public DisposableAction(Action action)
        {
            _action = action ?? throw new ArgumentNullException(nameof(action));
        }
        
        public void Dispose()
        {
            _action.Invoke();
        }
    }
}
