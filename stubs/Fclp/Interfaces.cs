// Stand-in for the FluentCommandLineParser library (Fclp, not served here): the interfaces its callers name or chain on.
using System;
using System.Collections.Generic;

namespace Fclp
{
    public interface ICommandLineParserResult
    {
        /// <summary>True when an option was given a value it cannot take (missing or not convertible).</summary>
        bool HasErrors { get; }

        /// <summary>True when one of the help names was given; then no option is bound.</summary>
        bool HelpCalled { get; }

        /// <summary>One line per error.</summary>
        string ErrorText { get; }
    }

    public interface ICommandLineOption
    {
        string ShortName { get; }

        string LongName { get; }

        string Description { get; }
    }

    public interface ICommandLineOptionFluent<T>
    {
        ICommandLineOptionFluent<T> WithDescription(string description);

        ICommandLineOptionFluent<T> SetDefault(T value);

        ICommandLineOptionFluent<T> Callback(Action<T> callback);
    }

    public interface ICommandLineOptionBuilderFluent<T>
    {
        ICommandLineOptionFluent<T> As(char shortName, string longName);

        ICommandLineOptionFluent<T> As(string longName);

        ICommandLineOptionFluent<T> As(char shortName);
    }

    public interface IHelpCommandLineOption
    {
        void ShowHelp(IEnumerable<ICommandLineOption> options);
    }

    public interface IHelpCommandLineOptionFluent
    {
        IHelpCommandLineOptionFluent Callback(Action<string> callback);
    }
}
