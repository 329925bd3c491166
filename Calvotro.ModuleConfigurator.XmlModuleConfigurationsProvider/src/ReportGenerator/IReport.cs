/*
 * Drives report generation in fixed steps and leaves the markup of each step to subclasses.
 * GenerateReport stores the module name, number and groups for the steps to read. It then calls
 * Init, AddTitle, AddReferences, the per-group content, AddSubscription and Complete, checking for
 * cancellation before each step and reporting progress after it. A group with no subgroup having a
 * positive TableId is written as one table of its whole tree. Otherwise its subgroups are split
 * into matrices, each column being a subgroup that shares a TableId with its neighbours.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator
{
  // Базовый класс генераторов отчетов (формат задается реализациями абстрактных методов)
  public abstract class IReport
  {
    // Данные
    protected bool _isCanceled = false;
    /// <summary>
    /// Guards the cancel flag so one thread can set IsCanceled while another generates.
    /// </summary>
    private readonly object _syncObject = new object();
    protected string ModuleName { get; private set; }
    protected string ModuleNumber { get; private set; }
    protected List<XmlParameterGroup> ReportParameterGroups { get; private set; }

    // свойства
    public bool IsCanceled
    {
      get
      {
        lock (_syncObject)
          return _isCanceled;
      }
      set
      {
        lock (_syncObject)
          _isCanceled = value;
      }
    }

    // Основной метод генератора отчетов
    public MemoryStream GenerateReport(string moduleName, string moduleNumber, List<XmlParameterGroup> listStructs,
      Action<int> progressChangedAction)
    {
      ModuleName = moduleName;
      ModuleNumber = moduleNumber;
      ReportParameterGroups = listStructs;
      MemoryStream memoryStreamReport;
      // Cancellation is checked only between steps, so a step already running finishes before
      // OperationCanceledException is thrown; the progress callback must not be null.
      if (_isCanceled)
        throw new OperationCanceledException();
      Init();
      // Progress reaches 15, 30, 45, 60, 80 and 100 after the six steps in turn.
      progressChangedAction(15);
      if (_isCanceled)
        throw new OperationCanceledException();
      AddTitle();
      progressChangedAction(30);
      if (_isCanceled)
        throw new OperationCanceledException();
      AddReferences();
      progressChangedAction(45);
      if (_isCanceled)
        throw new OperationCanceledException();
      AddContent();
      progressChangedAction(60);
      if (_isCanceled)
        throw new OperationCanceledException();
      AddSubscription();
      progressChangedAction(80);
      if (_isCanceled)
        throw new OperationCanceledException();
      memoryStreamReport = Complete();
      progressChangedAction(100);
      return memoryStreamReport;
    }

    private void AddContent()
    {
      for (int i = 0; i < ReportParameterGroups.Count; i++)
      {
        // Each group is wrapped in pre and post content with its index, the same index the
        // contents list uses for its links.
        AddPreContent(i);
        if (CanPresentAsMatrix(ReportParameterGroups[i]))
          AddComplexTable(ReportParameterGroups[i]);
        else
          AddTable(ReportParameterGroups[i]);
        AddPostContent(i);
      }
    }

    private bool CanPresentAsMatrix(XmlParameterGroup parametersGroup)
    {
      // Becomes true as soon as one direct subgroup has a TableId above zero; deeper subgroups are
      // not checked.
      bool isConsistTable = false;
      foreach (XmlParameterGroup xgroup in parametersGroup.InternalChildGroups)
        if (!isConsistTable && xgroup.TableId > 0)
        {
          isConsistTable = true;
          break;
        }
      return isConsistTable;
    }

    private void AddComplexTable(XmlParameterGroup parametersGroup)
    {
      XmlParameterGroup firstParametersGroup = null;
      List<MatrixContent> listContents = new List<MatrixContent>();
      int nCurrentTableId = 0; // Текущий номер таблицы
      int nCounter = 0; // Счетчик длины таблицы
                        // Пробегаемся по всем группам
      foreach (XmlParameterGroup xgroup in parametersGroup.InternalChildGroups)
        if (xgroup.TableId > 0)
        {
          // Consecutive subgroups with the same positive TableId become columns of one matrix; a
          // new id, or a subgroup with no id, writes out the pending one. For TableIds 2, 2, 0, 3
          // this gives a two-column matrix, then a heading and table for the third subgroup, then
          // a one-column matrix for the fourth, written at the tail.
          if (xgroup.TableId == nCurrentTableId)
            ++nCounter;
          else
          {
            // Выводим накопленную матрицу
            if (nCounter > 0)
            {
              AddMatrix(firstParametersGroup, listContents);
              AddGap();
            }
            // Подготовка к формированию новой матрицы
            listContents.Clear();
            nCurrentTableId = xgroup.TableId;
            // The first group of a run supplies the row layout for the whole matrix.
            firstParametersGroup = xgroup;
            nCounter = 1;
          }
          MatrixContent content = new MatrixContent(xgroup.Name);
          // Content is created just above, so the null branch in GetAllParameters is not taken
          // here.
          GetAllParameters(xgroup, ref content);
          listContents.Add(content);
        }
        else
        {
          // Выводим матрицу по прошлым группам
          if (nCounter > 0)
          {
            AddMatrix(firstParametersGroup, listContents);
            AddGap();
            // Подготовка к формированию новой матрицы
            listContents.Clear();
            nCounter = 0;
            nCurrentTableId = 0;
          }
          // Группа не может выводиться как матрица - выводим как обычно
          AddHeading(xgroup.Name, 3);
          AddTable(xgroup);
          AddGap();
        }
      // Хвост (если есть)
      if (nCounter > 0)
      {
        AddMatrix(firstParametersGroup, listContents);
        AddGap();
        // Подготовка к формированию новой матрицы
        listContents.Clear();
      }
      // Параметры группы
      if (parametersGroup.InternalParameters.Count > 0)
      {
        // Here the group's own parameters come after all its subgroup output, whereas AddTable
        // writes them before the subgroups.
        AddSimpleTable(parametersGroup.InternalParameters);
        AddGap();
      }
    }

    protected void GetAllParameters(XmlParameterGroup parametersGroup, ref MatrixContent content)
    {
      // Through ref, a null content is replaced by a new one named after the group, and the caller
      // sees it.
      if (content == null)
        content = new MatrixContent(parametersGroup.Name);
      // Own parameters come first, then each subgroup's, depth first, unreported ones included;
      // this is the order in which FormMatrixContent counts its row index.
      foreach (XmlParameter xparameter in parametersGroup.InternalParameters)
        content.Parameters.Add(xparameter);
      foreach (XmlParameterGroup xgroup in parametersGroup.InternalChildGroups)
        GetAllParameters(xgroup, ref content);
    }

    /// <summary>
    /// A non-empty CurrentValueString wins over CurrentValue, which is shown formatted by the
    /// parameter's data type and format. If both are empty, the marker text for no value is shown.
    /// </summary>
    protected string GetFormatedValue(XmlParameter parameter) =>
      string.IsNullOrEmpty(parameter.CurrentValueString) ? parameter.CurrentValue == null ? "<нет значения>" : parameter.ToString() : parameter.CurrentValueString;

    /// <summary>
    /// A group with no subgroups counts 1, and each level adds one to its deepest child, so a group
    /// whose child has a grandchild gives 3.
    /// </summary>
    protected int EvaluateDepth(XmlParameterGroup parametersGroup)
    {
      // Себе: 1
      int nRetDepth = 1;
      // Подгруппы: наибольшая из них
      int nSubMax = 0;
      int nSubDepth = 0;
      foreach (XmlParameterGroup xgroup in parametersGroup.InternalChildGroups)
      {
        nSubDepth = EvaluateDepth(xgroup);
        if (nSubMax < nSubDepth)
          nSubMax = nSubDepth;
      }
      // Результирующее число
      return nRetDepth + nSubMax;
    }

    // Прототипы методов
    protected abstract void Init();
    protected abstract MemoryStream Complete();
    protected abstract void AddTitle();
    protected abstract void AddReferences();
    protected abstract void AddPreContent(int nIndex);
    protected abstract void AddPostContent(int nIndex);
    protected abstract void AddSubscription();
    protected abstract void AddGap();
    protected abstract void AddHeading(string strTitle, byte cLevel);
    protected abstract void AddSimpleTable(List<XmlParameter> parameters);
    protected abstract void AddTable(XmlParameterGroup parameterGroup);
    protected abstract void AddMatrix(XmlParameterGroup firstParametersGroup, List<MatrixContent> contents);

    #region subclasses

    protected class MatrixContent
    {
      /// <summary>
      /// Each column is one subgroup: its name heads the column and Parameters holds its flattened
      /// parameters.
      /// </summary>
      public MatrixContent(string strName) => ColumnName = strName;
      public string ColumnName { get; }
      public List<XmlParameter> Parameters { get; } = new List<XmlParameter>();
    }

    #endregion
  }
}
