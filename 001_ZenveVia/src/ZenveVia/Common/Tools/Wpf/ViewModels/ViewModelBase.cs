using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ZenveVia.Common.Tools.Wpf.ViewModels
{
    /// <summary>
    /// Keeps property values by name, so a property is written as
    /// <c>get => Get(() => Name, "default"); set => Set(() => Name, value);</c>, and raises
    /// PropertyChanged when a value changes.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// defaultValue is returned until the property is first set; a default other than default(T)
        /// is kept, so a later Get without it (a validation rule's) gives the same value.
        /// </summary>
        protected T Get<T>(Expression<Func<T>> path, T defaultValue = default)
        {
            var name = GetPropertyName(path);
            if (_values.TryGetValue(name, out var value))
            {
                return (T)value;
            }

            if (!Equals(defaultValue, default(T)))
            {
                _values[name] = defaultValue;
            }

            return defaultValue;
        }

        protected virtual void Set<T>(Expression<Func<T>> path, T value)
        {
            Set(path, value, false);
        }

        /// <summary>
        /// PropertyChanged is raised when the value differs from the stored one, or always with
        /// forceUpdate.
        /// </summary>
        protected virtual void Set<T>(Expression<Func<T>> path, T value, bool forceUpdate)
        {
            var name = GetPropertyName(path);
            if (!forceUpdate && _values.TryGetValue(name, out var current) && Equals(current, value))
            {
                return;
            }

            _values[name] = value;
            NotifyPropertyChanged(name);
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The name of the property that path points at: "Subject" for () => Subject.
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> path)
        {
            if (path.Body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression must point to a property.", nameof(path));
        }
    }
}
