/*
 * Builds a FormattedText custom report item from a text box and its parsed paragraphs. It copies
 * the text box's layout, visibility and data-output properties, then writes each paragraph and its
 * text runs through one HtmlWriter and stores the finished markup as the last custom property,
 * "Html". While walking the runs, it also adds one custom property per distinct field name,
 * holding that field's expression.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	internal static class FormattedTextConverter
	{
		public static CustomReportItem ConvertToFormattedText(TextBox textbox, List<ParagraphSettings> paragraphs)
		{
			CustomReportItem result = new CustomReportItem();
			result.Type = "FormattedText";
			result.Visibility = textbox.Visibility;
			result.Bookmark = textbox.Bookmark;
			result.Label = textbox.Label;
			result.ToolTip = textbox.ToolTip;
			result.Top = textbox.Top;
			result.Left = textbox.Left;
			result.Width = textbox.Width;
			result.Height = textbox.Height;
			result.Name = textbox.Name;
			result.LayerName = textbox.LayerName;
			result.DataElementName = textbox.DataElementName;
			result.DataElementOutput = textbox.DataElementOutput;
			result.Style = textbox.Style;

			var builder = new HtmlWriter();
			builder.StartBody(textbox.Style);

			foreach (var paragraph in paragraphs)
			{
				builder.WriteParagraph(paragraph);
				foreach (var textRun in paragraph.TextRuns)
				{
					// Only the first run with a given FieldName adds a property, and later runs
					// with that name reuse it. A non-empty, non-inherited Format is folded into
					// the expression: for a field expression whose text is X with format C2, the
					// property text becomes X.ToString("C2").
					if (textRun.FieldExpression != null && !result.CustomProperties.Any(_ => _.Name == textRun.FieldName))
						if (textRun.Style.Format != ExpressionInfo.EmptyString && !textRun.Style.Format.IsInheritedValue())
							result.CustomProperties.Add(new CustomPropertyDefinition(textRun.FieldName, ExpressionInfo.FromString(textRun.FieldExpression.ToString() + string.Format(@".ToString(""{0}"")", textRun.Style.Format))));
						else
							result.CustomProperties.Add(new CustomPropertyDefinition(textRun.FieldName, textRun.FieldExpression));

					// The run is written for every run, field or not, so the HTML keeps its
					// position among the surrounding text.
					builder.WriteTextRun(textRun);
				}
				builder.EndParagraph();
			}

			builder.EndBody();
			// This is added after the loop, so the Html property follows every field property and
			// holds the markup only once EndBody has closed all tags.
			result.CustomProperties.Add(new CustomPropertyDefinition("Html", (ExpressionInfo)builder.result.ToString()));
			return result;
		}
	}
}
