/*
 * Converts enum values to strings, using a member's EnumMember attribute value when it has one and
 * the member name otherwise, and maps such strings back to values.
 */
using System;

using System.Reflection;
using System.Runtime.Serialization;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Enum serialization to string and json helper 
    /// </summary>
    public static class EnumSerializationUtil
    {
        /// <summary>
        /// Serialize a enum to string
        /// </summary>
        /// <param name="value">Enumeration value</param>
        /// <returns> String</returns>
        public static string Serialize<T>(Enum value) where T : struct
        {
            Type enumType = typeof(T);
            var name = Enum.GetName(enumType, value);
            // A value with no named member, such as an undefined 99, serializes as "0".
            if (String.IsNullOrWhiteSpace(name))
                return default(int).ToString();

            FieldInfo field = enumType.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
                return name;

            EnumMemberAttribute attr =
                    Attribute.GetCustomAttribute(field,
                    typeof(EnumMemberAttribute)) as EnumMemberAttribute;

            return attr != null ? attr.Value : name;
        }


        public static T Deserialize<T>(string value) where T : struct
        {
            // Serialized forms are matched first, so an EnumMember string wins. Enum.TryParse then
            // accepts exact member names or numbers, and any other string gives default(T).
            foreach (var val in Enum.GetValues(typeof(T)))
                if (value == Serialize<T>((Enum)val))
                    return (T)val;

            T parsed;
            if (Enum.TryParse<T>(value, out parsed))
                return parsed;

            return default(T);
        }

    }
}
