/*
 * Creates text boxes for the OCR lines held as external items, skipping any line whose polygon
 * intersects a priority polygon from the OCR result. Each kept line gets its content and bounds, a
 * font size computed from its polygon, and the style of each of its spans, and is then handed to
 * the callback.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

internal sealed class ExternalTextBuilder : OcrReportItemBuilder
{
	public ExternalTextBuilder(Image sourceImage, PageLayoutSettings pageSettings, ReportFromImageOptions model, NameCreationService2 nameCreationService) : base(sourceImage, pageSettings, model, nameCreationService)
	{
	}

	internal void BuilderExternalTextItems(Action<ReportItem> addToReport)
	{
		if (TextItemsMap.ExternalItems == null || !TextItemsMap.ExternalItems.Any())
		{
			return;
		}

		var tablePolygons = PriorityPolygonSelector.GetPriorityPolygons(OcrSettings.ReportFromImageResult);
		foreach (var line in TextItemsMap.ExternalItems)
		{
			// Intersects uses inclusive edges, so a line that only touches a priority polygon's
			// border is also skipped.
			var l = tablePolygons.FirstOrDefault(x => x.Intersects(line.Polygon));
			if (l != null)
			{
				continue;
			}

			var textBoxItem = CreateTextBox(line);

			// No cell region is passed here, unlike the table path, so the size depends on the
			// line polygon alone; the string is assigned only when it is not blank.
			var textItemFontSize = FontSizeCalculator.GetFontSize(PixelsToTwips, ScaleFactor, DpiX, line.Polygon, null).ToString();
			if (!string.IsNullOrWhiteSpace(textItemFontSize))
			{
				textBoxItem.Style.FontSize = textItemFontSize;
			}

			if (line.Spans != null && line.Spans.Any())
			{
				// Each span's style is applied in turn to the same Style object.
				foreach (var span in line.Spans)
				{
					ApplyStyle(textBoxItem.Style, span);
				}
			}

			addToReport(textBoxItem);
		}
	}

	private TextBox CreateTextBox(DocumentLine textItem)
	{
		var textBox = (TextBox)CreateComponent(typeof(TextBox));
		textBox.Value = textItem.Content;
		SetBounds(textItem.Polygon, textBox);
		return textBox;
	}
}
