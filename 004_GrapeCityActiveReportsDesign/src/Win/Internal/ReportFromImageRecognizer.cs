/*
 * Runs OCR analysis of a report image through an injected analyzer and wraps the outcome in a
 * record holding success, the OCR result and an optional wizard error. Each public recognition
 * call creates a fresh cancellation source, which CancelRecognition later cancels. A cancellation
 * requested through that token yields no error, while any other task cancellation is reported as a
 * timeout. Status moves to InProgress and then to Success or Failed, and listeners hear only
 * actual changes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal record ReportFromImageRecognizerResult(
        bool IsSuccess,
        ReportImageOcrResult? ReportImageOcrResult,
        WizardManager.StepError? ErrorMessage
    );

    /// <summary>
    /// Provides methods for recognizing Report from Image.
    /// </summary>
    internal class ReportFromImageRecognizer : IImageReportRecognizer
    {
        private IOcrReportImageAnalyzer _ocrReportImageAnalyzer;

        private RecognitionStatus _recognitionStatus;

        private CancellationTokenSource _cancellationTokenSource;

        public ReportFromImageRecognizer(IOcrReportImageAnalyzer ocrReportImageAnalyzer)
        {
            _ocrReportImageAnalyzer = ocrReportImageAnalyzer;
        }

        public RecognitionStatus CurrentRecognitionStatus => _recognitionStatus;

        public event Action<RecognitionStatus> RecognitionStatusChanged;

        /// <summary>
        /// Recognizes report from source image.
        /// </summary>
        public async Task<ReportFromImageRecognizerResult> RecognizeReportFromImage(Stream stream)
        {
            // This replaces any earlier source, so CancelRecognition affects only the most recent
            // call.
            _cancellationTokenSource = new CancellationTokenSource();

            return await RecognizeReportFromImage(stream, _cancellationTokenSource.Token);
        }

        private async Task<ReportFromImageRecognizerResult> RecognizeReportFromImage(Stream stream, CancellationToken cancellationToken)
        {
            ReportImageOcrResult reportImageOcrResult = null;

            WizardManager.StepError errorMessage = null;

            bool isSuccess = false;

            try
            {
                InvokeRecognitionStatusChanged(RecognitionStatus.InProgress);

                if (cancellationToken.IsCancellationRequested)
                {
                    return new ReportFromImageRecognizerResult(false, null, null);
                }

                reportImageOcrResult = await _ocrReportImageAnalyzer.AnalyzeReportImage(stream, cancellationToken);

                isSuccess = true;
            }
            catch (TaskCanceledException)
            {
                // If this call's token was cancelled, the run was stopped on request and no error
                // is produced. Otherwise the cancellation came from elsewhere and is reported as a
                // timeout. isSuccess stays false either way.
                errorMessage = cancellationToken.IsCancellationRequested ? null : new WizardManager.StepError(
                    DataBindingWizardResources.ReportFromImageErrorTitle,
                    DataBindingWizardResources.ReportFromImageTimeoutMessage,
                    DataBindingWizardResources.ReportFromImageTimeoutDetails);
            }
            catch (Exception exception)
            {
                errorMessage = CreateErrorMessage(exception);
            }

            // A requested cancellation has no error but isSuccess is false, so it still reports
            // Failed.
            if (errorMessage == null && isSuccess)
            {
                InvokeRecognitionStatusChanged(RecognitionStatus.Success);
            }
            else
            {
                InvokeRecognitionStatusChanged(RecognitionStatus.Failed);
            }

            return new ReportFromImageRecognizerResult(isSuccess, reportImageOcrResult, errorMessage);
        }

        /// <summary>
        /// Uses the exception message as the details, reformatted when JsonErrorMessageParser finds
        /// a JSON error inside it.
        /// </summary>
        private WizardManager.StepError CreateErrorMessage(Exception exception)
        {
            var text = exception.Message;

            if (JsonErrorMessageParser.ContainsJsonError(text))
            {
                text = JsonErrorMessageParser.FormatError(text);
            }

            return new WizardManager.StepError(
                DataBindingWizardResources.ReportFromImageErrorTitle,
                DataBindingWizardResources.ReportFromImageAnalyzeDocumentError,
                text);
        }

        /// <summary>
        /// The event is raised only when the status changes. Repeated failed runs still notify,
        /// because each run passes through InProgress first.
        /// </summary>
        private void InvokeRecognitionStatusChanged(RecognitionStatus status)
        {
            if (_recognitionStatus == status)
            {
                return;
            }

            _recognitionStatus = status;

            RecognitionStatusChanged?.Invoke(_recognitionStatus);
        }

        /// <summary>
        /// Does nothing before the first recognition call or after cancellation has already been
        /// requested.
        /// </summary>
        public void CancelRecognition()
        {
            if (_cancellationTokenSource is not null)
            {
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    _cancellationTokenSource.Cancel();
                }
            }
        }
    }
}
