using System;
using System.Collections.Generic;
using System.Globalization;
using com.calitha.goldparser;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Parses a logic rule such as "(sysGL.1 | sysER.2) &amp; !cnTP.3 -> memGL.4" into an expression
   /// tree. From the weakest: "->", then "|" and "^", then "&amp;", then "!"; binary operators group
   /// to the left, and parentheses only group. Errors go to the handlers, and Parse then returns
   /// null.
   /// </summary>
   public class LogicRuleParser
   {
      #region Constants declaration
      /// <summary>
      /// The variable names, as the Decompiler writes them.
      /// </summary>
      private static readonly Dictionary<string, Variable.EType> s_mapNameType = new Dictionary<string, Variable.EType>
      {
         {"sysGL", Variable.EType.eSysStatusGlobal},
         {"sysER", Variable.EType.eSysStatusError},
         {"sysWR", Variable.EType.eSysStatusWarning},
         {"memPC", Variable.EType.eMemorySetPC},
         {"memGL", Variable.EType.eMemoryGlobal},
         {"memCY", Variable.EType.eMemoryCycle},
         {"stFREQ", Variable.EType.eStatusFrequency},
         {"stVAR", Variable.EType.eStatusVariable},
         {"cnTP", Variable.EType.ecnTestPoint},
         {"cnST", Variable.EType.ecnTestStability},
         {"cnJF", Variable.EType.ecnTestJumpFlag},
         {"cnJA", Variable.EType.ecnTestJumpActive},
         {"cnLT", Variable.EType.ecnTestTrend}
      };
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the <see cref="LogicRuleParser"/> class.
      /// </summary>
      /// <param name="resourceBaseName">Resources holding the parser engine's compiled grammar.</param>
      /// <param name="resourceName">Name of the compiled grammar.</param>
      /// <remarks>
      /// The compiled grammar tables are not in the repository; the grammar above is parsed here
      /// directly, so the names are not read.
      /// </remarks>
      public LogicRuleParser(string resourceBaseName, string resourceName)
      {
      }
      #endregion

      #region Methods
      public void SetParseErrorHandler(LALRParser.ParseErrorHandler handler)
      {
         m_ParseErrorHandler = handler;
      }

      public void SetTokenErrorHandler(LALRParser.TokenErrorHandler handler)
      {
         m_TokenErrorHandler = handler;
      }

      /// <summary>
      /// Parses the rule; on an error the matching handler is called and null is returned.
      /// </summary>
      public Expression Parse(string text)
      {
         try
         {
            m_Tokens = Tokenize(text ?? string.Empty);
            m_nPosition = 0;
            var expression = ParseAssign();
            if (Current.Text.Length > 0)
            {
               throw UnexpectedToken();
            }

            return expression;
         }
         catch (ParseFailedException)
         {
            return null;
         }
      }

      private List<TerminalToken> Tokenize(string text)
      {
         var tokens = new List<TerminalToken>();
         var i = 0;
         while (i < text.Length)
         {
            var start = i;
            if (char.IsWhiteSpace(text[i]))
            {
               i++;
               continue;
            }

            if (text[i] == '-' && i + 1 < text.Length && text[i + 1] == '>')
            {
               i += 2;
            }
            else if ("()!&|^".IndexOf(text[i]) >= 0)
            {
               i++;
            }
            else if (char.IsLetter(text[i]))
            {
               // A variable: its name, a dot and its index, e.g. "sysGL.1".
               while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '.'))
               {
                  i++;
               }

               if (ToVariable(text.Substring(start, i - start)) == null)
               {
                  throw TokenError(new TerminalToken(text.Substring(start, i - start), new Location(start)));
               }
            }
            else
            {
               throw TokenError(new TerminalToken(text.Substring(i, 1), new Location(i)));
            }

            tokens.Add(new TerminalToken(text.Substring(start, i - start), new Location(start)));
         }

         // The end of the text, reported as an empty token when an operand is missing there.
         tokens.Add(new TerminalToken(string.Empty, new Location(text.Length)));
         return tokens;
      }

      private Expression ParseAssign()
      {
         var expression = ParseOr();
         while (Current.Text == "->")
         {
            var start = ++m_nPosition;
            var target = ParseOr();
            // Only memGL.N and memCY.N take a stored result; other stores are the code generator's own.
            if (target is Variable variable && variable.Type != Variable.EType.eMemoryGlobal && variable.Type != Variable.EType.eMemoryCycle)
            {
               while (ToVariable(m_Tokens[start].Text) == null)
               {
                  start++;
               }

               throw TokenError(m_Tokens[start]);
            }

            expression = new BinaryExpression(BinaryExpression.EOperation.eAssign, expression, target);
         }

         return expression;
      }

      private Expression ParseOr()
      {
         var expression = ParseAnd();
         while (Current.Text == "|" || Current.Text == "^")
         {
            var operation = Current.Text == "|" ? BinaryExpression.EOperation.eBitwiseOr : BinaryExpression.EOperation.eBitwiseXor;
            m_nPosition++;
            expression = new BinaryExpression(operation, expression, ParseAnd());
         }

         return expression;
      }

      private Expression ParseAnd()
      {
         var expression = ParseUnary();
         while (Current.Text == "&")
         {
            m_nPosition++;
            expression = new BinaryExpression(BinaryExpression.EOperation.eBitwiseAnd, expression, ParseUnary());
         }

         return expression;
      }

      private Expression ParseUnary()
      {
         if (Current.Text == "!")
         {
            m_nPosition++;
            return new UnaryExpression(UnaryExpression.EOperation.eNegation, ParseUnary());
         }

         if (Current.Text == "(")
         {
            m_nPosition++;
            var expression = ParseAssign();
            if (Current.Text != ")")
            {
               throw UnexpectedToken();
            }

            m_nPosition++;
            return expression;
         }

         var variable = ToVariable(Current.Text);
         if (variable == null)
         {
            throw UnexpectedToken();
         }

         m_nPosition++;
         return variable;
      }

      /// <summary>
      /// The variable a token names, or null; an index takes six bits, 0 to 63.
      /// </summary>
      private static Variable ToVariable(string text)
      {
         var dot = text.IndexOf('.');
         if (dot < 0 || !s_mapNameType.TryGetValue(text.Substring(0, dot), out var type) ||
             !byte.TryParse(text.Substring(dot + 1), NumberStyles.None, CultureInfo.InvariantCulture, out var index) || index > (int) CodeInterpreter.EMask.eIndex)
         {
            return null;
         }

         return new Variable(type, index);
      }

      private TerminalToken Current => m_Tokens[m_nPosition];

      private ParseFailedException TokenError(TerminalToken token)
      {
         m_TokenErrorHandler?.Invoke(m_Parser, new TokenErrorEventArgs(token));
         return new ParseFailedException();
      }

      private ParseFailedException UnexpectedToken()
      {
         m_ParseErrorHandler?.Invoke(m_Parser, new ParseErrorEventArgs(Current));
         return new ParseFailedException();
      }
      #endregion

      #region Private fields.
      private readonly LALRParser m_Parser = new LALRParser();
      private LALRParser.ParseErrorHandler m_ParseErrorHandler;
      private LALRParser.TokenErrorHandler m_TokenErrorHandler;
      private List<TerminalToken> m_Tokens;
      private int m_nPosition;

      /// <summary>
      /// Ends a parse once its error has been reported.
      /// </summary>
      private class ParseFailedException : Exception
      {
      }
      #endregion
   }
}
