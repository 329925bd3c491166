/*
 * Builds an HTML page of a module's parameter groups as UTF-8 text in memory, filling in the
 * format steps that the base generator calls in a fixed order. Init must run first to create the
 * writer that every other step appends to, and Complete flushes it and hands back the stream.
 * AddTitle opens the head and body, AddReferences writes a contents list whose links match the
 * anchors from AddPreContent, and AddSubscription closes body and html. Nested groups become
 * tables in which group names span rows and parameter names span columns; the depth, root level
 * and open-row fields are shared by the recursive row writers and reset at the start of each
 * table.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator
{
  // Класс html-отчета
  public class HtmlReport: IReport
  {
    // Данные
    private int _depth;
    /// <summary>
    /// Level number of the group a table starts from; subtracting it from a nested group's level
    /// gives how far down the tree that group sits.
    /// </summary>
    private int _rootLevel;
    /// <summary>
    /// True while a tr opened for a group header is still unclosed, so the next parameter or
    /// subgroup header continues that row instead of starting a new one.
    /// </summary>
    private bool _rowOpen;
    private MemoryStream _streamReport;
    private StreamWriter _Writer;

    protected override void Init()
    {
      _streamReport = new MemoryStream();
      // Encoding.UTF8 makes the writer emit a byte order mark before the first text, and the meta
      // tag written by AddTitle also declares utf-8.
      _Writer = new StreamWriter(_streamReport, Encoding.UTF8);
    }

    protected override MemoryStream Complete()
    {
      // Text sits in the writer's buffer until flushed; the writer is not disposed, since that
      // would also close the returned stream, whose position is left at the end of the written
      // data.
      _Writer.Flush();
      return _streamReport;
    }

    protected override void AddTitle()
    {
      // Код заголовка HTML (Стили)
      _Writer.Write(
          "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\r\n          <html xmlns=\"http://www.w3.org/1999/xhtml\">\r\n          <head>\r\n            <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />\r\n         ");
      _Writer.Write("<title>Параметры настройки модуля {0}</title>", ModuleName);
      _Writer.Write(
          "  <style type=\"text/css\" media=\"all\">\r\n            <!--\r\n            body {\r\n\t            font-family: Arial, Helvetica, sans-serif;\r\n\t            font-size: 10pt;\r\n\t            margin: 0px;\r\n\t            padding: 0px;\r\n\t            background-color: #FFFFFF;\r\n            }\r\n            #header .title {\r\n\t            font-size: 1.3em;\r\n\t            font-weight: bold;\r\n            }\r\n            #header .address {\r\n            \t\r\n            }\r\n            .unit{\r\n\t            /*page-break-before: always;*/\r\n            }\r\n            .unit table {\r\n\t            font-family: Arial, Helvetica, sans-serif;\r\n\t            font-size: 10pt;\r\n\t            border-collapse:collapse;\r\n\t            border:solid 1px #999999;\r\n            }\r\n            .unit th {\r\n\t            border:solid 1px #999999;\r\n\t            background-color: #E5E5E5;\r\n\t            text-align: left;\r\n              vertical-align: top;\r\n            }\r\n            .unit th.channel {\r\n              text-align:center;\r\n            }\r\n            .unit td {\r\n\t            border:solid 1px #999999;\r\n\t            text-align:center;\r\n            }\r\n\r\n            #logo {\r\n\t            width:134px;\r\n\t            border:solid #000000 2px;\r\n\t            font-family: Arial, Helvetica, sans-serif;\r\n\t            font-size: 26px;\r\n\t            font-weight: bold;\r\n            }\r\n\r\n            #logo #vibro{\r\n\t            text-align:center;\r\n\t            color: #000000;\r\n\t            padding: 1px;\r\n            }\r\n            #logo #bit{\r\n\t            background-color:#000000;\r\n\t            color: #FFFFFF;\r\n\t            text-align: center;\r\n\t            padding: 1px;\r\n            }\r\n            -->\r\n            </style>\r\n          </head>\r\n          <body>\r\n         ");
      // The level 1 heading repeats the page title. It is written right after the opening body
      // tag.
      AddHeading("Параметры настройки модуля " + ModuleName, 1);
    }

    protected override void AddReferences()
    {
      _Writer.WriteLine("<h2>Содержание</h2>");
      _Writer.WriteLine("<ol>");
      // Each entry links to "#unitN", where N is the group's index, so group 0 links to "#unit0",
      // the anchor that AddPreContent writes for the same index.
      for (int nIndex = 0; nIndex < ReportParameterGroups.Count; nIndex++)
        _Writer.WriteLine("<li><a href=\"#unit{0}\">{1}</a></li>", nIndex, ReportParameterGroups[nIndex].Name);
      _Writer.WriteLine("</ol>");
    }

    protected override void AddPreContent(int nIndex)
    {
      // The div opened here is closed by AddPostContent for the same group, after the group's
      // tables.
      _Writer.Write("<div class=\"unit\">");
      _Writer.Write("<a name=\"unit{0}\"></a>", nIndex);
      AddHeading(ReportParameterGroups[nIndex].Name, 2);
    }

    protected override void AddPostContent(int nIndex) => _Writer.Write("</div>");

    /// <summary>
    /// Closes the body and html elements opened in AddTitle, so it must be the last text written
    /// before Complete.
    /// </summary>
    protected override void AddSubscription() => _Writer.Write(
                      "  <br />\r\n                  <br />\r\n                  <table width=\"100%\" border=\"0\" cellspacing=\"10\" cellpadding=\"0\">\r\n                    <tr>\r\n                      <td>\r\n                        Регулировщик _______________\r\n                      </td>\r\n                      <td>\r\n                        Подпись ___________\r\n                      </td>\r\n                      <td>\r\n                        Дата _________\r\n                      </td>\r\n                    </tr>\r\n                  </table>\r\n                </body>\r\n                </html>");

    protected override void AddGap() => _Writer.WriteLine("<br />");

    protected override void AddHeading(string strTitle, byte cLevel)
    {
      // Only levels 1 to 3 produce output; any other level writes nothing.
      switch (cLevel)
      {
        case 1:
          _Writer.Write("<h1>" + strTitle + "</h1>");
          break;
        case 2:
          _Writer.Write("<h2>" + strTitle + "</h2>");
          break;
        case 3:
          _Writer.Write("<h3>" + strTitle + "</h3>");
          break;
      }
    }

    protected override void AddSimpleTable(List<XmlParameter> listParams)
    {
      _Writer.Write("<table width=\"100%\" border=\"1\" cellspacing=\"0\" cellpadding=\"5\">");
      // Parameters whose IsReporting is false get no row; each remaining one becomes a row with a
      // name header and a value cell.
      foreach (XmlParameter xparam in listParams)
        if (xparam.IsReporting)
        {
          _Writer.WriteLine("<tr>");
          _Writer.WriteLine("<th>" + xparam.Name + "</th>");
          _Writer.WriteLine("<td>" + GetFormatedValue(xparam) + "</td>");
          _Writer.WriteLine("</tr>");
        }
      _Writer.Write("</table>");
    }

    protected override void AddTable(XmlParameterGroup parametersGroup)
    {
      _Writer.Write("<table width=\"100%\" border=\"1\" cellspacing=\"0\" cellpadding=\"5\">");
      _rootLevel = parametersGroup.LevelNumber;
      // A group with one subgroup that itself has one subgroup gives depth 3, so the top group's
      // parameter names span 3 columns and the value sits in a fourth.
      _depth = EvaluateDepth(parametersGroup);
      // These three fields are shared with the recursive writers and are set again for each table,
      // because one group may produce several tables in a row.
      _rowOpen = false;
      FormTableContent(parametersGroup);
      _Writer.Write("</table>");
    }

    protected override void AddMatrix(XmlParameterGroup firstparametersGroup, List<IReport.MatrixContent> listContent)
    {
      _rootLevel = firstparametersGroup.LevelNumber;
      _depth = EvaluateDepth(firstparametersGroup);
      _rowOpen = false;
      // Counts every parameter in tree order across the recursion, including those not reported,
      // so it stays aligned with the parameter list built for each column.
      int nConstRowIndex = 0;
      _Writer.Write("<table width=\"100%\" border=\"1\" cellspacing=\"0\" cellpadding=\"5\">");
      FormMatrixHeader(listContent);
      // Values are taken by position from each column's parameter list, which assumes every
      // column's group has the same layout of parameters and subgroups as the first one.
      FormMatrixContent(firstparametersGroup, listContent, ref nConstRowIndex);
      _Writer.Write("</table>");
    }

    private void FormMatrixHeader(List<IReport.MatrixContent> listContent)
    {
      _Writer.WriteLine("<tr>");
      // An empty header spanning all name columns sits above the group and parameter names,
      // followed by one header per column.
      _Writer.WriteLine("<th colspan=\"{0}\">{1}</th>", _depth, " ");
      foreach (IReport.MatrixContent matrixContent in listContent)
        _Writer.WriteLine("<th class=\"channel\">" + matrixContent.ColumnName + "</th>");
      _Writer.WriteLine("</tr>");
    }

    private void FormMatrixContent(XmlParameterGroup parametersGroup, List<IReport.MatrixContent> listContent, ref int nRowIndex)
    {
      Debug.Assert(parametersGroup != null);
      // Вывод параметров
      for (int xparams1 = 0; xparams1 < parametersGroup.InternalParameters.Count; ++xparams1)
      {
        // A hidden parameter writes nothing but still advances nRowIndex below, because the column
        // lists contain it too.
        if (parametersGroup.InternalParameters[xparams1].IsReporting)
        {
          // If a group header already opened this row, the parameter joins it. The name then spans
          // the columns left of the values: with depth 3 and root level 1, a parameter of a level
          // 2 group spans 3 - 1 = 2 columns, the first being taken by its group header.
          if (!_rowOpen)
            _Writer.WriteLine("<tr>");
          // Название параметра
          if (_depth - (parametersGroup.LevelNumber - _rootLevel) > 1)
            _Writer.WriteLine("<th colspan=\"{0}\">{1}</th>", _depth - (parametersGroup.LevelNumber - _rootLevel), parametersGroup.InternalParameters[xparams1].Name);
          else
            _Writer.WriteLine("<th>" + parametersGroup.InternalParameters[xparams1].Name + "</th>");
          // Значения
          foreach (IReport.MatrixContent matrixContent in listContent)
            _Writer.WriteLine("<td>" + GetFormatedValue(matrixContent.Parameters[nRowIndex]) + "</td>");
          // make row closed again
          _Writer.WriteLine("</tr>");
          _rowOpen = false;
        }
        ++nRowIndex;
      }
      // Обходим все подгруппы
      for (int xparams2 = 0; xparams2 < parametersGroup.InternalChildGroups.Count; ++xparams2)
      {
        // The group header either starts a row or joins one already opened by its parent's header,
        // and the row stays open so the subgroup's first row is written beside it.
        if (!_rowOpen)
        {
          _Writer.WriteLine("<tr>");
          _rowOpen = true;
        }
        // Название группы
        _Writer.WriteLine("<th rowspan=\"{0}\">{1}</th>", parametersGroup.InternalChildGroups[xparams2].RowNumber, parametersGroup.InternalChildGroups[xparams2].Name);
        // nRowIndex is passed by ref so the subgroup continues the count where this group's
        // parameters stopped.
        FormMatrixContent(parametersGroup.InternalChildGroups[xparams2], listContent, ref nRowIndex);
        // A subgroup that wrote no parameter row leaves the row open; it is closed here so the
        // next header starts a fresh row.
        if (_rowOpen)
        {
          _Writer.WriteLine("</tr>");
          _rowOpen = false;
        }
      }
    }

    private void FormTableContent(XmlParameterGroup structConfig)
    {
      // Вывод параметров
      for (int i = 0; i < structConfig.InternalParameters.Count; i++)
      {
        // Same row layout as the matrix rows, but with a single value cell taken from the
        // parameter itself.
        if (structConfig.InternalParameters[i].IsReporting)
        {
          if (!_rowOpen)
            _Writer.WriteLine("<tr>");
          // Название параметра
          if (_depth - (structConfig.LevelNumber - _rootLevel) > 1)
            _Writer.WriteLine("<th colspan=\"{0}\">{1}</th>", _depth - (structConfig.LevelNumber - _rootLevel), structConfig.InternalParameters[i].Name);
          else
            _Writer.WriteLine("<th>" + structConfig.InternalParameters[i].Name + "</th>");
          _Writer.WriteLine("<td>" + GetFormatedValue(structConfig.InternalParameters[i]) + "</td>");
          // make row closed again
          _Writer.WriteLine("</tr>");
          _rowOpen = false;
        }
      }
      // Обходим все подгруппы
      for (int i = 0; i < structConfig.InternalChildGroups.Count; i++)
      {
        if (!_rowOpen)
        {
          _Writer.WriteLine("<tr>");
          _rowOpen = true;
        }
        // Название группы
        _Writer.WriteLine("<th rowspan=\"{0}\">{1}</th>", structConfig.InternalChildGroups[i].RowNumber, structConfig.InternalChildGroups[i].Name);
        // The recursion writes the subgroup's rows right after its header, depth first.
        FormTableContent(structConfig.InternalChildGroups[i]);
        if (_rowOpen)
        {
          _Writer.WriteLine("</tr>");
          _rowOpen = false;
        }
      }
    }
  }
}
