/*
 * Declares OverloadResolutionPriorityAttribute internally, so code in this assembly can apply it
 * to methods, constructors and properties and store the given priority.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable CS9113 // Parameter is unread.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    internal sealed class OverloadResolutionPriorityAttribute(int priority) : Attribute
    {
        public int Priority { get; } = priority;
    }
}

#pragma warning restore CS9113 // Parameter is unread.
