using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZenveVia.Common.Tools.Serialization
{
    /// <summary>
    /// Writes the members marked with JsonConceal concealed; reading is not changed. Null values
    /// stay null.
    /// </summary>
    public class JsonConcealContractResolver : DefaultContractResolver
    {
        public static JsonSerializerSettings CreateJsonSettings()
        {
            return new JsonSerializerSettings { ContractResolver = new JsonConcealContractResolver() };
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            var conceal = member.GetCustomAttribute<JsonConcealAttribute>();
            if (conceal != null)
            {
                property.ValueProvider = new ConcealingValueProvider(property.ValueProvider, conceal.Tactic);
            }

            return property;
        }

        private sealed class ConcealingValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly ConcealmentTactic _tactic;

            public ConcealingValueProvider(IValueProvider inner, ConcealmentTactic tactic)
            {
                _inner = inner;
                _tactic = tactic;
            }

            public object GetValue(object target)
            {
                var value = _inner.GetValue(target)?.ToString();
                if (value == null)
                {
                    return null;
                }

                return _tactic == ConcealmentTactic.Encrypt
                    ? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.LocalMachine))
                    : value.Mask();
            }

            public void SetValue(object target, object value)
            {
                _inner.SetValue(target, value);
            }
        }
    }
}
