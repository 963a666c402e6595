/*
 * Works like PCWSTR but for a writable native UTF-16 buffer; the implicit conversion to PCWSTR
 * lets it go wherever a read-only string pointer is expected.
 */
namespace Windows.Win32.Foundation
{
    using global::System;
    using global::System.Diagnostics;

    [DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal readonly unsafe struct PWSTR : IEquatable<PWSTR>
    {
        internal readonly char* Value;

        internal PWSTR(char* value)
        {
            Value = value;
        }

        /// <summary>
        /// Treats a pointer-sized integer as the buffer address.
        /// </summary>
        internal PWSTR(nint value) : this((char*)value)
        {
        }

        public static implicit operator char*(PWSTR value) => value.Value;

        public static implicit operator PWSTR(char* value) => new PWSTR(value);

        public static bool operator ==(PWSTR left, PWSTR right) => left.Value == right.Value;

        public static bool operator !=(PWSTR left, PWSTR right) => !(left == right);

        public bool Equals(PWSTR other) => Value == other.Value;

        public override bool Equals(object obj) => obj is PWSTR other && Equals(other);

        public override int GetHashCode() => (int)Value;

        /// <summary>
        /// ToString and Length reuse PCWSTR, so both scan for the null terminator, and a null
        /// pointer yields null or 0.
        /// </summary>
        public override string ToString() => new PCWSTR(Value).ToString();

        public static implicit operator PCWSTR(PWSTR value) => new PCWSTR(value.Value);

        internal int Length => new PCWSTR(Value).Length;

        /// <summary>
        /// The span lets code write into native memory in place, but only up to the current
        /// terminator, not across the whole buffer's capacity.
        /// </summary>
        internal Span<char> AsSpan() => Value != null ? new Span<char>(Value, Length) : default;

        private string DebuggerDisplay => ToString();
    }
}
