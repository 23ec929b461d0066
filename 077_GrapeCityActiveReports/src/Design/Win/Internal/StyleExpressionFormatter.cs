/*
 * Translates wizard format and alignment choices into the strings stored on a text box style.
 * Unmapped values give an empty string, which TextBoxStyleApplier writes through unchanged.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class StyleExpressionFormatter
	{
		/// <summary>
		/// These are .NET standard format strings: "g15" is general with up to 15 significant
		/// digits, "D" is a long date, "c2" is currency with 2 decimals, "n2" is a number with
		/// group separators and 2 decimals, and "p2" is a percent with 2 decimals after multiplying
		/// by 100.
		/// </summary>
		internal static string CreateFormatExpression(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType type)
		{
			switch (type)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.General:
					return "g15";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.Date:
					return "D";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.Currency:
					return "c2";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.Number:
					return "n2";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType.Percent:
					return "p2";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// The returned names match the enum member names one-to-one.
		/// </summary>
		internal static string CreateAlignmentExpression(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType type)
		{
			switch (type)
			{
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType.Right:
					return "Right";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType.Left:
					return "Left";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType.Justify:
					return "Justify";
				case GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType.Center:
					return "Center";
				default:
					return string.Empty;
			}
		}
	}
}
