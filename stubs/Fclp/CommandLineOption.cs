// Stand-in for the FluentCommandLineParser library (Fclp, not served here): one option, its default and how a
// given value is converted (bool switches, strings, numbers, nullable numbers, lists) and handed to its callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Fclp
{
    internal abstract class CommandLineOption : ICommandLineOption
    {
        public string ShortName { get; protected set; }

        public string LongName { get; protected set; }

        public string Description { get; protected set; }

        public bool Matches(string name, bool longForm) =>
            longForm || name.Length > 1 ? name == LongName : name == ShortName;

        public abstract void BindDefault();

        /// <summary>Binds the values that followed the option; returns an error text or null.</summary>
        public abstract string Bind(List<string> values);
    }

    internal sealed class CommandLineOption<T> : CommandLineOption, ICommandLineOptionFluent<T>
    {
        private bool hasDefault;
        private T defaultValue;
        private Action<T> callback;

        public CommandLineOption(char? shortName, string longName, Action<T> binder)
        {
            ShortName = shortName?.ToString();
            LongName = longName;
            Binder = binder;
        }

        /// <summary>The generic parser's property setter; runs before the callback.</summary>
        private Action<T> Binder { get; }

        public ICommandLineOptionFluent<T> WithDescription(string description)
        {
            Description = description;
            return this;
        }

        public ICommandLineOptionFluent<T> SetDefault(T value)
        {
            hasDefault = true;
            defaultValue = value;
            return this;
        }

        public ICommandLineOptionFluent<T> Callback(Action<T> action)
        {
            callback = action;
            return this;
        }

        public override void BindDefault()
        {
            if (hasDefault)
            {
                Set(defaultValue);
            }
        }

        public override string Bind(List<string> values)
        {
            var type = typeof(T);
            try
            {
                if (type == typeof(bool) || type == typeof(bool?))
                {
                    // A bare switch is true; a following true/false is taken as its value.
                    Set((T)(object)(values.Count == 0 || !bool.TryParse(Unquote(values[0]), out var flag) || flag));
                    return null;
                }

                if (values.Count == 0)
                {
                    return $"Option '{Name}' needs a value.";
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var value in values)
                    {
                        list.Add(Convert(value, type.GetGenericArguments()[0]));
                    }

                    Set((T)list);
                    return null;
                }

                Set((T)Convert(values[0], type));
                return null;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is InvalidCastException)
            {
                return $"Option '{Name}': '{string.Join(" ", values)}' is not a valid {(Nullable.GetUnderlyingType(type) ?? type).Name}.";
            }
        }

        private string Name => LongName ?? ShortName;

        private void Set(T value)
        {
            Binder?.Invoke(value);
            callback?.Invoke(value);
        }

        private static object Convert(string text, Type type)
        {
            text = Unquote(text);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
            {
                return text;
            }

            return type.IsEnum
                ? Enum.Parse(type, text, true)
                : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A value wrapped in double quotes (as the shell may pass it on) is taken without them.</summary>
        private static string Unquote(string text) =>
            text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
    }
}
