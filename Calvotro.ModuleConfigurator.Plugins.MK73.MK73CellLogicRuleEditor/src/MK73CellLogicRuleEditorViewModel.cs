using System;
using System.ComponentModel.Composition;
using System.Text;
using Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor.Properties;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using com.calitha.goldparser;
using Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor;
using Expression = Calvotro.ModuleConfigurator.Plugins.DT400CellLogicRuleEditor.Expression;
using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor
{
    /// <summary>
    /// Контейнер данных для редактирования логического правила модуля МК73, обеспечивающего анализ состояния каналов измерения и
    /// сигнализацию защитных световых индикаторов
    /// </summary>
    [Export(typeof(IPlugin))]
    public class MK73CellLogicRuleEditorViewModel : CellValueEditorBase
    {
        #region Поля

        /// <summary>
        /// Текст сообщения об ошибке парсинга логического выражения
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Текущее значение логического правила
        /// </summary>
        private string currentFormula;

        /// <summary>
        /// Парсер логического выражения
        /// </summary>
        private LogicRuleParser formulaParser;

        /// <summary>
        /// Признак правильности введенного логического выраженя
        /// </summary>
        private bool isValidFormula;

        /// <summary>
        /// Длина выделения некорректного текста
        /// </summary>
        private Int32 selectionInvalidTextLength;

        /// <summary>
        /// Начало выделения некорректного текста
        /// </summary>
        private Int32 selectionInvalidTextStartIndex;

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса MK73CellLogicRuleEditorViewModel
        /// </summary>
        public MK73CellLogicRuleEditorViewModel()
        {
            // A new editor starts out valid, so a cell with no value is not flagged as an error.
            isValidFormula = true;       
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Свойство для получения/установки текста ошибки
        /// </summary>
        public String ErrorMessage
        {
            get { return errorMessage; }
            set 
            { 
                errorMessage = value;
                this.RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// Свойство для установки/получения длины выделеяемого текста
        /// </summary>
        public Int32 SelectionInvalidTextLength
        {
            get { return selectionInvalidTextLength; }
            set {
                selectionInvalidTextLength = value;
                this.RaisePropertyChanged("SelectionInvalidTextLength");
            }
        }

        /// <summary>
        /// Свойство для установки/получения позиции, начиная с которой нужно выделить нкорректный текст
        /// </summary>
        public Int32 SelectionInvalidTextStartIndex
        {
            get { return selectionInvalidTextStartIndex; }
            set {
                selectionInvalidTextStartIndex = value;
                this.RaisePropertyChanged("SelectionInvalidTextStartIndex");
            }
        }

        /// <summary>
        /// Строка параметра (логического правила).
        /// Это свойство изменяется PlugInDialogHelper'ом когда пользователь
        /// вводит новое значение в ячейку параметров.
        /// </summary>
        public String Formula
        {
            // The stored text holds disassembled names, and the getter converts it back to the
            // display form on every read.
            get { return LogicMatrix.AssembleNames(currentFormula); }
            set
            {
                // Whatever the user types is converted by DisassembleNames before it is checked or
                // compiled, so both steps work on this form.
                currentFormula = LogicMatrix.DisassembleNames(value);
                this.RaisePropertyChanged("Formula");

                //проверка корректности нового значения логического правила
                if (currentFormula == String.Empty)
                {
                    // An empty rule counts as valid; it is later saved as 32 zero bytes.
                    IsValidFormula = true;
                    return;
                }

                // The parse error handlers only ever clear isValidFormula, so it is reset to true
                // before parsing and the outcome is read back afterwards.
                bool oldValidState = isValidFormula;
                // The backing field is written directly so that no IsValidFormula notification
                // goes out before parsing finishes.
                isValidFormula = true;

                //парсинг введенного значения логического правила
                //по результатам парсинга - возможное возникновение следующих событий:
                //ошибка токенизации - возбуждение события TokenErrorEvent
                //ошибка парсинга - возбуждение события ParseErrorEvent
                formulaParser.Parse(currentFormula);

                // Это говорит PlugInDialogHelper'у обновить
                // Хинт элемента управления если правило неверно.
                // Примечание: Стоило бы добиться того чтоб 
                // в этом плагине всегда возникало это событие. 
                // Иначе помощник устанавливает значение "Result"
                // элемента управления который показывает текст ошибки
                // в ноль каждый раз когда свойство Formula обновлено.
                if (oldValidState != isValidFormula)
                    IsValidFormula = isValidFormula;
            }
        }

        /// <summary>
        /// Свойство для проверки пустого значения параметра
        /// </summary>
        public Boolean ValueIsNull { get; private set; }

        /// <summary>
        /// Свойство для проверки корректности введенного значения логического правила
        /// </summary>
        public Boolean IsValidFormula
        {
            get { return isValidFormula; }
            set
            {
                isValidFormula = value;
                this.RaisePropertyChanged("IsValidFormula");
            }
        }

        /// <summary>
        /// Текст подсказки для данного типа значений
        /// </summary>
        public String Tip
        {
            get
            {
                return @"Система   обозначений   используемая   в   программе для формирования логических правил 
в аналитическом виде:
    Mg.Nbit - Глобальная память (16 бит) общая для всех логических выходов. Доступна в течении одного 
    цикла вычислений состояний логических выходов. Очищается перед выполнением нового цикла;
    Rch{Nch}.Nbit - Регистр статуса канала измерения;
    Rchf{Nchf}.Nbit - Регистр статуса канала измерения частоты;
    Rvr.Nbit  - Регистр статуса измерения оборотных составляющих;
    Rdv.Nbit  - Регистр статуса модуля контроля;
    Rer.Nbit  - Регистр статуса ошибок;
    Rjl.Nbit  - Регистр состояния алгоритма скачка (защелки);
    Rja.Nbit  - Регистр состояния алгоритма скачка (активное состояние);
    Rtp.Nbit  - Регистр состояния алгоритма контроля уставок, 
    где  
    Nbit - номер бита в соответствующем регистре (0...15),
    {Nch} - номер канала измерения (1...4),
    {Nchf} - номер канала измерения частоты (1, 2).

Логические операции используемые в программе для формирования логических правил:
    Rx.x -> Mg.Nbit  - запись результатов вычислений логических правил в глобальную память.
    |   - логическая операция «ИЛИ»;
    ^   - логическая операция «исключающее ИЛИ»;
    &   - логическая операция «И»;
    !   - логическая операция «НЕ»;
    ( )  - допустимы скобки для определения порядка выполнения вычислений, 
    где Rx.x — бит в соответствующем регистре статуса (приведенном выше).

Приоритеты выполнения логических операций (сверху в низ по порядку):
    1)  ! 
    2)  &  
    3)  |   и   ^   равнозначны
    4)  ->  

Пример записи логического правила для светодиода Alarm в аналитическом виде:
    Логическое правило: Rtp.2 | Rtp.10 | Rtp.18 | Rjl.0 | Rjl.2 | Rjl.4 ,  где:
    Rtp.2 — флаг превышения 3-й уставки (уставка настроена на 1-й канал, общий уровень 11,2 мм/с)
    Rtp.10 — флаг превышения 11-й уставки (уставка настроена на 2-й канал, общий уровень 11,2 мм/с)
    Rtp.18 — флаг превышения 19-й уставки (уставка настроена на 3-й канал, общий уровень 11,2 мм/с)
    Rjl.0 — флаг состояния алгоритма скачка 1, защелка (скачек настроен на 1-й канал, общий уровень)
    Rjl.2 — флаг состояния алгоритма скачка 3, защелка (скачек настроен на 2-й канал, общий уровень)
    Rjl.4 — флаг состояния алгоритма скачка 5, защелка (скачек настроен на 3-й канал, общий уровень)
    Таким   образом   светодиод   Alarm   будет   светиться   в   случае   превышения   общего   уровня,   либо 
    срабатывания алгоритма скачка по любому из  3-х каналов.";
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Обработчик события TokenErrorEvent парсинга логического выражения
        /// </summary>
        /// <param name="parser">Парсер логического выражения</param>
        /// <param name="args">Параметры передаваемые обработчику события</param>
        private void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
        {
            // This handler runs inside Parse and only writes the field, which leaves the Formula
            // setter to decide whether to notify.
            ErrorMessage = String.Format(Properties.Resources.TokenError, args.Token);
            HighlightError(args.Token);
            isValidFormula = false;
        }

        /// <summary>
        /// Обработчик события ParseErrorEvent парсинга логического выражения
        /// </summary>
        /// <param name="parser">Парсер логического выражения</param>
        /// <param name="args">Параметры передаваемые обработчику события</param>
        private void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
        {
            ErrorMessage = String.Format(Properties.Resources.ParseError, args.UnexpectedToken);
            HighlightError(args.UnexpectedToken);
            isValidFormula = false;
        }

        /// <summary>
        /// Выделение некорректного лексемы
        /// </summary>
        /// <param name="token">Терминальная лексема выражения</param>
        private void HighlightError(TerminalToken token)
        {
            // The highlight offsets come from the token location, so they are positions in the
            // disassembled text.
            SelectionInvalidTextStartIndex = token.Location.Position;
            SelectionInvalidTextLength = token.Text.Length;
        }

        /// <summary>
        /// Обновляет значение корректного логического правила
        /// </summary>
        public void UpdateParameterValue()
        {
            Byte[] newByteValue;

            // When the rule is invalid nothing is saved; the flag is reset to true, so a second
            // call saves the current text.
            if (IsValidFormula)
            {
                StringBuilder builder = new StringBuilder();

                //если в ячейке нет логического правила, то новое логическое правило представляет собой 16 нулей
                if (String.IsNullOrEmpty(currentFormula))
                {
                    // 32 bytes hold 16 instruction words of 2 bytes each.
                    newByteValue = new Byte[32];
                    foreach (Byte elem in newByteValue)
                        builder.Append(elem.ToString() + " ");
                }
                else //иначе преобразовываем текущее значение в инструкционный код
                {
                    // The rule is parsed a second time here to get the tree; parse errors are
                    // reported again through the same handlers.
                    Expression root = formulaParser.Parse(currentFormula);

                    // If root is null, no value is assigned to newByteValue and nothing is written.
                    if (root != null)
                    {
                        InstructionCodeGen instrCodeGen = new InstructionCodeGen();

                        try
                        {
                            root.Accept(instrCodeGen);
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            // A rule longer than the module holds is refused with the generator's
                            // message, and nothing is written.
                            ErrorMessage = e.Message;
                            IsValidFormula = false;
                            return;
                        }

                        UInt16[] instructions = instrCodeGen.Instructions;
                        //в последнюю инструкцию добавляем команду Assign 
                        instructions[instrCodeGen.InstrNum] = 0x7C00;

                        newByteValue = new Byte[32];
                        Int32 instrIndex = 0;
                        // InstrNum + 1 words are copied, which includes the Assign word; the
                        // unused trailing words stay zero.
                        for (int iter = 0; iter < instrCodeGen.InstrNum + 1; iter++)
                        {
                            // BitConverter uses the machine byte order, which is little-endian on
                            // x86; for example, 0x7C00 becomes the bytes 00 7C.
                            Array.ConstrainedCopy(BitConverter.GetBytes(instructions[iter]), 0, newByteValue, instrIndex, 2);
                            instrIndex += 2;
                        }

                        foreach (Byte elem in newByteValue)
                            builder.Append(elem.ToString("X") + " ");
                    }
                }

                if (builder.Length > 0)
                    base.OnValueChanged(builder.ToString());
            }
            else
                IsValidFormula = true;
        }

        /// <summary>
        /// Свойство обеспечивающее чтение имени данного типа значений
        /// </summary>
        public override String Name
        {
            get { return "MK73CellLogicRule"; }
        }

        /// <summary>
        /// Метод обновляющий значения типа данном типе данных
        /// </summary>
        /// <param name="stringValue">Новое строковое представление значения.</param>
        public override void UpdateValue(String stringValue)
        {
            // The parser and its handlers are created lazily, on the first UpdateValue call; the
            // Formula setter depends on this having already happened.
            if (formulaParser == null)
            {
                formulaParser = new LogicRuleParser("Calvotro.ModuleConfigurator.Plugins.MK73.MK73CellLogicRuleEditor.Properties.Resources", "LogicRule");
                formulaParser.SetParseErrorHandler(ParseErrorEvent);
                formulaParser.SetTokenErrorHandler(TokenErrorEvent); 
            }

            //проверка, есть ли у параметра значение
            if (String.IsNullOrEmpty(stringValue))
            {
                IsValidFormula = true;
                // The placeholder is stored without going through the parser, and IsValidFormula
                // is set first so that no error is shown for it.
                currentFormula = "<нет значения>";
                RaisePropertyChanged("Formula");
                ValueIsNull = true;
            }
            else
            {
                Byte[] codedValue = Parameter.CurrentValue as Byte[];
                //если в ячейке, введены инструкции для логического правила, то пытаемся их декомпилировать и выводим полученное правило
                if ((codedValue != null) && (codedValue.Length == 32))
                {
                    UInt16[] instructionWords = new UInt16[16];

                    Int32 instrCounter = 0;
                    // Each pair of bytes becomes one word in machine byte order, the same order
                    // UpdateParameterValue uses when writing: 32 bytes give 16 words.
                    for (int iter = 0; iter < codedValue.Length; iter += 2)
                    {
                        instructionWords[instrCounter] = BitConverter.ToUInt16(codedValue, iter);
                        instrCounter++;
                    }

                    Decompiler decompiler = new Decompiler();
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
            return new MK73CellLogicRuleEditorView();
        }

        /// <summary>
        /// Свойство обеспечивающее чтение строкового представления логического правила
        /// </summary>
        public override String ReportValue
        {
            get { return Formula; }
        }
        #endregion
    }
}
