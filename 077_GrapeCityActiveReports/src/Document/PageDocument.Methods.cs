/*
 * Saves a document's processed data, current parameter values, report template and evaluation
 * message to a snapshot stream, and rebuilds a document from such a stream. The Data property
 * reads the data held by the lazily created ReportProcessor; assigning it replaces the processor
 * with one seeded from a snapshot, which LoadSnapshot and GetIsEmpty both rely on.
 * GetRenderableReport runs the processor, passes it the click history stored by ApplyInteractivity
 * unless reevaluating, and turns processing failures into PageDocumentException or
 * ReportException. The Printer property builds one Printer per document on first use, and
 * ResetPrinter discards it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Expressions.Remote.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.IO;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rendering;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Core.Data;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Exceptions;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Extensibility.Rendering.Data;
using GrapeCity.ActiveReports.Extensibility.Rendering.Image;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Globalization;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.JpCalendar;
using GrapeCity.ActiveReports.Rdl.Flow.Consistency;
using GrapeCity.ActiveReports.ReportsCore;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.FlowReports;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map.TileProviders;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Map;
using GrapeCity.ActiveReports.ReportsCore.Utility;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Document
{
    public partial class PageDocument
    {
        #region Data management

        /// <summary>
        /// Gets or sets the report snapshot.
        /// </summary>
        internal ReportSnapshot Data
        {
            get
            {
                // Reading Data creates the processor on first access through the ReportProcessor
                // getter; a null result is treated by SaveSnapshot and GetIsEmpty as a report that
                // has not run yet.
                return ReportProcessor.Data;
            }
            private set
            {
                // Assigning a snapshot discards the current processor and builds a new one seeded
                // with it, which also rebuilds DataTreeBuilderConfig and the custom code provider.
                _reportProcessor = CreateReportProcessor(value);
            }
        }

        public void ApplyInteractivity(InteractiveActions actions)
        {
            // The stored actions are read by the next GetRenderableReport call, which takes their
            // ClickHistory and clears it.
            _interactiveActions = actions;
        }

        /// <summary>
        /// Saves binary snapshot to the specified file.
        /// </summary>
        /// <param name="snapshotFile"></param>
        /// <param name="isInteractive">Saved snapshot defines interactive actions </param>
        public void SaveSnapshot(FileInfo snapshotFile, bool isInteractive = false)
        {
            // FileInfo.Create truncates an existing file; the stream is closed whether the stream
            // overload returns or throws.
            using (var snapshotStream = snapshotFile.Create())
            {
                SaveSnapshot(snapshotStream, isInteractive);
            }
        }

        /// <summary>
        /// Saves binary snapshot to the specified stream.
        /// </summary>
        /// <param name="snapshotStream"></param>
        /// <param name="isInteractive">Saved snapshot defines interactive actions </param>
        public void SaveSnapshot(Stream snapshotStream, bool isInteractive = false)
        {
            if (snapshotStream == null)
            {
                throw new ArgumentNullException(nameof(snapshotStream));
            }

            ReportSnapshot snapshot = Data;
            // When parameters exist, a new snapshot carries only the processed data plus the
            // current parameter values keyed by name, and parameters whose Values is null are left
            // out. For example, a parameter "Year" holding two values becomes one entry "Year"
            // with two label/value pairs.
            if (Data != null && Parameters != null && Parameters.Count != 0)
            {
                var parameters = Parameters.Where(a => a.Values != null).ToDictionary(
                    a => a.Name,
                    a => a.Values.Cast<ParameterValue>().Select(b => new ReportParameterInfo<object>(b.Label, b.Value)).ToList()
                );

                snapshot = new ReportSnapshot(Data.Data, null, null, null, null, parameters, null);
            }

            // Null here means the processor holds no data and the branch above was skipped.
            if (snapshot == null)
            {
                throw new InvalidOperationException("Call to SaveSnapshot before Run");
            }

            // The template and evaluation message are attached after both branches, so every saved
            // snapshot carries them; LoadSnapshot reads them back from Template and
            // EvaluationMessage.
            snapshot = snapshot.UpdateReportTemplate(_pageReport.Report, _pageReport.ResourceLocator)
                .UpdateEvalMessage(_evaluationMessage);

            try
            {
                snapshot.Save(snapshotStream, isInteractive);
            }
            catch (Exception e)
            {
                // Only a ReportException or FormatException wrapped one level deep is unwrapped;
                // any other failure is rethrown unchanged.
                if (e.InnerException != null)
                {
                    if (e.InnerException is ReportException || e.InnerException is FormatException)
                    {
                        throw e.InnerException;
                    }
                }
                throw;
            }
        }

        internal void SetEvaluationMessage(string message)
        {
            // The message is recorded only at the Professional license level and only once, so
            // later calls keep the first message.
            if (this.PageReport.LicenseLevel != LicenseLevel.Professional || _evaluationMessage != null)
            {
                return;
            }

            if (string.IsNullOrEmpty(_evaluationMessage))
            {
                _evaluationMessage = message;
            }
        }

        /// <summary>
        /// Loads the specified binary snapshot.
        /// </summary>
        /// <param name="snapshotFile">The file of the binary snapshot.</param>
        /// <returns>Loaded PageDocument of the snapshot.</returns>
        public static PageDocument LoadSnapshot(FileInfo snapshotFile)
        {
            // The stream is opened read-only and closed after the document is built, since the
            // snapshot has been read into memory by then.
            using (var snapshotStream = snapshotFile.OpenRead())
            {
                return LoadSnapshot(snapshotStream);
            }
        }

        /// <summary>
        /// Loads the specified binary snapshot.
        /// </summary>
        /// <param name="snapshotStream">The stream of the binary snapshot.</param>
        /// <param name="resourceLocator">Resource locator for loaded PageReport.</param>
        /// <returns>Loaded PageDocument of the snapshot.</returns>
        public static PageDocument LoadSnapshot(Stream snapshotStream, ResourceLocator resourceLocator = null)
        {
            if (snapshotStream == null)
            {
                throw new ArgumentNullException(nameof(snapshotStream));
            }

            // The template is parsed into a new PageReport before the snapshot is checked, so an
            // invalid snapshot fails with a plain Exception only after loading succeeds.
            var snapshot = ReportSnapshot.Load(snapshotStream);
            var report = new PageReport();

            // A null locator leaves the PageReport's own resource locator in place.
            if (resourceLocator != null)
            {
                report.ResourceLocator = resourceLocator;
            }

            using (StringReader reader = new StringReader(snapshot.Template))
            {
                report.Load(reader);
            }

            if (!snapshot.Verify())
            {
                throw new Exception("Invalid snapshot");
            }

            // The Data setter builds a processor from the snapshot; _evaluationMessage is assigned
            // afterwards, and the processor's message callback reads that field whenever it runs.
            var pageDocument = new PageDocument(report) { Data = snapshot, _evaluationMessage = snapshot.EvaluationMessage};

            if (snapshot.Parameters != null)
            {
                foreach (var kp in snapshot.Parameters)
                {
                    var parameterName = kp.Key;
                    var values = kp.Value;
                    // Parameters come from the new processor; snapshot entries with no matching
                    // parameter are skipped, and stored values are appended to whatever the
                    // parameter already holds.
                    var parameter = pageDocument.Parameters[parameterName];
                    if (parameter != null)
                    {
                        foreach (var val in values)
                        {
                            // ToObject turns each stored value back into a plain object for
                            // ParameterValue.
                            parameter.Values.Add(new ParameterValue { Label = val.Label, Value = val.Value.ToObject() });
                        }
                    }
                }
            }

            return pageDocument;
        }

        /// <summary>
        /// Occurs after a record from the database has been processed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CancelEventHandler RecordProcessed;

        /// <summary>
        /// For fixed page reports the data is fetched again on each call and wrapped in a new
        /// snapshot that keeps the earlier evaluation message and signature, which also rebuilds
        /// the processor through the Data setter. Other reports depend on data from an earlier run.
        /// </summary>
        private bool GetIsEmpty()
        {
            if (PageReport.Report.IsFixedPageReport)
            {
                Data = new ReportSnapshot(
                    ReportDataFetcher.FetchData(PageReport, true, GetDataProvidersFactory()),
                    null,
                    null,
                    Data?.EvaluationMessage,
                    Data?.Signature,
                    null,
                    null);
            }

            if (Data == null)
            {
                throw new InvalidOperationException(CommonResources.RunMustBeCalledBefore);
            }

            // The report counts as empty when DataPresence finds no data in the processed result.
            return !DataPresence.HasData(Data.Data);
        }

        #endregion Data management

        #region Public methods

        /// <summary>
        /// Returns a value indicating whether current record is visible or not.
        /// </summary>
        /// <returns>True, if current record should be visible, otherwise - false.</returns>
        internal bool OnRecordProcessed()
        {
            // With no subscribers every record is visible; any subscriber can hide the record by
            // setting Cancel.
            bool result = true;
            if (RecordProcessed != null)
            {
                var arguments = new CancelEventArgs();
                RecordProcessed(this, arguments);
                result = arguments.Cancel == false;
            }

            return result;
        }

        internal IReport GetRenderableReport(bool reevaluate, bool forceParameterDataRefresh = false)
        {
            // Runs without cancellation.
            return GetRenderableReport(reevaluate, forceParameterDataRefresh, CancellationToken.None);
        }

        internal IReport GetRenderableReport(bool reevaluate, bool forceParameterDataRefresh, CancellationToken token)
        {
            try
            {
                // Cleared before processing so that only a custom code failure from this pass is
                // rethrown below.
                _codeException = null;
                // On reevaluation the click history is discarded; otherwise it is handed to the
                // processor. In both cases it is cleared so it is applied at most once.
                var checkedActionsKeys = reevaluate
                    ? null
                    : _interactiveActions.ClickHistory;
                _interactiveActions.ClickHistory = null;
                // When configuration asks to skip validation, pre-validation is turned off on this
                // processor and stays off until the processor is replaced.
                if (Configuration.SettingsExtensions.GetSkipReportValidation(_pageReport.ConfigurationProvider))
                {
                    ReportProcessor.PreValidation = false;
                }

                var rep = ReportProcessor.Process(reevaluate, forceParameterDataRefresh, token, false, checkedActionsKeys);
                // Set by the Code context provider in CreateReportProcessor when building the
                // custom code fails.
                if (_codeException != null)
                {
                    // throw code exceptions generated inside of Custom Code directly
                    throw _codeException;
                }

                return rep;
            }
            catch (ValidationReportException e)
            {
                throw PageDocumentException.ValidationReportException(e);
            }
            catch (DataBuilderException e)
            {
                throw PageDocumentException.DataBuilderException(e);
            }
            catch (DataBindingException e)
            {
                throw PageDocumentException.DataBindingFailed(e);
            }
            catch (DataException e)
            {
                throw PageDocumentException.InvalidDataException(e);
            }
            catch (DataProcessingException e)
            {
                throw PageDocumentException.DataProcessingException(e);
            }
            catch (ReportParameterException e)
            {
                throw PageDocumentException.ReportParameterException(e);
            }
            catch (ReportException)
            {
                // A ReportException not matched by an earlier clause passes through unchanged
                // rather than reaching the final handler as an unexpected error.
                throw;
            }
            catch (FormatException e)
            {
                // Format errors keep their own message as the base text, and evaluation details
                // are appended when present.
                throw new ReportException(BuildErrorMessage(e, e.Message), e)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
            catch (InvalidVariantOperationException e)
            {
                // Variant operation errors start from the generic evaluation failure text instead
                // of their own message.
                throw new ReportException(BuildErrorMessage(e), e)
                {
                    ErrorCode = ReportProcessingError.InternalError
                };
            }
            catch (Exception ex)
            {
                // Anything else is wrapped as an unexpected error, with the original kept as the
                // cause.
                throw PageDocumentException.UnexpectedError(ex);
            }
        }

        private string BuildErrorMessage(Exception baseException, string baseMessage = null)
        {
            // Without OperationName or Operands in the exception's Data, the original message is
            // returned as is.
            if (!(baseException.Data.Contains("OperationName") || baseException.Data.Contains("Operands")))
            {
                return baseException.Message;
            }

            // The message starts from baseMessage when given, otherwise from the generic failure
            // text, and details are appended with a leading space.
            StringBuilder messageBuilder = new StringBuilder(
                baseMessage ?? CommonResources.EvaluationOperationFailureMessage
            );

            if (baseException.Data.Contains("OperationName"))
            {
                messageBuilder.Append(
                    string.Format(" {0}: {1}.", CommonResources.EvaluationOperationName,
                        baseException.Data["OperationName"]));
            }
            if (baseException.Data.Contains("Operands"))
            {
                // Operands stored as any other list type are skipped; each listed operand is
                // printed as its value followed by its type in parentheses, joined by commas, and
                // the section ends with a period.
                var operands = baseException.Data["Operands"] as IList<Enterprise.Data.Expressions.Evaluation.Variant>;
                if (operands != null)
                {
                    messageBuilder.Append(" " + CommonResources.EvaluationOperationParameters + ": ");
                    messageBuilder.Append(string.Join(", ", operands.Select(e => string.Format("{0} ({1})", e, e.Type))));
                    messageBuilder.Append(".");
                }
            }

            return messageBuilder.ToString();
        }

        /// <summary>
        /// Created on first use by the custom code builder and released by Dispose or the
        /// finalizer.
        /// </summary>
        private IAssemblyLoader AssemblyLoader => _assemblyLoader ?? (_assemblyLoader = new AssemblyLoader());

        internal DataTreeBuilderConfig DataTreeBuilderConfig { get; private set; }
        #endregion

        ~PageDocument()
        {
            // Disposal of the loader is handed to a thread-pool task instead of running on the
            // finalizer thread.
            if (_assemblyLoader != null)
            {
                Task.Run(() => { _assemblyLoader.Dispose(); });
            }
        }

        #region Printing

        /// <summary>
        /// Return <see cref="Printer"/> singleton instance associated with the current document.
        /// </summary>
        public Printer Printer
        {
            get
            {
                if (_printer != null)
                {
                    return _printer;
                }

                // A Windows printer is obtained only on Windows in a fully trusted app domain;
                // otherwise Printer gets null, and the report name, when set, becomes the document
                // name.
                IWinPrinter winPrinter = ReportHelpers.IsWindows && AppDomain.CurrentDomain.IsFullyTrusted ? WinCoreTools.GetWinPrinter(null, null, null) : null;
                _printer = new Printer(winPrinter);
                if (!string.IsNullOrEmpty(PageReport.ReportName))
                {
                    _printer.DocumentName = PageReport.ReportName;
                }

                return _printer;
            }
        }

        /// <summary>
        /// Replaces the <see cref="Printer"/> instance with a new one with default printer settings, keeping the printer name.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public void ResetPrinter()
        {
            // Only the printer name is kept; all other settings go back to defaults because the
            // getter builds a new instance.
            var name = _printer?.PrinterName ?? string.Empty;
            _printer = null;
            Printer.PrinterName = name; // the new printer instance is created if singleton is null
        }

        /// <summary>
        /// Occurs when printing is cancelled due to printer error.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintAbortedEventHandler PrintAborted;

        /// <summary>
        /// Raised during a print operation.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintProgressEventHandler PrintProgress;

        /// <summary>
        /// Occurs when an exception is thrown while printing.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public event PrintingThreadErrorEventHandler PrintingThreadErrorEvent;

        /// <summary>
        /// The default printing options the report will use when printing.
        /// </summary>
        [Obsolete("Can be removed in future versions, please pass settings to Print method instead.")]
        public PrintOptions PrintOptions { get; } = PrintOptions.CreateDefault();

        #endregion Printing
    }
}
