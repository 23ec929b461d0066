/*
 * Applies the wizard's alignment and format choices, plus default growth and padding, to report
 * text boxes. It can also copy those style values into a fresh text box. Every method does nothing
 * on a null text box except CloneTextBox, which returns a new empty one.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TextBoxStyleApplier
	{
		/// <summary>
		/// This overload translates the enum pair through StyleExpressionFormatter and then
		/// delegates to the string overload.
		/// </summary>
		internal static void ApplyStylesToTextBox(
			(GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.AlignmentType alignmentType, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns.FormatType formatType) stylesValues, PageReportModel.TextBox textBox)
		{
			if (textBox == null)
			{
				return;
			}

			string align = StyleExpressionFormatter.CreateAlignmentExpression(stylesValues.alignmentType);
			string formatExpression = StyleExpressionFormatter.CreateFormatExpression(stylesValues.formatType);
			ApplyStylesToTextBox(align, formatExpression, textBox);
		}

		internal static void ApplyStylesToTextBox(string align, string formatExpression, PageReportModel.TextBox textBox)
		{
			if (textBox == null)
			{
				return;
			}

			// Empty strings from unmapped choices are written here as-is.
			textBox.Style.TextAlign = align;
			textBox.Style.Format = formatExpression;
		}

		internal static void SetDefaultStyleToTextBox(PageReportModel.TextBox textBox)
		{
			if (textBox == null)
			{
				return;
			}

			textBox.CanGrow = ReportDefaults.TextBoxCanGrow;
			// Style is created when missing so that the padding assignments below have a target.
			if (textBox.Style == null)
				textBox.Style = new PageReportModel.Style();

			textBox.Style.PaddingBottom = ReportDefaults.TextBoxPadding;
			textBox.Style.PaddingLeft = ReportDefaults.TextBoxPadding;
			textBox.Style.PaddingRight = ReportDefaults.TextBoxPadding;
			textBox.Style.PaddingTop = ReportDefaults.TextBoxPadding;
		}

		internal static PageReportModel.TextBox CloneTextBox(PageReportModel.TextBox textBox)
		{
			if (textBox == null)
			{
				return new PageReportModel.TextBox();
			}

			// Only the value, growth, alignment, format and four paddings are copied; name and all
			// other settings stay at new-instance defaults. The nested Style initializer assigns
			// into the Style the new TextBox already holds rather than creating one.
			return new PageReportModel.TextBox()
			{
				Value = textBox.Value,
				CanGrow = textBox.CanGrow,
				Style =
				{
					TextAlign = textBox.Style.TextAlign,
					Format = textBox.Style.Format,
					PaddingTop = textBox.Style.PaddingTop,
					PaddingBottom = textBox.Style.PaddingBottom,
					PaddingLeft = textBox.Style.PaddingLeft,
					PaddingRight = textBox.Style.PaddingRight
				}
			};
		}
	}
}
