/*
 * Extracts readable text from error messages that may embed a JSON body. Both entry points take
 * the span from the first '{' to the last '}'. ContainsJsonError only checks that such a span
 * exists. FormatError parses the span and returns error.innererror.message; it returns the JSON
 * span itself when that path is missing or blank, and the unchanged input when there is no span.
 */
using System.Text.Json;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal static class ReportImageAnalyzerErrorFormatter
	{
		internal static string FormatError(string sourceErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(sourceErrorMessage))
			{
				return sourceErrorMessage;
			}

			(int start, int end) = GetJsonRangeIndexes(sourceErrorMessage);

			if (start < 0 || end <= start)
			{
				return sourceErrorMessage;
			}

			return GetMessageTextFromJson(sourceErrorMessage.Substring(start, end - start + 1));
		}

		internal static bool ContainsJsonError(string sourceErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(sourceErrorMessage))
			{
				return false;
			}

			(int start, int end) = GetJsonRangeIndexes(sourceErrorMessage);
			return start >= 0 && end > start;
		}

		private static (int start, int end) GetJsonRangeIndexes(string sourceErrorMessage)
		{
			int startIndex = sourceErrorMessage.IndexOf('{');
			int endIndex = sourceErrorMessage.LastIndexOf('}');
			return (startIndex, endIndex);
		}

		/// <summary>
		/// JsonDocument.Parse sits outside the try, so a brace span that is not valid JSON throws
		/// to the caller.
		/// </summary>
		private static string GetMessageTextFromJson(string json)
		{
			using JsonDocument doc = JsonDocument.Parse(json);
			string errorMessageText = json;

			try
			{
				errorMessageText = doc.RootElement
					.GetProperty("error")
					.GetProperty("innererror")
					.GetProperty("message")
					.GetString();

				if (string.IsNullOrWhiteSpace(errorMessageText))
				{
					return json;
				}
			}
			catch
			{
				return json;
			}

			return errorMessageText;
		}
	}
}
