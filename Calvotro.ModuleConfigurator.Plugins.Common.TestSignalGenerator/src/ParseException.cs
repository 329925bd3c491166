/*
 * Thrown by the parser for unbalanced parentheses or unreadable text.
 */
using System;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    internal class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }
}
