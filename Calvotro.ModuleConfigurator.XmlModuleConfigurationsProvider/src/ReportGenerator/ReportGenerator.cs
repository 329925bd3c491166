/*
 * Starts PDF report generation on a background task and returns a state object at once so the
 * caller can follow progress and the outcome. Generate first runs CountCharacters on the
 * configuration's parameter group and report groups, then hands the module name, module number and
 * groups to a PdfReport inside Task.Factory.StartNew. ReportGenerateState raises StateChanged
 * whenever one of its flags or its progress changes. Its Cancel and ShowResult methods call
 * actions that Generate attaches: cancelling marks the PdfReport as cancelled, and showing the
 * result writes the finished PDF to the constructor's path and opens it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Entities;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.ReportGenerator
{
    /// <summary>
    /// Handlers of StateChanged run on whichever thread sets a property, which here is usually the
    /// generation task.
    /// </summary>
    public class ReportGenerateState : IReportGenerateState
    {
        #region private fields
        private bool isCanceled;
        private bool isError;
        private bool isSuccess;
        private int percentageProgress;
        #endregion

        #region public events

        public event Action<IReportGenerateState> StateChanged;

        #endregion


        #region internal events

        /// <summary>
        /// Generate subscribes to these events so the public methods can reach the running report.
        /// </summary>
        internal event Action CancelEvent;

        internal event Action ShowResultEvent;

        #endregion

        #region public methods
        public void Cancel()
        {
            // With no subscriber, as happens when the configuration is not a ModuleConfiguration,
            // cancelling does nothing.
            if (CancelEvent != null)
                CancelEvent();
        }

        public void ShowResult()
        {
            // Nothing is subscribed until generation succeeds, so calling ShowResult earlier does
            // nothing.
            if (ShowResultEvent != null)
                ShowResultEvent();
        }

        #endregion

        #region public properties
        public bool IsSuccess
        {
            get { return isSuccess; }
            set
            {
                isSuccess = value;
                OnStateChanged();
            }
        }

        public int PercentageProgress
        {
            get { return percentageProgress; } set
            {
                percentageProgress = value;
                OnStateChanged();
            }
        }

        public bool IsCanceled
        {
            get { return isCanceled; }
            set
            {
                isCanceled = value;
                OnStateChanged();
            }
        }

        public bool IsError
        {
            get { return isError; }
            set
            {
                isError = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Unlike the flags, ErrorMessage raises no StateChanged, so it is set before IsError to be
        /// visible when the handlers run.
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }

        #endregion

        #region private methods

        private void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this);
        }

        #endregion
    }

    public class ReportGenerator : IReportGenerator
    {
        #region private fields
        private readonly string path;
        #endregion

        #region constructor
        public ReportGenerator(string path)
        {
            // The path is where ShowResult writes the PDF file.
            this.path = path;
        }
        #endregion

        #region public methods

        public IReportGenerateState Generate(IModuleLayout configuration, IEnumerable<IParameterGroup> groups)
        {
            var state = new ReportGenerateState();

            try
            {
                // For any other layout type, the returned state keeps all its flags false and no
                // task is started.
                var xmlConfig = configuration as ModuleConfiguration;

                if (xmlConfig != null)
                {
                    XmlConfigurationsProvider.CountCharacters(xmlConfig.InternalParameterGroup);

                    foreach (var internalReportParameter in xmlConfig.InternalReportGroups)
                    {
                        XmlConfigurationsProvider.CountCharacters(internalReportParameter);
                    }

                    var pdfGenerator = new PdfReport();

                    // Subscribed before the task starts, so a cancel right after Generate is kept.
                    state.CancelEvent += () => pdfGenerator.IsCanceled = true;

                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            MemoryStream stream = null;

                            string moduleNumber = null;
                            // moduleNumber stays null when there is no number parameter or it has
                            // no value; a value whose text is empty becomes "не определена".
                            if (xmlConfig.ModuleNumberParameter?.CurrentValue != null)
                            {
                                moduleNumber = xmlConfig.ModuleNumberParameter.CurrentValue.ToString();
                                moduleNumber = !string.IsNullOrEmpty(moduleNumber)
                                    ? moduleNumber
                                    : "не определена";
                            }

                            stream = pdfGenerator.GenerateReport(xmlConfig.ModuleInfo.Name,
                                moduleNumber,
                                groups.Select(x => x as XmlParameterGroup).ToList(),
                                (progress) => state.PercentageProgress = progress);

                            // The action is attached only after the PDF was produced, and each
                            // ShowResult call writes the file again.
                            state.ShowResultEvent += () =>
                                {
                                    if (stream != null)
                                    {
                                        // FileMode.Create replaces an existing file at the path.
                                        using (Stream stream2File = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                                        {
                                            stream.WriteTo(stream2File);
                                        }

                                        Process.Start(path);
                                    }
                                };
                        }
                        catch (OperationCanceledException)
                        {
                            // This catches the exception that PdfReport's Complete throws when the
                            // report was cancelled before saving.
                            state.IsCanceled = true;
                        }
                        catch (Exception e)
                        {
                            // The message is set before the flag so that handlers fired by IsError
                            // can read it.
                            state.ErrorMessage = e.Message;
                            state.IsError = true;
                        }

                        // Success is reported only when the report was neither canceled nor
                        // failed.
                        if (pdfGenerator.IsCanceled)
                        {
                            // A cancel that arrives after the PDF was saved still ends as
                            // cancelled rather than success, although ShowResult would still write
                            // the file. When the catch above already set the flag, StateChanged
                            // fires a second time.
                            state.IsCanceled = true;
                        }
                        else if (!state.IsError)
                        {
                            // Progress is set to 100 before IsSuccess, so handlers that see
                            // success also see full progress.
                            state.PercentageProgress = 100;
                            state.IsSuccess = true;
                        }
                    });
                }
            }
            catch (Exception e)
            {
                // This catches only failures in the synchronous part, such as those thrown by
                // CountCharacters or while starting the task.
                state.ErrorMessage = e.Message;
                state.IsError = true;
            }

            // The state is returned before the task finishes, so results arrive later through
            // StateChanged.
            return state;
        } 
        #endregion
    }
}
