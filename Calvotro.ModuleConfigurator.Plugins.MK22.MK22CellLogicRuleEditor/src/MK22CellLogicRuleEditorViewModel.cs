/*
 * Edits a cell's logic rule as formula text and converts between that text and a 32-byte value of
 * sixteen 16-bit instruction words. UpdateValue creates the parser once, wires its error events
 * and loads the stored bytes back into formula text. The Formula setter reparses each edit, and
 * the error handlers clear isValidFormula and mark the bad token's position and length.
 * UpdateParameterValue parses again, runs an InstructionCodeGen visitor over the expression tree
 * and reports the words as space-separated hex bytes through OnValueChanged. UpdateValue must run
 * before a non-empty formula is set, since only it creates the parser.
 */
using System.Linq;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellLogicRuleEditor.Properties;
using com.calitha.goldparser;
using Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor;
using Expression = Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor.Expression;
using System.ComponentModel.Composition;
using System.Windows;
using System;
using System.Text;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellLogicRuleEditor
{
    /// <summary>
    /// Exported through MEF as an IPlugin.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class MK22CellLogicRuleEditorViewModel : CellValueEditorBase
    {
        /// <summary>
        /// Created once by UpdateValue and reused by every later parse; its error events write into
        /// this view model.
        /// </summary>
        private LogicRuleParser formulaParser;
        /// <summary>
        /// Backing field of IsValidFormula. The error handlers and the Formula setter write it
        /// directly so no change notice fires mid-parse, and the property itself is set only when
        /// the result differs.
        /// </summary>
        private bool isValidFormula;

        public MK22CellLogicRuleEditorViewModel()
        {
            // An untouched editor counts as valid, so UpdateParameterValue writes a value rather
            // than taking its reset branch.
            isValidFormula = true;
        }
        #region Properties
        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; RaisePropertyChanged("ErrorMessage"); }
        }
        private string errorMessage;

        /// <summary>
        /// Together with SelectionInvalidTextStartIndex, this marks the span the view highlights
        /// for the token a parse error points at; HighlightError sets both.
        /// </summary>
        public int SelectionInvalidTextLength
        {
            get { return selectionInvalidTextLength; }
            set { selectionInvalidTextLength = value; RaisePropertyChanged("SelectionInvalidTextLength"); }
        }
        private int selectionInvalidTextLength;

        public int SelectionInvalidTextStartIndex
        {
            get { return selectionInvalidTextStartIndex; }
            set { selectionInvalidTextStartIndex = value; RaisePropertyChanged("SelectionInvalidTextStartIndex"); }
        }
        private int selectionInvalidTextStartIndex;

        /// <summary>
        /// The view sees names in the form AssembleNames gives, while currentFormula holds the
        /// DisassembleNames form, which is what the parser and code generator work on.
        /// </summary>
        public string Formula 
        {
            get { return LogicMatrix.AssembleNames(currentFormula); } 
            set
            {
                currentFormula = LogicMatrix.DisassembleNames(value);
                RaisePropertyChanged("Formula");

                // Empty text counts as valid without parsing, and goes through the property so the
                // view is told.
                if (currentFormula == string.Empty) IsValidFormula = true;
                else
                {
                    // Assume valid, then let Parse's error handlers clear the field. Comparing
                    // with wasValid raises IsValidFormula only when the state flips, e.g. from
                    // valid to invalid after a stray character is typed.
                    bool wasValid = isValidFormula;
                    isValidFormula = true;
                    formulaParser.Parse(currentFormula);
                    if(wasValid != isValidFormula) IsValidFormula = isValidFormula;
                }

            }
        }
        private string currentFormula;

        /// <summary>
        /// Set only by UpdateValue, which raises the change notice itself because this
        /// auto-property raises none.
        /// </summary>
        public bool ValueIsNull { get; private set; }

        public bool IsValidFormula 
        { 
            get { return isValidFormula; } 
            set { isValidFormula = value; RaisePropertyChanged("IsValidFormula"); }
        }
        
        /// <summary>
        /// Help text for the user listing the operators, their precedence and an example rule.
        /// </summary>
        public string Tip
        {
            get
            {
                return "Логические операции используемые в программе для формирования логических правил:\r\n" +
                       "    X -> Mg.Nbit  - запись результатов вычислений логических правил в глобальную память.\r\n" +
                       "    |   - логическая операция «ИЛИ»;\r\n" +
                       "    ^   - логическая операция «исключающее ИЛИ»;\r\n" +
                       "    &   - логическая операция «И»;\r\n" +
                       "    !   - логическая операция «НЕ»;\r\n" +
                       "    ( )  - допустимы скобки для определения порядка выполнения вычислений, \r\n" +
                       "    где X —  флаг статуса (например ErrLD).\r\n" +
                       "\r\n" +
                       "Приоритеты выполнения логических операций (сверху в низ по порядку):\r\n" +
                       "    1)  ! \r\n" +
                       "    2)  &  \r\n" +
                       "    3)  |   и   ^   равнозначны\r\n" +
                       "    4)  ->  \r\n" +
                       "\r\n" +
                       "Пример записи логического правила для светодиода 'Alarm' в аналитическом виде:\r\n" +
                       "    логическое правило: (1Op1 & 2Op1 & 3Op1 ) | RS_Off  | LgExEr, где:\r\n" +
                       "    1Op1, 2Op1, 3Op1 – флаги выхода параметра за уставку 1 каналов 1, 2 и 3 соответственно;\r\n" +
                       "    RS_Off - интерфейс RS485 выключен;\r\n" +
                       "    LgExEr -флаг ошибки в формуле логических выходов;\r\n" +
                       "    Таким образом светодиод 'Alarm' будет светиться в случае выхода параметра за уставку 1 на трех каналах, либо в \r\n" +
                       "    случае выключенного интерфейса  RS_Off, либо при ошибке в формуле логических выходов.";
            }
        }
        #endregion
        #region Parse error handling
        /// <summary>
        /// Called by the parser on a character it cannot tokenize: shows the TokenError message
        /// with the token and highlights it.
        /// </summary>
        void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
        {
            ErrorMessage = string.Format(Properties.Resources.TokenError, args.Token);
            HighlightError(args.Token);
            isValidFormula = false;
        }

        void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
        {
            ErrorMessage = string.Format(Properties.Resources.ParseError, args.UnexpectedToken);
            HighlightError(args.UnexpectedToken);
            isValidFormula = false;
        }

        /// <summary>
        /// Location.Position is the token's offset within currentFormula, the text handed to Parse.
        /// </summary>
        void HighlightError(TerminalToken token)
        {
            SelectionInvalidTextStartIndex = token.Location.Position;
            SelectionInvalidTextLength = token.Text.Length;
        }
        #endregion Parse error handling

        /// <summary>
        /// Turns the current formula into the stored value. A valid formula is parsed and compiled,
        /// and the value goes out as 32 space-separated bytes through OnValueChanged.
        /// </summary>
        public void UpdateParameterValue()
        {
            if (IsValidFormula)
            {
                StringBuilder sb = new StringBuilder();
                
                //Still have to update when formula's empty
                if (string.IsNullOrEmpty(currentFormula))
                {
                    // An empty formula stores 32 zero bytes, each written as "0 ".
                    var arr = new byte[32];
                    foreach (byte b in arr) { sb.Append(b.ToString() + " "); }
                }
                //update if formula's not empty
                else
                {
                    Expression expr;
                    InstructionCodeGen codegen;
                    // When Parse gives no expression, sb stays empty.
                    expr = formulaParser.Parse(currentFormula);
                    if (expr != null)
                    {
                        codegen = new InstructionCodeGen();
                        try
                        {
                            // The visitor walks the tree and fills codegen.Instructions, counting
                            // them in InstrNum.
                            expr.Accept(codegen);
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            // A rule longer than the module holds is refused with the generator's
                            // message, and nothing is written.
                            ErrorMessage = e.Message;
                            IsValidFormula = false;
                            return;
                        }

                        ushort[] instructions = codegen.Instructions;
                        instructions[codegen.InstrNum] = 0xF800; //nop command after all instructions so this would be easier to identify
                        // Unused word slots stay zero. Example: with InstrNum 3, words 0-3 (three
                        // instructions plus the nop) fill bytes 0-7, and bytes 8-31 remain 0.
                        var bytes = new byte[32];
                        int j = 0;
                        for (int i = 0; i < codegen.InstrNum + 1 /*+1 here because of nop command*/; i++)
                        {
                            // Each word is split by BitConverter in machine byte order, the same
                            // order ToUInt16 reads back in UpdateValue. On a little-endian machine
                            // 0xF800 becomes bytes 00 F8, printed as "0 F8".
                            Array.ConstrainedCopy(BitConverter.GetBytes(instructions[i]), 0, bytes, j, 2);
                            j += 2;
                        }
                        // Bytes print in hex without padding, e.g. 0x0A as "A".
                        foreach (byte b in bytes) { sb.Append(b.ToString("X") + " "); }
                    }
                }
                // A formula that fails to parse writes nothing.
                if (sb.Length > 0)
                    OnValueChanged(sb.ToString());
            }
            else IsValidFormula = true; //this statement is needed because there is no value changing, but ViewModel notifies Editor to save the parameter
        }

        /// <summary>
        /// Reports show the user-facing formula text, not the bytes.
        /// </summary>
        public override string ReportValue
        {
            get { return Formula; }
        }

        public override string Name
        {
            get { return "MK22CellLogicRule"; }
        }

        /// <summary>
        /// Loads the stored value. It creates the parser on the first call, then either shows a
        /// placeholder for an empty value or rebuilds the formula from the parameter's bytes.
        /// </summary>
        public override void UpdateValue(string stringValue)
        {
            if (formulaParser == null)
            {
                // The parser takes its grammar from the resource manager named here, under the
                // MK22LogicRule key.
                formulaParser = new LogicRuleParser("Calvotro.ModuleConfigurator.Plugins.MK22.MK22CellLogicRuleEditor.Properties.Resources", "MK22LogicRule");
                formulaParser.SetParseErrorHandler(new LALRParser.ParseErrorHandler(ParseErrorEvent));
                formulaParser.SetTokenErrorHandler(new LALRParser.TokenErrorHandler(TokenErrorEvent));
            }

            if (string.IsNullOrEmpty(stringValue))
            {
                IsValidFormula = true;
                // The placeholder is set on the field, bypassing the Formula setter, so it is not
                // parsed and IsValidFormula stays true.
                currentFormula = "<нет значения>";
                RaisePropertyChanged("Formula");
                ValueIsNull = true;
            }
            else
            {
                // The bytes come from Parameter.CurrentValue, not stringValue; any value that is
                // not exactly 32 bytes leaves the previous formula in place.
                var binaryFormula = Parameter.CurrentValue as byte[];
                if (binaryFormula != null && binaryFormula.Length == 32)
                {
                    var instructionWords = new ushort[16];
                    // Pairs bytes into words: bytes 2 and 3 become word 1, and so on up to bytes
                    // 30 and 31 as word 15.
                    for (int i = 0, j = 0; i < binaryFormula.Length; i += 2, j++)
                        instructionWords[j] = BitConverter.ToUInt16(binaryFormula, i);

                    Decompiler decompiler = new Decompiler();
                    // Turns the sixteen words back into formula text in the internal name form.
                    decompiler.Decompile(instructionWords);
                    currentFormula = decompiler.Formula;
                    RaisePropertyChanged("Formula");
                }
                ValueIsNull = false;
            }

            RaisePropertyChanged("ValueIsNull");
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // The view is returned as this editor's ResourceDictionary.
            return new MK22CellLogicRuleEditorView();
        }
    }
}
