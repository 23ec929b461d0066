/*
 * Runs OCR analysis of a report image through an injected analyzer and turns the outcome into a
 * result record carrying a success flag, the OCR result and an error message for display. Each run
 * moves the status to InProgress and then to Success or Failed. RecognitionStatusChanged is raised
 * only when the status actually changes. CancelRecognition cancels the token of the latest run,
 * and a cancelled run reports failure without an error message, while a timeout does get one.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer
{
	internal record ReportFromImageRecognizerResult(bool IsSuccess, ReportImageOcrResult? ReportImageOcrResult, ErrorMessage? ErrorMessage);

	internal class ReportFromImageRecognizer : IReportFromImageRecognizer
	{
		private readonly IOcrReportImageAnalyzer _ocrReportImageAnalyzer;

		public ReportFromImageRecognizer(IOcrReportImageAnalyzer ocrReportImageAnalyzer)
		{
			_ocrReportImageAnalyzer = ocrReportImageAnalyzer;
		}

		public event Action<RecognitionStatus>? RecognitionStatusChanged;

		private RecognitionStatus _recognitionStatus;
		public RecognitionStatus CurrentRecognitionStatus => _recognitionStatus;

		private CancellationTokenSource? _cancellationTokenSource;

		public async Task<ReportFromImageRecognizerResult> RecognizeReportFromImage(Stream stream)
		{
			// Each call replaces the token source, so CancelRecognition affects only the most
			// recent run.
			_cancellationTokenSource = new CancellationTokenSource();
			return await RecognizeReportFromImage(stream, _cancellationTokenSource.Token);
		}

		private async Task<ReportFromImageRecognizerResult> RecognizeReportFromImage(Stream stream, CancellationToken cancellationToken)
		{
			ErrorMessage? errorMessage = null;

			ReportImageOcrResult? ocrResult = null;
			var isSuccess = true;
			try
			{
				InvokeRecognitionStatusChanged(RecognitionStatus.InProgress);

				// A run cancelled before analysis starts fails with no OCR result and no error
				// message.
				if (cancellationToken.IsCancellationRequested)
				{
					InvokeRecognitionStatusChanged(RecognitionStatus.Failed);
					return new ReportFromImageRecognizerResult(false, null, null);
				}
				ocrResult = await _ocrReportImageAnalyzer.AnalyzeReportImage(stream, cancellationToken);
			}
			catch (TaskCanceledException)
			{
				isSuccess = false;
				ocrResult = null;
				// If our own token was cancelled, the failure comes from the user and is shown
				// without a message. Any other TaskCanceledException is reported as a timeout.
				errorMessage = cancellationToken.IsCancellationRequested
					? null
					: new ErrorMessage(
					DataBindingWizardResources.ReportFromImageErrorTitle,
					DataBindingWizardResources.ReportFromImageTimeoutMessage,
					DataBindingWizardResources.ReportFromImageTimeoutDetails);
			}
			catch (Exception exception)
			{
				isSuccess = false;
				ocrResult = null;
				errorMessage = CreateErrorMessage(exception);
			}

			// Success requires both that no exception occurred and that no error message was
			// produced.
			if (errorMessage is null && isSuccess)
			{
				InvokeRecognitionStatusChanged(RecognitionStatus.Success);
			}
			else
			{
				InvokeRecognitionStatusChanged(RecognitionStatus.Failed);
			}

			return new ReportFromImageRecognizerResult(isSuccess, ocrResult, errorMessage);

		}
		/// <summary>
		/// The exception text is reformatted when it holds JSON error content, and it becomes the
		/// details part of a message titled as a document-analysis error.
		/// </summary>
		private ErrorMessage CreateErrorMessage(Exception exception)
		{
			var message = exception.Message;

			if (ReportImageAnalyzerErrorFormatter.ContainsJsonError(message))
			{
				message = ReportImageAnalyzerErrorFormatter.FormatError(message);
			}

			return new ErrorMessage(
				DataBindingWizardResources.ReportFromImageErrorTitle,
				DataBindingWizardResources.ReportFromImageAnalyzeDocumentError,
				message);
		}

		private void InvokeRecognitionStatusChanged(RecognitionStatus status)
		{
			// Repeating the same status is ignored, so subscribers see each transition once.
			if (_recognitionStatus == status)
			{
				return;
			}

			_recognitionStatus = status;
			RecognitionStatusChanged?.Invoke(_recognitionStatus);
		}

		public void CancelRecognition()
		{
			if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
			{
				_cancellationTokenSource.Cancel();
			}
		}
	}
}
