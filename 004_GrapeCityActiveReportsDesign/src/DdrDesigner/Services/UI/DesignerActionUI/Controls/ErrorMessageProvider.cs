/*
 * Turns an exception into the message text shown to the user in designer action controls. Report
 * definition exceptions with the length-unit or integer range codes become a formatted range
 * message from their Min and Max data. Length, boolean-expression and enum-argument exceptions map
 * to fixed resource strings, and the enum text has the exception's Values data appended. Anything
 * else falls back to the exception's own message.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using GrapeCity.ActiveReports.PageReportModel;

	internal class ErrorMessageProvider : IErrorMessageProvider
	{
		public string GetErrorMessage(Exception ex)
		{
			ReportDefinitionException report_definition_ex = ex as ReportDefinitionException;
			if (report_definition_ex != null)
			{
				// Only the two range codes get custom text; any other report definition code drops
				// out of the switch and ends at the generic fallback below.
				switch (report_definition_ex.ErrorCode)
				{
					case ReportDefinitionException.ErrorCodes.InvalidLengthUnitRange:
						return string.Format(Resources.CommonResources.InvalidLengthUnitRange, report_definition_ex.Data["Min"], report_definition_ex.Data["Max"]);
					case ReportDefinitionException.ErrorCodes.InvalidIntegerRange:
						return string.Format(Resources.CommonResources.InvalidIntegerRange, report_definition_ex.Data["Min"], report_definition_ex.Data["Max"]);
				}
			}
			else if (ex is InvalidLengthException)
			{
				return Resources.CommonResources.InvalidLengthUnit;
			}
			else if (ex is InvalidBooleanExpressionException)
			{
				return Resources.CommonResources.InvalidExpressionBoolean;
			}
			else if (ex is InvalidEnumArgumentException invalid_enum_ex)
			{
				var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator + " ";
				return Resources.CommonResources.InvalidExpressionEnumerator + string.Join(separator, invalid_enum_ex.Data["Values"]);
			}
			// Reached for unrecognized exception types and for report definition codes not handled
			// above.
			return ex.Message;
		}
	}
}
