/*
 * Hides the values of sensitive command-line options in a string before it is shown or logged,
 * keeping the option names and separators as they were.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanlaLia
{
    internal static class CommandLine
    {
        private static readonly string[] SecureKeys = { "-k", "--key", "--jwt-payload", "--config-json" };
        
        internal static string Mask(string input)
        {
            var escaped = SecureKeys.Select(Regex.Escape);

            // Matches an option at the start or after whitespace, then whitespace, a colon or an
            // equals sign, then the value up to the next whitespace; for example "--key=abcdefgh"
            // becomes "--key=**[8]**".
            var pattern = $@"(^|\s)({string.Join("|", escaped)})(\s+|:|=)(\S+)";
            var result  = Regex.Replace(input, pattern,
                                        match =>
                                            match.Groups[1] + match.Groups[2].Value + match.Groups[3] + MaskToken(match.Groups[4].Value),
                                        RegexOptions.IgnoreCase);
            return result;
        }
        
        private static string MaskToken(string token)
        {
            if (token == null)
            {
                return null;
            }

            // Short values get one star per character, so "-k abc" gives "-k ***"; longer values
            // show only their length.
            if (token.Length <= 6)
            {
                return new string('*', token.Length);
            }

            return $"**[{token.Length}]**";
        }
    }
}
