/*
 * Reports a bad era configuration, keeping a failure code and the offending values in the
 * exception's Data dictionary. Each static factory method builds one kind of failure. It stores
 * the code as its enum name under "ErrorCode", adds context entries such as "Value", "Era" or
 * "Era1"/"Era2", and writes a matching message.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Rendering
{
	[Serializable]
	public sealed class EraConfigurationException : Exception
	{
		public enum ErrorCodes
		{
			ValueNotMatchPattern = 0,
			InvalidStartDateFormat,
			EmptyShortcutKey,
			DuplicateStartDates
		}

		/// <summary>
		/// Parses the stored enum name back into a code; only instances built by the static
		/// factories set the "ErrorCode" entry this reads.
		/// </summary>
		public ErrorCodes ErrorCode
		{
			get
			{
				return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public EraConfigurationException()
			: base()
		{ }

		private EraConfigurationException(ErrorCodes code, string message)
			: base(message)
		{
			Data["ErrorCode"] = code.ToString();
		}

		/// <summary>
		/// Serialization constructor; the Data entries travel with the base exception state.
		/// </summary>
		protected EraConfigurationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ }

		public static EraConfigurationException ValueNotMatchPattern(string value)
		{
			return new EraConfigurationException(ErrorCodes.ValueNotMatchPattern, $"The value '{value}' attribute must match the pattern.")
			{
				Data = { ["Value"] = value }
			};
		}

		public static EraConfigurationException InvalidStartDateFormat()
		{
			return new EraConfigurationException(ErrorCodes.InvalidStartDateFormat, "The start date value within the value attribute has an incorrect format. It must be 'yyyy MM dd'.");
		}

		public static EraConfigurationException EmptyShortcutKey(string era)
		{
			return new EraConfigurationException(ErrorCodes.EmptyShortcutKey, $"The shortcut key should not be empty in '{era}'.")
			{
				Data = { ["Era"] = era }
			};
		}

		public static EraConfigurationException DuplicateStartDates(string era1, string era2)
		{
			return new EraConfigurationException(ErrorCodes.DuplicateStartDates, $"Two eras, '{era1}' and '{era2}' have the same start date.")
			{
				Data = { ["Era1"] = era1, ["Era2"] = era2 }
			};
		}
	}
}
