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
            // Splits on a leading dash pair, a leading slash, equals or colon; a leading prefix
            // yields an empty first part.
            Regex Splitter = new Regex(@"^-{1,2}|^/|=|:", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            Regex Remover = new Regex(@"^['""]?(.*?)['""]?$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            foreach (string Argument in args)
            {
                // At most three parts, so a value with a further separator stays whole.
                string[] Parts = Splitter.Split(Argument, 3);
                // Only one- or two-part results are stored; "-flag" splits into an empty string
                // and "flag", so it is kept under the empty key. Three-part inputs such as "-a=b"
                // are ignored.
                switch (Parts.Length)
                {
                    case 1:
                        // A bare argument with no separator is stored as a true flag.
                        Parameters[Parts[0]] = "true";
                        break;
                    case 2:
                        // A later repeat of the same name overwrites the earlier value.
                        Parameters[Parts[0]] = Parts[1];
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
            return Convert.ToInt32(value); ;
        }
    }
}
