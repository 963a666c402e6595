using System;

namespace ZenveVia.Common.Tools.Serialization
{
    /// <summary>
    /// How JsonConcealContractResolver hides a marked value when an object is written out, e.g.
    /// for a debug dump.
    /// </summary>
    public enum ConcealmentTactic
    {
        /// <summary>
        /// All but the first two and the last two characters are starred out (StringHelper.Mask).
        /// </summary>
        Mask,

        /// <summary>
        /// The value is encrypted for this machine (DPAPI, machine scope) and written as Base64.
        /// </summary>
        Encrypt
    }

    /// <summary>
    /// Marks a property whose value must not appear as it is in written-out JSON.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class JsonConcealAttribute : Attribute
    {
        public JsonConcealAttribute(ConcealmentTactic tactic = ConcealmentTactic.Mask)
        {
            Tactic = tactic;
        }

        public ConcealmentTactic Tactic { get; }
    }
}
