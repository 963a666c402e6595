// Stand-in for the FluentCommandLineParser library (Fclp, not served here): the parser in its plain and its generic
// (binds to an object's properties) forms. Parse binds the defaults of options not given first, then the given
// options in the order they appear; "-x" is a short name, "--name" (or "-name") a long one, "--name=value" and
// "--name:value" carry their value inline. Options not set up are ignored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Fclp
{
    public class FluentCommandLineParser
    {
        private readonly List<CommandLineOption> options = new List<CommandLineOption>();
        private HelpCommandLineOption help;

        public IEnumerable<ICommandLineOption> Options => options;

        public IHelpCommandLineOption HelpOption => help ?? (help = new HelpCommandLineOption(new string[0]));

        public ICommandLineOptionFluent<T> Setup<T>(char shortName, string longName) => Add<T>(shortName, longName, null);

        public ICommandLineOptionFluent<T> Setup<T>(char shortName) => Add<T>(shortName, null, null);

        public ICommandLineOptionFluent<T> Setup<T>(string longName) => Add<T>(null, longName, null);

        public IHelpCommandLineOptionFluent SetupHelp(params string[] names) => help = new HelpCommandLineOption(names);

        internal ICommandLineOptionFluent<T> Add<T>(char? shortName, string longName, Action<T> binder)
        {
            var option = new CommandLineOption<T>(shortName, longName, binder);
            options.Add(option);
            return option;
        }

        public ICommandLineParserResult Parse(string[] args)
        {
            var result = new CommandLineParserResult();
            var given = new List<KeyValuePair<CommandLineOption, List<string>>>();

            for (var i = 0; i < args.Length; i++)
            {
                if (!IsOption(args[i]))
                {
                    continue;
                }

                var longForm = args[i].StartsWith("--");
                var name = args[i].Substring(longForm ? 2 : 1);
                var values = new List<string>();
                var separator = name.IndexOfAny(new[] { '=', ':' });
                if (separator > 0)
                {
                    values.Add(name.Substring(separator + 1));
                    name = name.Substring(0, separator);
                }

                while (i + 1 < args.Length && !IsOption(args[i + 1]))
                {
                    values.Add(args[++i]);
                }

                if (help != null && help.Names.Contains(name))
                {
                    result.HelpCalled = true;
                    continue;
                }

                var option = options.FirstOrDefault(o => o.Matches(name, longForm));
                if (option != null)
                {
                    given.Add(new KeyValuePair<CommandLineOption, List<string>>(option, values));
                }
            }

            if (result.HelpCalled)
            {
                help.ShowHelp(options);
                return result;
            }

            foreach (var option in options.Where(o => given.All(g => g.Key != o)))
            {
                option.BindDefault();
            }

            foreach (var pair in given)
            {
                var error = pair.Key.Bind(pair.Value);
                if (error != null)
                {
                    result.Errors.Add(error);
                }
            }

            return result;
        }

        /// <summary>"-x", "--name", "-?"; not "-", "--" alone, or a negative number.</summary>
        private static bool IsOption(string arg) =>
            arg != null && arg.Length > 1 && arg[0] == '-' && arg != "--" && !double.TryParse(arg, out _);
    }

    public class FluentCommandLineParser<T> where T : new()
    {
        private readonly FluentCommandLineParser parser = new FluentCommandLineParser();

        public T Object { get; } = new T();

        public ICommandLineOptionBuilderFluent<TProperty> Setup<TProperty>(Expression<Func<T, TProperty>> property)
        {
            var member = (PropertyInfo)((MemberExpression)property.Body).Member;
            return new OptionBuilder<TProperty>(parser, value => member.SetValue(Object, value));
        }

        public IHelpCommandLineOptionFluent SetupHelp(params string[] names) => parser.SetupHelp(names);

        public ICommandLineParserResult Parse(string[] args) => parser.Parse(args);

        private sealed class OptionBuilder<TProperty> : ICommandLineOptionBuilderFluent<TProperty>
        {
            private readonly FluentCommandLineParser parser;
            private readonly Action<TProperty> binder;

            public OptionBuilder(FluentCommandLineParser parser, Action<TProperty> binder)
            {
                this.parser = parser;
                this.binder = binder;
            }

            public ICommandLineOptionFluent<TProperty> As(char shortName, string longName) => parser.Add(shortName, longName, binder);

            public ICommandLineOptionFluent<TProperty> As(string longName) => parser.Add(null, longName, binder);

            public ICommandLineOptionFluent<TProperty> As(char shortName) => parser.Add(shortName, null, binder);
        }
    }

    internal sealed class CommandLineParserResult : ICommandLineParserResult
    {
        public List<string> Errors { get; } = new List<string>();

        public bool HasErrors => Errors.Count > 0;

        public bool HelpCalled { get; set; }

        public string ErrorText => string.Join(Environment.NewLine, Errors);
    }

    internal sealed class HelpCommandLineOption : IHelpCommandLineOption, IHelpCommandLineOptionFluent
    {
        private Action<string> callback = Console.WriteLine;

        public HelpCommandLineOption(string[] names)
        {
            Names = names;
        }

        public string[] Names { get; }

        public IHelpCommandLineOptionFluent Callback(Action<string> action)
        {
            callback = action;
            return this;
        }

        /// <summary>One line per option: its names and its description, handed to the help callback.</summary>
        public void ShowHelp(IEnumerable<ICommandLineOption> options)
        {
            var text = new StringBuilder();
            foreach (var option in options)
            {
                var names = string.Join(", ", new[]
                {
                    option.ShortName == null ? null : "-" + option.ShortName,
                    option.LongName == null ? null : "--" + option.LongName
                }.Where(n => n != null));
                text.AppendLine($"  {names,-28} {option.Description}");
            }

            callback(text.ToString());
        }
    }
}
