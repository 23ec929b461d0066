/*
 * Pulls a readable message out of an error string that embeds a JSON body. It takes the text from
 * the first '{' to the last '}', parses it with System.Text.Json and returns the value at
 * error.innererror.message. Both public methods use GetJsonRangeIndexes, so ContainsJsonError is
 * true exactly when FormatError would try to parse. Any failure falls back to the input or to the
 * raw JSON slice.
 */
using System;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	static class JsonErrorMessageParser
	{
		internal static string FormatError(string sourceErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(sourceErrorMessage))
			{
				return sourceErrorMessage;
			}

			var (serverSideErrorBegin, serverSideErrorEnd) = GetJsonRangeIndexes(sourceErrorMessage);

			// Check that the range is valid
			if (serverSideErrorBegin < 0 || serverSideErrorEnd <= serverSideErrorBegin)
			{
				return sourceErrorMessage;
			}

			// Takes only the json part of the message
			var serverError = sourceErrorMessage.Substring(serverSideErrorBegin, serverSideErrorEnd - serverSideErrorBegin + 1);
			return GetMessageTextFromJson(serverError);
		}

		internal static bool ContainsJsonError(string sourceErrorMessage)
		{
			if (string.IsNullOrWhiteSpace(sourceErrorMessage))
			{
				return false;
			}

			var (serverSideErrorBegin, serverSideErrorEnd) = GetJsonRangeIndexes(sourceErrorMessage);

			return serverSideErrorBegin >= 0 && serverSideErrorEnd > serverSideErrorBegin;
		}

		/// <summary>
		/// Defines the start and end range of the json error.
		/// </summary>
		/// <param name="sourceErrorMessage"></param>
		/// <returns></returns>
		private static (int, int) GetJsonRangeIndexes(string sourceErrorMessage)
		{
			// Taking the first '{' and the last '}' keeps nested objects inside the range. Other
			// braces in the surrounding text would widen the range, and the parse below would then
			// fall back to the slice.
			var serverSideErrorBegin = sourceErrorMessage.IndexOf('{');
			var serverSideErrorEnd = sourceErrorMessage.LastIndexOf('}');
			return (serverSideErrorBegin, serverSideErrorEnd);
		}

		private static string GetMessageTextFromJson(string json)
		{
			var message = json;

			try
			{
				using var document = System.Text.Json.JsonDocument.Parse(json);

				message = document.RootElement
							.GetProperty("error")
							.GetProperty("innererror")
							.GetProperty("message")
							.GetString();

				if (string.IsNullOrWhiteSpace(message))
				{
					return json;
				}
			}
			catch
			{
				return json;
			}

			return message;
		}
	}
}
