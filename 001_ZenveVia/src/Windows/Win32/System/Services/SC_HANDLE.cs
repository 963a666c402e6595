/*
 * Wraps a raw service control manager handle as a typed, pointer-sized value with no ownership; it
 * never closes anything, because closing belongs to CloseServiceHandleSafeHandle.
 */
namespace Windows.Win32.System.Services
{
    using global::System;
    using global::System.Diagnostics;

    [DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal readonly unsafe struct SC_HANDLE : IEquatable<SC_HANDLE>
    {
        internal readonly void* Value;

        internal SC_HANDLE(void* value)
        {
            Value = value;
        }

        internal SC_HANDLE(nint value) : this((void*)value)
        {
        }

        /// <summary>
        /// Null is the default zero pointer, the value a failed open returns.
        /// </summary>
        internal static SC_HANDLE Null => default;

        internal bool IsNull => Value == null;

        public static implicit operator void*(SC_HANDLE value) => value.Value;

        public static explicit operator SC_HANDLE(void* value) => new SC_HANDLE(value);

        /// <summary>
        /// Equality compares addresses only.
        /// </summary>
        public static bool operator ==(SC_HANDLE left, SC_HANDLE right) => left.Value == right.Value;

        public static bool operator !=(SC_HANDLE left, SC_HANDLE right) => !(left == right);

        public bool Equals(SC_HANDLE other) => Value == other.Value;

        public override bool Equals(object obj) => obj is SC_HANDLE other && Equals(other);

        /// <summary>
        /// The hash is the pointer truncated to an int, so on 64-bit systems handles that differ
        /// only in their high bits hash alike, although equality still tells them apart.
        /// </summary>
        public override int GetHashCode() => (int)Value;

        /// <summary>
        /// Formats the address as lowercase hex, so an address of 672 prints as 0x2a0.
        /// </summary>
        public override string ToString() => string.Format("0x{0:x}", (nuint)Value);

        /// <summary>
        /// The PInvoke wrappers use this implicit nint conversion to pass a returned handle to
        /// CloseServiceHandleSafeHandle.
        /// </summary>
        public static implicit operator nint(SC_HANDLE value) => new IntPtr(value.Value);

        public static explicit operator SC_HANDLE(IntPtr value) => new SC_HANDLE(value.ToPointer());

        public static explicit operator SC_HANDLE(UIntPtr value) => new SC_HANDLE(value.ToPointer());
    }
}
