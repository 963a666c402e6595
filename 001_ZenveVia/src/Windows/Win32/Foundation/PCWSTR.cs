/*
 * Wraps a pointer to a read-only, null-terminated UTF-16 string for native calls; it owns no
 * memory, so the string must stay pinned or alive for as long as the value is used.
 */
namespace Windows.Win32.Foundation
{
    using global::System;
    using global::System.Diagnostics;

    [DebuggerDisplay("{DebuggerDisplay}")]
    internal readonly unsafe struct PCWSTR : IEquatable<PCWSTR>
    {
        internal readonly char* Value;

        internal PCWSTR(char* value)
        {
            Value = value;
        }

        public static explicit operator char*(PCWSTR value) => value.Value;

        public static implicit operator PCWSTR(char* value) => new PCWSTR(value);

        /// <summary>
        /// Equality and the hash use the address, not the text.
        /// </summary>
        public bool Equals(PCWSTR other) => Value == other.Value;

        public override bool Equals(object obj) => obj is PCWSTR other && Equals(other);

        public override int GetHashCode() => (int)Value;

        internal int Length
        {
            get
            {
                // Counts chars by walking the pointer up to the terminator: for "ab" followed by
                // \0 the loop stops two chars in and returns 2. A null pointer gives 0, and the
                // checked cast throws OverflowException past int.MaxValue.
                char* p = Value;
                if (p == null)
                {
                    return 0;
                }

                while (*p != '\0')
                {
                    p++;
                }

                return checked((int)(p - Value));
            }
        }

        /// <summary>
        /// Copies the text up to the terminator into a new string; a null pointer gives a null
        /// string.
        /// </summary>
        public override string ToString() => Value != null ? new string(Value) : null;

        /// <summary>
        /// Null gives an empty span; otherwise the span is a view over native memory, with no copy.
        /// </summary>
        internal ReadOnlySpan<char> AsSpan() => Value != null ? new ReadOnlySpan<char>(Value, Length) : default;

        private string DebuggerDisplay => ToString();
    }
}
