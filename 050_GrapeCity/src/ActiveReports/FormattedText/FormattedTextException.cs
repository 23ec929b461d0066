using System;
using System.Xml;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.FormattedText
{
	/// <summary>
	/// Represents the exceptions that occurs during formatted text parsing.
	/// </summary>
	[Serializable]
	public class FormattedTextException : XmlException
	{
		internal static string ErrorMessage;

		static FormattedTextException()
		{
			// The default message comes from resources; SpecifyErrorMessage can replace it for
			// every later instance.
			ErrorMessage = Resources.sam;
		}

        /// <summary>
        /// Specifies the message for formatted text parsing exception.
        /// </summary>
		public static void SpecifyErrorMessage(string errorMessage)
		{
			// Null, empty or whitespace input is ignored and the current message is kept.
			if (!String.IsNullOrWhiteSpace(errorMessage))
				ErrorMessage = errorMessage;
		}

		internal FormattedTextException()
		{ }

		internal FormattedTextException(Exception e) : base(e.Message, e)
		{ }

		/// <summary>
		/// Gets a message that describes the exception.
		/// </summary>
		public override string Message
		{
			get { return ErrorMessage; }
		}
	}
}
