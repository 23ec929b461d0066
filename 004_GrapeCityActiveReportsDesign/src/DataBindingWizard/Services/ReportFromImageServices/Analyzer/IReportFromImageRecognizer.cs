using System;
using System.IO;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer
{
	/// <summary>
	/// Turns an image of a report into a report definition, reporting progress through status
	/// changes.
	/// </summary>
	internal interface IReportFromImageRecognizer
	{
		RecognitionStatus CurrentRecognitionStatus { get; }

		/// <summary>
		/// Raised on each change of CurrentRecognitionStatus.
		/// </summary>
		event Action<RecognitionStatus> RecognitionStatusChanged;

		/// <summary>
		/// To recognize report from image.
		/// </summary>
		/// <param name="imageStream">Image stream.</param>
		Task<ReportFromImageRecognizerResult> RecognizeReportFromImage(Stream imageStream);

		/// <summary>
		/// To cancel the recognition.
		/// </summary>
		void CancelRecognition();
	}
}
