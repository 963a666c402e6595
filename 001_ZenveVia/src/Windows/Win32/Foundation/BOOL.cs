/*
 * Mirrors the Win32 32-bit BOOL so native calls can return it at the right size, while C# code can
 * still use it as a bool.
 */
namespace Windows.Win32.Foundation
{
    using global::System;
    using global::System.Diagnostics;

    [DebuggerDisplay("{Value}")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal readonly struct BOOL : IEquatable<BOOL>
    {
        /// <summary>
        /// Any nonzero value counts as true and only 0 is false.
        /// </summary>
        internal readonly int Value;

        internal BOOL(int value)
        {
            Value = value;
        }

        internal BOOL(bool value)
        {
            // A true bool is stored as 1.
            Value = value ? 1 : 0;
        }

        public static implicit operator int(BOOL value) => value.Value;

        public static explicit operator BOOL(int value) => new BOOL(value);

        public static implicit operator bool(BOOL value) => value.Value != 0;

        public static implicit operator BOOL(bool value) => new BOOL(value);

        /// <summary>
        /// Equality compares the raw ints, so (BOOL)2 and (BOOL)1 are unequal even though both
        /// convert to true; compare them as bool when only the meaning matters.
        /// </summary>
        public static bool operator ==(BOOL left, BOOL right) => left.Value == right.Value;

        public static bool operator !=(BOOL left, BOOL right) => !(left == right);

        public bool Equals(BOOL other) => Value == other.Value;

        public override bool Equals(object obj) => obj is BOOL other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();

        /// <summary>
        /// Prints the value in hex: 1 gives 0x1, and -1 gives 0xffffffff.
        /// </summary>
        public override string ToString() => string.Format("0x{0:x}", Value);
    }
}
