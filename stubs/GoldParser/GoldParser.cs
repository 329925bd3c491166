// Stand-in for the GOLD parser engine (com.calitha.goldparser), which is not served here: only the
// types the logic-rule editors name, to report a token or parse error at its place in the text.
// The parsing itself is the project's LogicRuleParser.
using System;

namespace com.calitha.goldparser
{
    public class LALRParser
    {
        public delegate void TokenErrorHandler(LALRParser parser, TokenErrorEventArgs args);

        public delegate void ParseErrorHandler(LALRParser parser, ParseErrorEventArgs args);
    }

    public class Location
    {
        public Location(int position)
        {
            Position = position;
        }

        /// <summary>
        /// Offset of the token's first character in the text.
        /// </summary>
        public int Position { get; }
    }

    public class TerminalToken
    {
        public TerminalToken(string text, Location location)
        {
            Text = text;
            Location = location;
        }

        public string Text { get; }

        public Location Location { get; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class TokenErrorEventArgs : EventArgs
    {
        public TokenErrorEventArgs(TerminalToken token)
        {
            Token = token;
        }

        public TerminalToken Token { get; }
    }

    public class ParseErrorEventArgs : EventArgs
    {
        public ParseErrorEventArgs(TerminalToken unexpectedToken)
        {
            UnexpectedToken = unexpectedToken;
        }

        public TerminalToken UnexpectedToken { get; }
    }
}
