using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Jalmetec.Contracts
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Builds a dictionary of values to member-enum values. A member is added for the value of names and any
        /// members whose <see cref="EnumMemberAttribute.Value"/> is set in its <see cref="DataContractAttribute"/>.
        /// </summary>
        /// <param name="ignoreCase">Whether to perform a case-insensitive comparison for lookups</param>
        public static Dictionary<string, T> GetEnumMap<T>(bool ignoreCase = false) where T : struct, System.Enum {
            var map = new Dictionary<string, T>(ignoreCase ? System.StringComparer.OrdinalIgnoreCase : System.StringComparer.Ordinal);
            foreach (var info in typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public))
            {
                var value = (T) info.GetValue(null);
                map[value.ToString()] = value;
                foreach (var attr in info.GetCustomAttributes<EnumMemberAttribute>())
                {
                    if (attr.Value != null)
                    {
                        map[attr.Value] = value;
                    }
                }
            }
            return map;
        }
        
        public static string GetDisplayName(this System.Enum value) {
            var type = value.GetType();
            var name = value.ToString();
            var member = type.GetMember(name);

            // Should never be this branch, as we're calling it on our own type. Though, to be safe, we default to
            //   the name of the enum member
            if (member.Length == 0) {
                return name;
            }
            
            var attr = member[0].GetCustomAttributes<DisplayAttribute>(false).FirstOrDefault();
            return attr != null ? attr.GetName() : name;
        }
    }
}
