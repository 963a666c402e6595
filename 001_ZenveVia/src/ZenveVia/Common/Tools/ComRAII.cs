/*
 * Creates a COM object from its ProgID and releases its runtime wrapper on Dispose, so it belongs
 * in a using block.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenveVia.Common.Tools
{
    internal class ComRAII<T>: IDisposable
    {
        public ComRAII(string progID)
        {
            Instance = (T)Activator.CreateInstance(Type.GetTypeFromProgID(progID));
        }

        public T Instance { get; }

        public void Dispose()
        {
            Marshal.ReleaseComObject(Instance);
        }
    }
}
