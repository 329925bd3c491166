/*
 * Builds a PDF document of module configuration parameters with MigraDoc and renders it into a
 * memory stream through PdfSharp. The base class drives the steps through these overrides. Init
 * creates the document and its styles, and AddTitle adds the one section that all later content
 * goes into. The content methods append headings, tables and gaps to that last section, and
 * Complete renders and saves the result. AddReferences writes contents links whose targets are
 * bookmarks that AddPreContent places on group headings, matched by the group's Tag. AddTable and
 * its recursive helper share the fields _rootLevel, _depth and _rowOpen, so only one tree table is
 * built at a time, while AddMatrix splits matrix tables into blocks of at most four value columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using NLog;
using PdfSharpCore.Pdf;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Entities;
using Unit = MigraDocCore.DocumentObjectModel.Unit;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator
{
    /// <summary>
    ///     Класс создания отчета в каркас - PDF
    /// </summary>
    public class PdfReport : IReport
    {
        #region Fields
        
        /// <summary>
        ///     Logger
        /// </summary>
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        ///     Ширина границы ячеек таблиц
        /// </summary>
        private readonly Unit _unitTableBordersWidth = 0.5;

        /// <summary>
        ///     Глубина вложенных подуровней выгружаемой группы
        /// </summary>
        private int _depth;

        /// <summary>
        ///     Итоговый документ 
        /// </summary>
        private Document _document;

        /// <summary>
        ///     Уровень опрашиваемой группы
        /// </summary>
        private int _rootLevel;

        /// <summary>
        ///     Флаг указывающий открыта ли строка в таблице
        /// </summary>
        private bool _rowOpen;

        #endregion

        #region Методы, переопределенные от базового класса
        /// <summary>
        ///     Инициализация выходного файла настроек
        /// </summary>
        protected override void Init()
        {
            // Every other step writes into this document, so Init must run before any of them;
            // calling it again replaces the document and drops everything built so far.
            _document = new Document();
            
            // Styles must exist before content is added, because TOC and Subscription are created
            // only in DefineStyles and later paragraphs refer to them by name.
            DefineStyles();
        }

        /// <summary>
        ///     Завершение работы с файлом настроек
        /// </summary>
        protected override MemoryStream Complete()
        {
            // The true argument asks the renderer for Unicode text encoding, which the Cyrillic
            // strings in this report need.
            var renderer = new PdfDocumentRenderer(true) { Document = _document };

            // Layout of the whole document happens here, before the cancel check, so a
            // cancellation requested during rendering is only noticed after rendering ends.
            renderer.RenderDocument();

            MemoryStream stream = new MemoryStream();
            
            // Throwing here instead of returning a stream lets the caller tell a cancelled report
            // apart from a finished one.
            if (_isCanceled)
                throw new OperationCanceledException();

            // The false argument leaves the stream open so that it can be returned to the caller.
            renderer.PdfDocument.Save(stream, false);

            return stream;
        }

        /// <summary>
        ///     Добавление титульного листа в файл настроек
        /// </summary>
        protected override void AddTitle()
        {
            // Example: ModuleNumber "12" gives " (№12)"; a null or empty number gives nothing, so
            // the title ends right after the module name.
            string moduleNumberString = string.IsNullOrEmpty(ModuleNumber)
                ? string.Empty
                : string.Format(" (№{0})", ModuleNumber);

            // This sets the PDF metadata title, which is separate from the visible heading below.
            _document.Info.Title = "Configuration_" + ModuleName;

            string title = "Параметры настройки модуля " + ModuleName + moduleNumberString;

            // This is the only section the class creates, and every later method appends to
            // LastSection, so AddTitle must run before them.
            Section section = _document.AddSection();
            section.PageSetup.TopMargin = "0.5cm";
            section.PageSetup.BottomMargin = "2cm";
            section.PageSetup.StartingNumber = 1;
            section.AddParagraph(title, "Heading1");

            // --- Подвал документа ---

            Paragraph paragraph = new Paragraph();
            // The footer shows the title, two tabs, then "Стр. N из M"; the Footer style's stops
            // at 8cm and 16cm place the page counter at the second stop.
            paragraph.AddText(title);
            paragraph.AddTab();
            paragraph.AddTab();
            paragraph.AddText("Стр. ");
            paragraph.AddPageField();
            paragraph.AddText(" из ");
            // The total page count is filled in at render time, so it reflects the finished
            // document.
            paragraph.AddNumPagesField();

            section.Footers.Primary.Add(paragraph);

            _logger.Debug("AddTitle");
        }

        /// <summary>
        ///     Добавления в файл настроек содержания
        /// </summary>
        protected override void AddReferences()
        {
            // The contents heading goes through AddHeading, so it gets the same level-1 style as
            // the title.
            AddHeading("Содержание", 1);

            Section section = _document.LastSection;

            // Entries follow the order of ReportParameterGroups, with one line per group.
            foreach (var parametersGroup in ReportParameterGroups)
            {
                var paragraph = section.AddParagraph();
                paragraph.Style = "TOC";
                
                // The link target is the bookmark that AddPreContent sets with the same Tag, so
                // the link and its page number resolve only for groups that AddPreContent was
                // called for.
                Hyperlink hyperlink = paragraph.AddHyperlink(parametersGroup.Tag);
                // The tab jumps to the TOC style's right-aligned 16cm stop with dot leaders, which
                // puts the page number at the right edge after a dotted line.
                hyperlink.AddText(parametersGroup.Name + "\t");
                hyperlink.AddPageRefField(parametersGroup.Tag);
            }

            _logger.Debug("AddReferences");
        }

        /// <summary>
        ///     Добавление перед группой настроек
        /// </summary>
        /// <param name="nIndex">Индекс в массиве контейнеров</param>
        protected override void AddPreContent(int nIndex)
        {
            // nIndex must be a valid index into ReportParameterGroups; the heading uses the
            // Heading2 style.
            Paragraph paragraph = _document.LastSection.AddParagraph(ReportParameterGroups[nIndex].Name, "Heading2");

            // This bookmark is the target of the matching contents link from AddReferences.
            paragraph.AddBookmark(ReportParameterGroups[nIndex].Tag);

            _logger.Debug("AddPreContent");
        }

        /// <summary>
        ///     Добавление после группы настроек
        /// </summary>
        /// <param name="nIndex">Индекс в массиве контейнеров</param>
        protected override void AddPostContent(int nIndex)
        {
        }

        /// <summary>
        ///     Добавление подписи в файл настроек
        /// </summary>
        protected override void AddSubscription()
        {
            // The Subscription style's tab stops at 8cm and 16cm spread the three fill-in fields
            // across the line; the date is the current local date in the current culture's long
            // format.
            _document.LastSection.AddParagraph(
                "Регулировщик_______________________\tПодпись___________\tДата " + DateTime.Now.ToLongDateString(),
                "Subscription");

            _logger.Debug("AddSubscription");
        }

        /// <summary>
        ///     Добавление промежутка между элементами файла настроек
        /// </summary>
        protected override void AddGap()
        {
            // The empty paragraph works as a spacer; AddMatrix also uses it between column blocks.
            _document.LastSection.AddParagraph();

            _logger.Debug("AddGap");
        }

        /// <summary>
        ///     Добавление заголовка в файл настроек
        /// </summary>
        /// <param name="strTitle">Строка заголовка</param>
        /// <param name="cLevel">Уровень записи</param>
        protected override void AddHeading(string strTitle, byte cLevel)
        {
            // Levels outside 1–3 add nothing, although the call is still logged.
            switch (cLevel)
            {
                case 1:
                    _document.LastSection.AddParagraph(strTitle, "Heading1");
                    break;
                case 2:
                    _document.LastSection.AddParagraph(strTitle, "Heading2");
                    break;
                case 3:
                    _document.LastSection.AddParagraph(strTitle, "Heading3");
                    break;
            }

            _logger.Debug("AddHeading" + strTitle);
        }

        /// <summary>
        ///     Добавление в файл настроек простой таблицы с настройками
        /// </summary>
        /// <param name="listParams">Список настроек</param>
        protected override void AddSimpleTable(List<XmlParameter> listParams)
        {
            // The table has two equal columns across the printable width: the name on the left and
            // the formatted value centred.
            Table table = new Table();
            table.Borders.Width = _unitTableBordersWidth;

            const int amountColumns = 2;

            // Example: a 21cm page with 2cm left and right margins leaves 17cm, so each column is
            // 8.5cm. AddTitle changes only the top and bottom margins, so DefaultPageSetup still
            // gives the right side margins.
            var columnWidth = ((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / amountColumns;

            var column = table.AddColumn(columnWidth);
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn(columnWidth);
            column.Format.Alignment = ParagraphAlignment.Center;

            Row row = null;

            foreach (XmlParameter xmlParameter in listParams)
            {
                // Parameters with IsReporting false are skipped; if none are reporting, an empty
                // table with its two columns is still added.
                if (xmlParameter.IsReporting)
                {
                    row = table.AddRow();
                    row.Cells[0].AddParagraph(xmlParameter.Name);
                    row.Cells[1].AddParagraph(GetFormatedValue(xmlParameter));
                }
            }

            _document.LastSection.Add(table);
            
            // The logged count includes the parameters that were skipped.
            _logger.Debug(string.Format("AddSimpleTable amountParams:{0}", listParams.Count));
        }

        /// <summary>
        ///     Добавление в файл настроек таблицы со вложенными подуровнями
        /// </summary>
        /// <param name="parametersGroup">Экземпляр структуры</param>
        protected override void AddTable(XmlParameterGroup parametersGroup)
        {
            // FormTableContent positions cells relative to this group's level, so the root group's
            // own names land in column 0.
            _rootLevel = parametersGroup.LevelNumber;
            _depth = EvaluateDepth(parametersGroup);
            // The open-row flag is reset so a row left open by an earlier table is never reused.
            _rowOpen = false;
            
            // Отобразить содержимое структуры настроек в файле настроек
            Table table = new Table();
            table.Borders.Width = _unitTableBordersWidth;
            const int amountColumns = 2;

            // The width is split into _depth + 2 equal units: _depth - 1 single-unit name columns,
            // one double-unit last name column and one value column. Example: _depth 3 and 17cm of
            // usable width give 3.4cm units and columns of 3.4, 3.4, 6.8 and 3.4cm, indices 0–3,
            // with the values in index 3, which equals _depth.
            var commonColumnWidth = ((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / (_depth + amountColumns);

            Column column = null;
            
            // Формирование столбцов для отчета
            for (var i = 0; i < _depth - 1; ++i)
            {
                column = table.AddColumn(commonColumnWidth);
                column.Format.Alignment = ParagraphAlignment.Left;
            }

            column = table.AddColumn(2 * commonColumnWidth); 
            column.Format.Alignment = ParagraphAlignment.Left;

            column = table.AddColumn(commonColumnWidth);
            column.Format.Alignment = ParagraphAlignment.Center;

            // The recursion starts at the root group and adds every row to this one table.
            FormTableContent(table, parametersGroup);

            _document.LastSection.Add(table);

            _logger.Debug(string.Format("AddTable of XmlStructConfig: {0}", parametersGroup.Name));
        }

        /// <summary>
        ///     Формирование контента таблицы
        /// </summary>
        /// <param name="table">Таблица со всеми строками</param>
        /// <param name="parametersGroup">Группа настроек в которой содержаться строки таблицы</param>
        private void FormTableContent(Table table, XmlParameterGroup parametersGroup)
        {
            // This is how many extra cells a parameter name spans to reach the value column.
            // Example with _depth 3: at relative level 0 the name in cell 0 merges cells 1 and 2;
            // at relative level 2 it merges none.
            var amountCellMerge = _depth - (parametersGroup.LevelNumber - _rootLevel) - 1;
            var isMergeRight = amountCellMerge > 0;

            foreach (var xmlParameter in parametersGroup.InternalParameters)
            {
                if (xmlParameter.IsReporting)
                {
                    // A row left open by the parent's group-name cell is reused, so the first
                    // parameter sits on the same line as its group name; later parameters get new
                    // rows.
                    if (!_rowOpen)
                    {
                        table.AddRow();
                    }
                    else
                    {
                        _rowOpen = false;
                    }

                    // The name goes into the cell for this group's relative level; the value
                    // always goes into the last column, index _depth.
                    table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].AddParagraph(xmlParameter.Name);
                    table.Rows[table.Rows.Count - 1].Cells[_depth].AddParagraph(GetFormatedValue(xmlParameter));

                    if (isMergeRight)
                    {
                        table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].MergeRight = amountCellMerge;
                    }
                }
            }

            // Child groups are written after all of this group's parameters, depth first.
            foreach (var subParametersGroup in parametersGroup.InternalChildGroups)
            {
                // A new row starts only if none is open. When a child group has no reporting
                // parameters, the row stays open and the first grandchild's name is written into
                // the same row.
                if (!_rowOpen)
                {
                    table.AddRow();
                    table.Rows[table.Rows.Count - 1].VerticalAlignment = VerticalAlignment.Center;
                    _rowOpen = true;
                }

                table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].AddParagraph(subParametersGroup.Name);

                if (subParametersGroup.RowNumber > 1)
                {
                    // The group-name cell spans RowNumber rows; for example, RowNumber 3 merges it
                    // with the next 2 rows. RowNumber therefore has to match the number of rows
                    // the recursive call below adds for this group.
                    table.Rows[table.Rows.Count - 1].Cells[parametersGroup.LevelNumber - _rootLevel].MergeDown = subParametersGroup.RowNumber - 1;
                }

                // The recursion shares _rowOpen, so the child's first parameter or subgroup name
                // fills the row opened above.
                FormTableContent(table, subParametersGroup);
            }
        }

        /// <summary>
        ///     Добавление в файл настроек матричной таблицы
        /// </summary>
        /// <param name="firstParametersGroup">Экземпляр структуры</param>
        /// <param name="contents">Настройки матричной структуры</param>
        protected override void AddMatrix(XmlParameterGroup firstParametersGroup, List<MatrixContent> contents)
        {
            // A block has at most four value columns; each block becomes its own set of tables.
            const int maxAmountColumn = 4;

            if (contents.Count > maxAmountColumn)
            {
                var startColumnIndex = 0;

                // Example: 10 contents give full blocks of columns 0–3 and 4–7, each followed by a
                // gap, and then a final block of 8–9 with no gap after it. Exactly 8 contents give
                // two full blocks and no remainder.
                while (startColumnIndex + maxAmountColumn <= contents.Count)
                {
                    // rowIndex restarts at 0 for each block because the same parameter rows are
                    // walked again for the next set of columns.
                    var rowIndex = 0;
                    FormMatrixContent(firstParametersGroup, contents, ref rowIndex, startColumnIndex, startColumnIndex + maxAmountColumn);
                    AddGap();
                    startColumnIndex += maxAmountColumn;
                }

                if (startColumnIndex < contents.Count)
                {
                    var rowIndex = 0;
                    FormMatrixContent(firstParametersGroup, contents, ref rowIndex, startColumnIndex, contents.Count);
                }
            }
            else
            {
                var rowIndex = 0;
                // Four or fewer contents fit in one block; zero contents give tables with only the
                // name column.
                FormMatrixContent(firstParametersGroup, contents, ref rowIndex, 0, contents.Count);
            }
        }

        /// <summary>
        ///     Формирование шапки таблички
        /// </summary>
        /// <param name="table">Таблица со всеми строками</param>
        /// <param name="contents">Контейнеры содержащие заголовки матричного окна</param>
        /// <param name="startColumnIndex">Индекс первого значения в матрице</param>
        /// <param name="lastColumnIndex">Индекс последнего значения в матрице</param>
        private void FormMatrixHeader(Table table, List<MatrixContent> contents, int startColumnIndex, int lastColumnIndex)
        {
            Column column = null;

            const int amountColumns = 2;

            // Example: 4 value columns give 6 width units, with the name column taking 2 units and
            // each value column 1; 17cm of usable width gives about 5.67cm for the name column and
            // 2.83cm for each value column.
            var amountColumnsOfMatrix = amountColumns + lastColumnIndex - startColumnIndex;

            var columnWidth = ((float)_document.DefaultPageSetup.PageWidth - (float)_document.DefaultPageSetup.LeftMargin - (float)_document.DefaultPageSetup.RightMargin) / (amountColumnsOfMatrix);

            column = table.AddColumn(2 * columnWidth);
            column.Format.Alignment = ParagraphAlignment.Left;

            for (var i = 0; i < lastColumnIndex - startColumnIndex; ++i)
            {
                column = table.AddColumn(columnWidth);
                column.Format.Alignment = ParagraphAlignment.Center;
            }

            Row row = table.AddRow();

            // The corner cell above the name column stays blank.
            row.Cells[0].AddParagraph(" ");

            for (var i = 0; i < lastColumnIndex - startColumnIndex; ++i)
            {
                // Header cells hold the ColumnName of contents from startColumnIndex up to, but
                // not including, lastColumnIndex.
                row.Cells[i + 1].AddParagraph(contents[i + startColumnIndex].ColumnName);
            }
        }

        /// <summary>
        ///     Формирование строк таблички
        /// </summary>
        /// <param name="parametersGroup">Экземпляр группы</param>
        /// <param name="listContent">Контейнер содержащий все параметры для матричной таблички</param>
        /// <param name="nRowIndex">Индекс в котором содержаться необходимый параметр</param>
        /// <param name="nStartColumnIndex">Индекс первого значения в матрице</param>
        /// <param name="nLastColumnIndex">Индекс последнего значения в матрице</param>
        private void FormMatrixContent(XmlParameterGroup parametersGroup, List<MatrixContent> listContent, ref int nRowIndex, int nStartColumnIndex, int nLastColumnIndex)
        {
            // A group with no parameters of its own adds no table and no header, but its child
            // groups are still visited below.
            if (parametersGroup.InternalParameters.Count > 0)
            {
                Table table = new Table();
                table.Borders.Width = _unitTableBordersWidth;

                FormMatrixHeader(table, listContent, nStartColumnIndex, nLastColumnIndex);

                foreach (var xmlParameter in parametersGroup.InternalParameters)
                {
                    if (xmlParameter.IsReporting)
                    {
                        table.AddRow();

                        table.Rows[table.Rows.Count - 1].Cells[0].AddParagraph(xmlParameter.Name);

                        for (var i = 0; i < nLastColumnIndex - nStartColumnIndex; ++i)
                        {
                            // nRowIndex counts reporting parameters across the whole depth-first
                            // walk, so each MatrixContent's Parameters list must follow that same
                            // order.
                            table.Rows[table.Rows.Count - 1].Cells[i + 1].AddParagraph(GetFormatedValue(listContent[i + nStartColumnIndex].Parameters[nRowIndex]));
                        }

                        // The index advances only for reporting parameters, which keeps it in step
                        // with the rows actually written.
                        nRowIndex = nRowIndex + 1;
                    }
                }

                _document.LastSection.Add(table);
            }

            foreach (var subParametersGroup in parametersGroup.InternalChildGroups)
            {
                // Each child group gets a level-3 heading, repeated in every column block, even
                // when the child has no parameters of its own.
                AddHeading(subParametersGroup.Name, 3);

                // Passing the index by ref lets it keep advancing through the whole subtree.
                FormMatrixContent(subParametersGroup, listContent, ref nRowIndex, nStartColumnIndex, nLastColumnIndex);
            }
        }
        #endregion        

        /// <summary>
        ///     Инициализация стилей используемых в документе
        /// </summary>
        private void DefineStyles()
        {
            // Получаем стиль по умолчанию
            Style style = _document.Styles["Normal"];

            // Устанавливаем свойства шрифта
            style.Font.Name = "Arial";
            // Sizes are in points; the TOC and Subscription styles inherit this 9pt Arial from
            // Normal.
            style.Font.Size = 9;

            // Получаем стиль для заголовка 1го уровня
            style = _document.Styles["Heading1"];

            // Устанавливаем свойства шрифта
            style.Font.Name = "Arial";
            // The 14pt bold level-1 heading is used for the title and the contents heading.
            style.Font.Size = 14;
            style.Font.Bold = true;

            // Устанавливаем свойства абзаца
            style.ParagraphFormat.PageBreakBefore = false;
            // The spacing values are in points.
            style.ParagraphFormat.SpaceBefore = 6;
            style.ParagraphFormat.SpaceAfter = 6;

            // Устанавливаем уровень вложенности
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            // Привязываем данный абзац к следующему
            style.ParagraphFormat.KeepWithNext = true;

            // Получаем стиль для заголовка 2го уровня
            style = _document.Styles["Heading2"];

            // Изменяем размер шрифта
            style.Font.Size = 12;
            style.Font.Bold = true;

            // Устанавливаем отступ перед абзацем
            style.ParagraphFormat.PageBreakBefore = false;
            // Level-2 headings get more space before them than level-1 headings, which separates
            // the groups.
            style.ParagraphFormat.SpaceBefore = 12;
            style.ParagraphFormat.SpaceAfter = 6;

            // Устанавливаем уровень вложенности
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            // Привязываем данный абзац к следующему
            style.ParagraphFormat.KeepWithNext = true;

            // Получаем стиль для заголовка 3го уровня
            style = _document.Styles["Heading3"];

            // Устанавливаем свойства шрифта
            style.Font.Size = 10;
            style.Font.Bold = true;

            // Устанавливаем отступ перед абзацем
            style.ParagraphFormat.SpaceBefore = 4;
            style.ParagraphFormat.SpaceAfter = 3;

            // Устанавливаем уровень вложенности
            style.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            // Привязываем данный абзац к следующему
            style.ParagraphFormat.KeepWithNext = true;

            // Стиль для верхнего колонтитула
            style = _document.Styles["Header"];

            // Устанавливаем позицию табуляции
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right);

            // Стиль для нижнего колонтитула
            style = _document.Styles["Footer"];

            // Устанавливаем позиции табуляции и шрифт
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center);
            // The footer text is set to 7pt so the title and the page counter fit on one line.
            style.ParagraphFormat.Font.Size = 7;
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Center);
            style.ParagraphFormat.Alignment = ParagraphAlignment.Justify;

            // Создаем новый стиль, наследующий свойства Normal
            style = _document.Styles.AddStyle("TOC", "Normal");

            // Устанавливаем позицию табуляции
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Right, TabLeader.Dots);
            // TOC entries are coloured blue because they are hyperlinks.
            style.ParagraphFormat.Font.Color = Colors.Blue;

            // Создаем новый стиль, наследующий свойства Normal
            style = _document.Styles.AddStyle("Subscription", "Normal");

            // Устанавливаем отступ перед абзацем
            style.ParagraphFormat.SpaceBefore = 6;
            // These stops are where the two tabs in AddSubscription's line land.
            style.ParagraphFormat.AddTabStop("8cm", TabAlignment.Center, TabLeader.Spaces);
            style.ParagraphFormat.AddTabStop("16cm", TabAlignment.Center, TabLeader.Spaces);
            style.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
        }
    }
}
