/*
 * Edits a cell's logic rule as formula text and converts it to and from the module's fixed 32-byte
 * binary form. UpdateValue must run first: it creates the grammar-driven parser, wires its error
 * handlers, and turns the parameter's 32 bytes back into formula text. Setting Formula re-parses
 * on every edit, and the error handlers record the message, the span of the offending token and
 * the invalid state. UpdateParameterValue parses once more, generates instruction words, adds a
 * terminator word and writes the result back as a space-separated byte string.
 */
using System;
using System.ComponentModel.Composition;
using System.Resources;
using System.Text;
using com.calitha.goldparser;
using Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor;
using Expression = Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor.Expression;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellLogicRuleEditor.Properties;
using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellLogicRuleEditor
{
    /// <summary>
    /// Exported through composition as an IPlugin so the host can find the editor.
    /// </summary>
    [Export(typeof (IPlugin))]
    public class MK32CellLogicRuleEditorViewModel : CellValueEditorBase
    {
        private string errorMessage;
        /// <summary>
        /// Length and start of the offending token, bound by the view to select the bad text.
        /// </summary>
        private int selectionInvalidTextLength;
        private int selectionInvalidTextStartIndex;
        private string currentFormula;
        /// <summary>
        /// Created once in UpdateValue, so Formula and UpdateParameterValue rely on UpdateValue
        /// having run first.
        /// </summary>
        private LogicRuleParser formulaParser;
        /// <summary>
        /// Starts true so an untouched editor counts as valid; the parser's error handlers clear it
        /// during Parse.
        /// </summary>
        private bool isValidFormula;
        
        public MK32CellLogicRuleEditorViewModel()
        {
            isValidFormula = true;
        }
        
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public int SelectionInvalidTextLength
        {
            get
            {
                return selectionInvalidTextLength;
            }
            set
            {
                selectionInvalidTextLength = value;
                RaisePropertyChanged("SelectionInvalidTextLength");
            }
        }

        public int SelectionInvalidTextStartIndex
        {
            get
            {
                return selectionInvalidTextStartIndex;
            }
            set
            {
                selectionInvalidTextStartIndex = value;
                RaisePropertyChanged("SelectionInvalidTextStartIndex");
            }
        }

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
                // An empty rule needs no parsing and is always valid; it is later written as
                // all-zero bytes.
                if (currentFormula == string.Empty)
                {
                    IsValidFormula = true;
                    return;
                }
                // The error handlers write the field, not the property, so the notification is
                // raised only when the result differs from before. For example, valid then invalid
                // notifies, but invalid then still invalid does not.
                var validFormulaPrevState = isValidFormula;

                isValidFormula = true;

                formulaParser.Parse(currentFormula);

                if (validFormulaPrevState != isValidFormula)
                {
                    IsValidFormula = isValidFormula;
                }
            }
        }

        public bool ValueIsNull { get; private set; }

        public bool IsValidFormula
        {
            get
            {
                return isValidFormula;
            }
            set
            {
                isValidFormula = value;
                RaisePropertyChanged("IsValidFormula");
            }
        }

        public string Tip
        {
            get
            {
                // Fixed help text describing the register notation, the operators and their
                // precedence, with a worked example rule.
                return "Система   обозначений   используемая   в   программе для формирования логических правил \r\n" +
                       "в аналитическом виде:\r\n" +
                       "    Mg.Nbit - Глобальная память (16 бит) общая для всех логических выходов. Доступна в течении одного \r\n" +
                       "    цикла вычислений состояний логических выходов. Очищается перед выполнением нового цикла;\r\n" +
                       "    Rch{Nch}.Nbit - Регистр статуса канала измерения;\r\n" +
                       "    Rchf{Nchf}.Nbit - Регистр статуса канала измерения частоты;\r\n" +
                       "    Rvr.Nbit  - Регистр статуса измерения оборотных составляющих;\r\n" +
                       "    Rdv.Nbit  - Регистр статуса модуля контроля;\r\n" +
                       "    Rer.Nbit  - Регистр статуса ошибок;\r\n" +
                       "    Rjl.Nbit  - Регистр состояния алгоритма скачка (защелки);\r\n" +
                       "    Rja.Nbit  - Регистр состояния алгоритма скачка (активное состояние);\r\n" +
                       "    Rtp.Nbit  - Регистр состояния алгоритма контроля уставок, \r\n" +
                       "    где  \r\n" +
                       "    Nbit - номер бита в соответствующем регистре (0...15),\r\n" +
                       "    {Nch} - номер канала измерения (1...4),\r\n" +
                       "    {Nchf} - номер канала измерения частоты (1, 2).\r\n" +
                       "\r\n" +
                       "Логические операции используемые в программе для формирования логических правил:\r\n" +
                       "    Rx.x -> Mg.Nbit  - запись результатов вычислений логических правил в глобальную память.\r\n" +
                       "    |   - логическая операция «ИЛИ»;\r\n" +
                       "    ^   - логическая операция «исключающее ИЛИ»;\r\n" +
                       "    &   - логическая операция «И»;\r\n" +
                       "    !   - логическая операция «НЕ»;\r\n" +
                       "    ( )  - допустимы скобки для определения порядка выполнения вычислений, \r\n" +
                       "    где Rx.x — бит в соответствующем регистре статуса (приведенном выше).\r\n" +
                       "\r\n" +
                       "Приоритеты выполнения логических операций (сверху в низ по порядку):\r\n" +
                       "    1)  ! \r\n" +
                       "    2)  &  \r\n" +
                       "    3)  |   и   ^   равнозначны\r\n" +
                       "    4)  ->  \r\n" +
                       "\r\n" +
                       "Пример записи логического правила для светодиода Alarm в аналитическом виде:\r\n" +
                       "    Логическое правило: Rtp.2 | Rtp.10 | Rtp.18 | Rjl.0 | Rjl.2 | Rjl.4 ,  где:\r\n" +
                       "    Rtp.2 — флаг превышения 3-й уставки (уставка настроена на 1-й канал, общий уровень 11,2 мм/с)\r\n" +
                       "    Rtp.10 — флаг превышения 11-й уставки (уставка настроена на 2-й канал, общий уровень 11,2 мм/с)\r\n" +
                       "    Rtp.18 — флаг превышения 19-й уставки (уставка настроена на 3-й канал, общий уровень 11,2 мм/с)\r\n" +
                       "    Rjl.0 — флаг состояния алгоритма скачка 1, защелка (скачек настроен на 1-й канал, общий уровень)\r\n" +
                       "    Rjl.2 — флаг состояния алгоритма скачка 3, защелка (скачек настроен на 2-й канал, общий уровень)\r\n" +
                       "    Rjl.4 — флаг состояния алгоритма скачка 5, защелка (скачек настроен на 3-й канал, общий уровень)\r\n" +
                       "    Таким   образом   светодиод   Alarm   будет   светиться   в   случае   превышения   общего   уровня,   либо \r\n" +
                       "    срабатывания алгоритма скачка по любому из  3-х каналов.";
            }
        }

        /// <summary>
        /// Called by the parser during Parse when it meets text it cannot turn into a token.
        /// </summary>
        private void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
        {
            ErrorMessage = string.Format(Properties.Resources.TokenError, args.Token);
            HighlightError(args.Token);
            // The Formula setter or UpdateParameterValue decides whether to raise the change.
            isValidFormula = false;
        }

        /// <summary>
        /// Called by the parser when a valid token appears where the grammar does not allow it.
        /// </summary>
        private void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
        {
            ErrorMessage = string.Format(Properties.Resources.ParseError, args.UnexpectedToken);
            HighlightError(args.UnexpectedToken);
            isValidFormula = false;
        }

        private void HighlightError(TerminalToken token)
        {
            // Position is the token's offset in the formula text, so start and length mark exactly
            // the rejected token.
            SelectionInvalidTextStartIndex = token.Location.Position;
            SelectionInvalidTextLength = token.Text.Length;
        }
        
        /// <summary>
        /// Writes the edited rule back to the parameter, but only while the formula is valid.
        /// </summary>
        public void UpdateParameterValue()
        {
            if (IsValidFormula)
            {
                StringBuilder str = new StringBuilder();
                if (string.IsNullOrEmpty(currentFormula))
                {
                    // An empty rule is 32 zero bytes, written as 32 "0" entries.
                    byte[] emptyRule = new byte[32];

                    foreach (byte item in emptyRule)
                    {
                        str.Append(item.ToString() + " ");
                    }
                }
                else
                {
                    // Parsing again here re-runs the error handlers, so a failure also updates the
                    // message and highlight.
                    Expression expression = formulaParser.Parse(currentFormula);
                    if (expression != null)
                    {
                        InstructionCodeGen codeGen = new InstructionCodeGen();
                        try
                        {
                            expression.Accept(codeGen);
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            // A rule longer than the module holds is refused with the generator's
                            // message, and nothing is written.
                            ErrorMessage = e.Message;
                            IsValidFormula = false;
                            return;
                        }
                        // The terminator 0xF800 goes in the slot just after the last generated
                        // instruction.
                        ushort[] instructions = codeGen.Instructions;
                        instructions[codeGen.InstrNum] = 0xF800;

                        // The buffer is always 32 bytes (16 words); slots after the terminator
                        // stay zero. For example, with InstrNum 2, words 0 and 1 plus the
                        // terminator fill 6 bytes and leave 26 zero bytes.
                        byte[] newByteRule = new byte[32];
                        for (int i = 0, j = 0; i < codeGen.InstrNum + 1; i++)
                        {
                            // Each word is split into two bytes in the machine's byte order (low
                            // byte first on little-endian hardware), the same order that
                            // UpdateValue reads back with BitConverter.ToUInt16.
                            Array.ConstrainedCopy(BitConverter.GetBytes(instructions[i]), 0, newByteRule, j, 2);
                            j += 2;
                        }

                        foreach (byte item in newByteRule)
                        {
                            // Bytes are written in hex without padding, so 0xF800 on little-endian
                            // hardware becomes "0 F8 ".
                            str.Append(item.ToString("X") + " ");
                        }
                    }
                }

                // A formula that fails to parse writes nothing.
                if (str.Length > 0)
                    OnValueChanged(str.ToString());
            }
            else
            {
                // An invalid formula is not written; the flag is cleared so the next call, or a
                // later edit, starts from a valid state.
                IsValidFormula = true;
            }
        }

        public override string ReportValue
        {
            // The report shows the formula text, which is the placeholder when the value is empty.
            get { return Formula; }
        }

        public override string Name
        {
            get { return "MK32CellLogicRule"; }
        }

        /// <summary>
        /// Loads the rule from the parameter into the editor and sets whether the value is empty.
        /// </summary>
        public override void UpdateValue(string stringValue)
        {
            if (formulaParser == null)
            {
                // The grammar is loaded from this plugin's resources under the name
                // "MK32LogicRule".
                formulaParser = new LogicRuleParser("Calvotro.ModuleConfigurator.Plugins.MK32.MK32CellLogicRuleEditor.Properties.Resources", "MK32LogicRule");
                formulaParser.SetParseErrorHandler(ParseErrorEvent);
                formulaParser.SetTokenErrorHandler(TokenErrorEvent);
            }
            if (string.IsNullOrEmpty(stringValue))
            {
                IsValidFormula = true;
                // The placeholder goes straight into the field so that it is shown but never
                // parsed.
                currentFormula = "<нет значения>";
                RaisePropertyChanged("Formula");
                ValueIsNull = true;
            }
            else
            {
                // The rule is read from the parameter's binary value, not from stringValue;
                // stringValue only decides whether the value is treated as empty.
                byte[] binaryFormula = Parameter.CurrentValue as byte[];

                // Only an exact 32-byte value is turned back into text; any other length keeps the
                // previous formula but still counts as a non-empty value.
                if (binaryFormula != null && binaryFormula.Length == 32)
                {
                    ushort[] instructions = new ushort[16];
                    // Bytes i and i+1 form word j, so 32 bytes give 16 instruction words, which
                    // are then turned back into formula text.
                    for (int i = 0, j = 0; i < binaryFormula.Length; i += 2, j++)
                    {
                        instructions[j] = BitConverter.ToUInt16(binaryFormula, i);
                    }

                    Decompiler decompiler = new Decompiler();
                    decompiler.Decompile(instructions);

                    currentFormula = decompiler.Formula;
                    RaisePropertyChanged("Formula");
                }
                ValueIsNull = false;
            }
            // ValueIsNull has an auto-property setter that raises no notification, so the change
            // is announced here for both branches.
            RaisePropertyChanged("ValueIsNull");
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // The view is itself a resource dictionary, which the base class uses to show the
            // editor.
            return new MK32CellLogicRuleEditorView();
        }
        
    }
}
