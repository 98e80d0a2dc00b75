namespace Utility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Reads a command line of Name=Value arguments. The value is everything after the first '=';
    /// a later argument with the same name wins.
    /// </summary>
    public class CommandLineParametersReader
    {
        private readonly Dictionary<string, string> parameters;

        public CommandLineParametersReader(string[] args, bool caseSensitive)
        {
            parameters = new Dictionary<string, string>(caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);

            foreach (var arg in args)
            {
                int equals = arg.IndexOf('=');
                if (equals > 0)
                {
                    parameters[arg.Substring(0, equals)] = arg.Substring(equals + 1);
                }
            }
        }

        /// <summary>
        /// Returns the named parameter's value, or defaultValue when the command line lacks it.
        /// </summary>
        public string Get(string name, string defaultValue)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : defaultValue;
        }
    }
}
