/*
 * Adds one image report item for every figure in the OCR result and passes each to the callback.
 * The area of each image comes from the figure's first bounding region; when the result has no
 * figure list, nothing is added.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.AI.Reporting;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

internal sealed class FigureBuilder : ReportImageBase
{
	public FigureBuilder(Report report, Image sourceImage, PageLayoutSettings pageSettings, ReportFromImageOptions model, NameCreationService2 nameCreationService) : base(report, sourceImage, pageSettings, model, nameCreationService)
	{
	}

	internal void BuildFigures(Action<ReportItem> addToReport)
	{
		if (OcrSettings?.ReportFromImageResult?.Figures == null )
		{
			return;
		}

		foreach (var figure in OcrSettings?.ReportFromImageResult?.Figures)
		{
			// FirstOrDefault gives null for a figure with no regions, and that null goes straight
			// to CreateImage.
			var boundingBoxesRegion = figure.BoundingRegions.FirstOrDefault();
			var imageItem = CreateImage(boundingBoxesRegion);
			addToReport(imageItem);
		}
	}
}
