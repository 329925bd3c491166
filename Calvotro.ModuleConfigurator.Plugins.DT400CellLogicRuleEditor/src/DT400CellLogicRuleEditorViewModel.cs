using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using com.calitha.goldparser;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor
{
   /// <summary>
   /// Exported through MEF, so the host finds this editor as an IPlugin.
   /// </summary>
   [Export(typeof(IPlugin))]
   public class Dt400CellLogicRuleEditorViewModel : CellValueEditorBase
   {
      #region Private fields
      private string currentFormula;
      private string errorMessage;
      private LogicRuleParser formulaParser;
      private bool isValidFormula;
      private int selectionInvalidTextLength;
      private int selectionInvalidTextStartIndex;
      #endregion
      
      #region Constructor
      /// <summary>
      /// A new editor starts out valid, so no error is shown before the first edit.
      /// </summary>
      public Dt400CellLogicRuleEditorViewModel()
      {
         // Reset default values.
         isValidFormula = true;
      }
      #endregion

      #region Properties
      public string ErrorMessage
      {
         get { return errorMessage; }
         set
         {
            errorMessage = value;
            RaisePropertyChanged("ErrorMessage");
         }
      }
      
      public int SelectionInvalidTextLength
      {
         get { return selectionInvalidTextLength; }
         set
         {
            selectionInvalidTextLength = value;
            RaisePropertyChanged("SelectionInvalidTextLength");
         }
      }
      
      public int SelectionInvalidTextStartIndex
      {
         get { return selectionInvalidTextStartIndex; }
         set
         {
            selectionInvalidTextStartIndex = value;
            RaisePropertyChanged("SelectionInvalidTextStartIndex");
         }
      }

      /// <summary>
      /// Gets or sets the current formula.
      /// </summary>
      /// <value>
      /// Returns a string with the logic rule to be evaluated.
      /// </value>
      public string Formula
      {
         get
         {
            return currentFormula;
         }
         set
         {
            currentFormula = value;
            RaisePropertyChanged("Formula");

            // Only one time formula must be tested, because the code base is identical for all the values.
            if (currentFormula == string.Empty)
            {
               // Specific condition.
               IsValidFormula = true;
            }
            else
            {                  
               // Keeps the old state so that IsValidFormula raises its change notice only when
               // validity flips.
               var wasValid = isValidFormula;
                  
               // Assumed valid before parsing, so that an error handler is the only thing that can
               // clear the flag.
               isValidFormula = true;

               // If the parse fails isValid Formula will be false.
               formulaParser.Parse(currentFormula);

               if (wasValid != isValidFormula)
               {
                  IsValidFormula = isValidFormula;
               }
            }
         }
      }

      public bool ValueIsNull { get; private set; }

      public bool IsValidFormula
      {
         get { return isValidFormula; }
         set
         {
            isValidFormula = value;
            RaisePropertyChanged("IsValidFormula");
         }
      }
      [Localizable(true)]
      public string Tip
      {
         get { return Properties.Resources.Tip; }
      }

      public override string Name
      {
         get
         {
            // Identifier under which the host looks up this editor; changing it breaks that
            // lookup.
            return "DT400_010_CellLogicRule";
         }
      }

      public override string ReportValue
      {
         get
         {
            return Formula;
         }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Handles a token error raised by the parser.
      /// </summary>
      private void TokenErrorEvent( LALRParser parser, TokenErrorEventArgs args )
      {
         ErrorMessage = string.Format(Properties.Resources.TokenError, args.Token);
         HighlightError(args.Token);
         // Sets the field and not the property, so the Formula setter can compare it with the
         // previous state and raise one notice.
         isValidFormula = false;
      }
      
      private void ParseErrorEvent( LALRParser parser, ParseErrorEventArgs args )
      {
         // Update error status to formula text box an signalize that the formula is incorrect.
         ErrorMessage = string.Format(Properties.Resources.ParseError, args.UnexpectedToken);
         HighlightError(args.UnexpectedToken);
         isValidFormula = false;
      }

      /// <summary>
      /// Marks the text of the specified token as the invalid part of the formula.
      /// </summary>
      private void HighlightError(TerminalToken token)
      {
         // The token position is a character offset into the formula text, which the view uses for
         // the highlight.
         SelectionInvalidTextStartIndex = token.Location.Position;
         SelectionInvalidTextLength = token.Text.Length;
      }
      
      /// <summary>
      /// Updates the parameter value.
      /// </summary>
      public void UpdateParameterValue()
      {
         if (IsValidFormula)
         {
            // Both branches serialise exactly 28 bytes separated by spaces, 2 for each of the 14
            // instruction slots.
            var strResult = new StringBuilder();

            // No object has been parsed because the formula is empty.
            if (string.IsNullOrEmpty(currentFormula))
            {
               // Default instructions.
               var data = new byte[2 * CodeInterpreter.MAX_INSTRUCTION_NUM];
               foreach (var b in data)
               {
                  // Decimal formatting; for zeros it matches the hexadecimal branch below.
                  strResult.Append(b + " ");
               }
            }
            else
            {
               // Get the expression tree.
               var node = formulaParser.Parse(currentFormula);
               if (node != null)
               {
             
                  // Generate instructions for the DT400 controller.
                  var codeGen = new InstructionCodeGen();
                  try
                  {
                     node.Accept(codeGen);
                  }
                  catch (IndexOutOfRangeException e)
                  {
                     // A rule longer than the controller holds is refused with the generator's
                     // message, and nothing is written.
                     ErrorMessage = e.Message;
                     IsValidFormula = false;
                     return;
                  }
                  // Delete action for clearing the handler of instructions.
                  var arInstructions = codeGen.Instructions;
                  // The end-of-operation word sits right after the last generated instruction. The
                  // generator limits itself to 13 slots, so index 13 stays in range.
                  arInstructions[codeGen.InstrNum] = 0xF800;
                  
                  // Convert them to byte to send to controller.
                  var data = new byte[2 * CodeInterpreter.MAX_INSTRUCTION_NUM];
                  int k = 0;
                  // Copies InstrNum+1 words, counting the terminator; the remaining bytes stay
                  // zero.
                  for (var i = 0; i < codeGen.InstrNum+1; i++)
                  {
                     // BitConverter uses machine byte order, which is little-endian on the x86
                     // targets of .NET Framework; the decoder reads the bytes back the same way.
                     Array.ConstrainedCopy(BitConverter.GetBytes(arInstructions[i]), 0, data, k, 2);
                     k += 2;
                  }
                  foreach (byte b in data)
                  {
                     // Hexadecimal without padding, so 0xF8 is written "F8" and 0x05 is written
                     // "5".
                     strResult.Append(b.ToString("X") + " ");
                  }
               }
            }
            // Only reached when the formula is valid; otherwise the call just resets the flag, so
            // the next loss of focus writes the value. A formula that fails to parse again writes
            // nothing.
            if (strResult.Length > 0)
               OnValueChanged(strResult.ToString());
         }
         else
         {
            // Forces the value update when its wrong.
            IsValidFormula = true;            
         }
      }
      
      public override void UpdateValue(string stringValue)
      {
         if (null == formulaParser)
         {
            // Built lazily, so its error handlers hook onto this instance before any formula is
            // parsed.
            formulaParser = new LogicRuleParser("Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor.Properties.Resources", "LogicRule");
            formulaParser.SetParseErrorHandler(ParseErrorEvent);
            formulaParser.SetTokenErrorHandler(TokenErrorEvent);
         }
         
         if( string.IsNullOrEmpty(stringValue) )
         {
            IsValidFormula = true;
            // Sets the backing field directly so the placeholder text is never parsed as a rule.
            currentFormula = Properties.Resources.NoValue;
            RaisePropertyChanged( "Formula" );
            ValueIsNull = true; // this is designed to passinterface check. Not used for DT400performance.
         }
         else
         {
            // Decodes from the parameter's current byte array, not from stringValue; other sizes
            // leave the previous formula unchanged.
            var operand = Parameter.CurrentValue as byte[];
			
            // Description type byte, 14 actions each one represented by two bytes. 
            if( operand != null && operand.Length == 2*CodeInterpreter.MAX_INSTRUCTION_NUM )
            {
               var arInstructions = new ushort[CodeInterpreter.MAX_INSTRUCTION_NUM];
               // Each pair of bytes forms one word, so byte i maps to slot i/2, reading 28 bytes
               // into 14 words.
               for (int i = 0, j = 0; i < operand.Length; i += 2, j++)
               {
                  arInstructions[j] = BitConverter.ToUInt16(operand, i);
               }
               var decompiler = new Decompiler();
               decompiler.Decompile(arInstructions);
               
               currentFormula = decompiler.Formula;
               RaisePropertyChanged("Formula");
            }
            ValueIsNull = false; // this is designed to passinterface check. Not used for DT400performance.
         }             
         
         RaisePropertyChanged("ValueIsNull"); // this is designed to passinterface check. Not used for DT400performance.
      }
      
      protected override ResourceDictionary GetResourceDictionary()
      {
         return new DT400CellLogicRuleEditorView();
      }
      #endregion
   }
}
