using System;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.FormattedText;
using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;

[Serializable]
public class FormattedTextException : XmlException {
	/// <summary>
	/// This is shared by the whole process, so setting it affects every report.
	/// </summary>
	internal static string ErrorMessage;

	static FormattedTextException() {
		ErrorMessage = Resources.HtmlBodyNodeNotFound;
	}

	/// <summary>
	/// Specifies a custom message displayed when the document cannot be parsed. The specified message is displayed either instead of an exception message,
	/// or instead of any HTML content passed to the HTML DOM parser when the ActiveReports HTML formatting option is enabled and the document cannot be 
	/// processed.
	/// </summary>
	/// <param name="errorMessage">Message displayed when the document cannot be parsed.</param>
	public static void SpecifyErrorMessage(string errorMessage) {
		// Null, empty or whitespace input is ignored and the current message is kept.
		if (!string.IsNullOrWhiteSpace(errorMessage)) {
			ErrorMessage = errorMessage;
		}
	}

	internal FormattedTextException() { }

	internal FormattedTextException(Exception e) : base(e.Message, e) { }

	/// <summary>
	/// The message is always the shared text, whatever message or inner exception was passed in.
	/// </summary>
	public override string Message => ErrorMessage;
}
