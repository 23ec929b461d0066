/*
 * Builds the Word layout element for an image or any other report item. Real images go through
 * ToPageItem, which reads the image data once and returns callbacks that pick raw data or a PNG
 * render at the Word DPI. Other items get a callback that renders them through the factory's image
 * renderer. Page breaks come from page regions. A sized item with mixed borders or a 3D left
 * border is wrapped in a one-cell grid that draws the borders and takes over the page breaks.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	internal static class ImageItemConverter
	{
		internal static IStyledLayoutElement CreateLayout(IReportItem reportItem)
		{
			ImageLayoutItem result;
			if (!(reportItem is IImage image))
			{
				result = new ImageLayoutItem(
					reportItem,
					(i, ri, factory, size) =>
					{
						IImageRenderer renderer = factory.GetRenderer<IImageRenderer>(ri);
						if (renderer == null)
							return null;
						return ReportItemImageRenderer.Render(ri, renderer, size, new SizeF(i.WordSettings.DpiX, i.WordSettings.DpiY), "image/png");
					});
			}
			else
			{
				result = ToPageItem(image);
			}
			if (reportItem is IPageRegion pageItemRegion)
			{
				result.PageBreakBefore = pageItemRegion.PageBreakAtStart;
				result.PageBreakAfter = pageItemRegion.PageBreakAtEnd;
			}
			// Skips wrapping only when width and height are both undefined; otherwise wraps when
			// the sides differ or the left side uses one of the 3D styles.
			if (!(reportItem.Width.IsUndefined && reportItem.Height.IsUndefined) &&
				(BorderStyles.HasDifferentBorders(result.Style) ||
				 BoxSideToStyle(BorderStyles.GetLeftBorderStyle(result.Style))))
			{
				// this is work-around for word because it doesn't support different borders
				result.Width = reportItem.Width;
				// Adds half the side border width, e.g. a 100pt image (2000 twips) with a 2pt
				// border (40 twips) gives 2020 twips, which is 101pt.
				var cellWidth = Length.FromTwips(result.Width.ToTwips() + BorderStyles.GetActualSideBorderWidth(result.Style).ToTwips() / 2, Length.Unit.Points);
				var box = LayoutGrid.OneCell(reportItem, result.Left, result.Top, cellWidth, result.Height);
				box[0, 0].Item = result;
				// Strips the image's own borders so it draws none inside the wrapping cell.
				BorderRemover.RemoveBorders(result.OverrideStyle());
				box.PageBreakBefore = result.PageBreakBefore;
				box.PageBreakAfter = result.PageBreakAfter;
				// The breaks now live on the grid, so they are cleared on the image to avoid
				// applying them twice.
				result.PageBreakBefore = result.PageBreakAfter = false;
				return box;
			}
			return result;
		}

		/// <summary>
		/// True only for Inset, Outset, Groove and Ridge; any other value, null included, gives
		/// false.
		/// </summary>
		private static bool BoxSideToStyle(String boxSideStyle)
		{
			switch (boxSideStyle)
			{
				case "Inset":
				case "Outset":
				case "Groove":
				case "Ridge":
					return true;
			}
			return false;
		}

		private static ImageLayoutItem ToPageItem(IImage image)
		{
			// Fetched once here; both callbacks below share this captured value.
			var imageData = image.GetData(false);
			return new ImageLayoutItem(image,
				(i, ri, factory, size) =>
				{
					// Data visualizers and invalid images need a factory and are drawn as a
					// background render.
					if (factory != null && (imageData is DataVisualizerInfo || imageData is InvalidImage))
					{
						IImageRenderer renderer = factory.GetRenderer<IImageRenderer>(image);
						if (renderer == null)
							return null;

						return ReportItemImageRenderer.RenderBackground(ri, renderer, size,
							new SizeF(i.WordSettings.DpiX, i.WordSettings.DpiY),
							"image/png");
					}

					// SVG is rasterized to PNG; with no factory or renderer the callback returns
					// null.
					if (image.MimeType == "image/svg+xml")
					{
						var renderer = factory?.GetRenderer<IImageRenderer>(image);
						if (renderer == null)
							return null;

						return ReportItemImageRenderer.Render(image, renderer, size, new SizeF(i.WordSettings.DpiX, i.WordSettings.DpiY), "image/png");
					}

					// Any other data is passed through if it is an ImageInfo, else null.
					return imageData as ImageInfo;
				},
				image.Sizing,
				() =>
				{
					return imageData as ImageInfo;
				})
			{
				VerticalAlignment = image.VerticalAlignment,
				HorizontalAlignment = image.HorizontalAlignment,
			};
		}
	}
}
