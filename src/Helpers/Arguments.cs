using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Migration.Helpers
{
    /// <summary>
    /// Parses command-line switches of the forms -name, --name, /name, name=value and name:value
    /// into a dictionary.
    /// </summary>
    public class Arguments
    {
        private IDictionary<string, string> Parameters;

        public Arguments(string[] args)
        {
            Parameters = new Dictionary<string, string>();
            // A leading -, -- or / is taken off; the rest splits at the first equals or colon,
            // so a value holding a further separator stays whole.
            Regex Prefix = new Regex(@"^-{1,2}|^/", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex Splitter = new Regex(@"=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            foreach (string Argument in args)
            {
                string[] Parts = Splitter.Split(Prefix.Replace(Argument, "", 1), 2);
                switch (Parts.Length)
                {
                    case 1:
                        // A bare argument with no separator is stored as a true flag.
                        Parameters[Parts[0]] = "true";
                        break;
                    case 2:
                        // A later repeat of the same name overwrites the earlier value; surrounding
                        // quotes are taken off.
                        Parameters[Parts[0]] = Remover.Replace(Parts[1], "$1");
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the default when absent; a stored value that is not true or false makes
        /// Convert.ToBoolean throw FormatException.
        /// </summary>
        public bool Get(string param, bool defaultValue)
        {
            if (!Parameters.ContainsKey(param)) { return defaultValue; }
            string value = Parameters[param];
            return Convert.ToBoolean(value);
        }

        public string Get(string param, string defaultValue)
        {
            if (!Parameters.ContainsKey(param)) { return defaultValue; }
            return Parameters[param];
        }

        /// <summary>
        /// Returns the default when absent; a non-numeric value throws FormatException and one out
        /// of int range throws OverflowException.
        /// </summary>
        public int Get(string param, int defaultValue)
        {
            if (!Parameters.ContainsKey(param)) { return defaultValue; }
            string value = Parameters[param];
            return Convert.ToInt32(value);
        }
    }
}
