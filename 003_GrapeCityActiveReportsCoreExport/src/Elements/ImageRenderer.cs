/*
 * Renders image report items for HTML email output as img tags inside a table cell, with sources
 * turned into cid: references. OpenContainer adds the item's horizontal and vertical alignment to
 * the cell style and opens the td that CloseContainer closes. WriteBackgroundImage sizes the img
 * by sizing mode. Clip keeps the natural size inside an overflow-hidden div, and FitProportional
 * scales by the smaller fit ratio. With relative sizing on a static content range, both dimensions
 * become percentages of that range. Any dimension left unset becomes 100%.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Text;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using IImage = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
	internal sealed class ImageRenderer : BackgroundRendererBase
	{
		#region Overrides

		protected override void WriteBackgroundImage(RenderContext context, ILayoutArea layoutArea, IImage image, ImageSizing sizing, SizeF imageSize, string imageSource, bool useRelativeSize, bool removeBorder, bool extraFlag)
		{
			imageSource = "cid:" + imageSource;

			// embed the image inside div, so that it doesn't push outside of our container
			if (sizing == ImageSizing.Clip)
			{
				// The wrapper div takes the layout area's size, so a larger clipped image is cut
				// off at its edges; it is closed after the img.
				context.BodyWriter.RenderStartDiv("style", String.Format("width:{0};height:{1};overflow:hidden;box-sizing:border-box;",
					HtmlFormatter.GetTranslatedLength(layoutArea.Width, context.MainContext.Units), HtmlFormatter.GetTranslatedLength(layoutArea.Height, context.MainContext.Units)));
			}

			context.BodyWriter.RenderStartTag("img");
			context.BodyWriter.AddAttribute("src", imageSource);

			// Render the tooltip as an title for the image tag
			var toolTip = layoutArea.ContentRange.Owner.ToolTip;
			if (!string.IsNullOrEmpty(toolTip))
			{
				context.BodyWriter.AddAttribute("title", toolTip);
			}

			var style = new StringBuilder();

			// AutoSize or a zero image dimension writes no size style at all, so the img keeps its
			// natural size.
			if (sizing != ImageSizing.AutoSize && imageSize.Width > 0 && imageSize.Height > 0)
			{
				string width = null;
				string height = null;
				float scale = 1;

				// Get the size of the report item in twips
				var ownerWidth = layoutArea.ContentRange.Owner.Width.ToTwips();
				var ownerHeight = layoutArea.ContentRange.Owner.Height.ToTwips();

				float left, top, right, bottom;
				GetPadding(layoutArea, out left, out top, out right, out bottom);

				// A zero owner size falls back to the layout area's size, and padding on both
				// sides is taken off.
				var availableWidth = (ownerWidth == 0 ? layoutArea.Width : ownerWidth) - left - right;
				var availableHeight = (ownerHeight == 0 ? layoutArea.Height : ownerHeight) - top - bottom;

				// Calculate the image size depending on the SizingType
				if (sizing == ImageSizing.Clip)
				{
					width = HtmlFormatter.GetTranslatedLength(imageSize.Width, context.MainContext.Units);
					height = HtmlFormatter.GetTranslatedLength(imageSize.Height, context.MainContext.Units);
				}
				else if (sizing == ImageSizing.FitProportional)
				{
					// Calculate the image size.
					var scaleX = availableWidth / imageSize.Width;
					var scaleY = availableHeight / imageSize.Height;
					scale = Math.Min(scaleX, scaleY);
					if (scaleX < scaleY)
					{
						height = HtmlFormatter.GetTranslatedLength(imageSize.Height * scale, context.MainContext.Units);
					}
					else
					{
						width = HtmlFormatter.GetTranslatedLength(imageSize.Width * scale, context.MainContext.Units);
					}
				}

				// StaticContentRange convert the size to percents.
				if (useRelativeSize && layoutArea.ContentRange is IStaticContentRange)
				{
					var range = (IStaticContentRange)layoutArea.ContentRange;
					style.Append(GetBackgroundPositionStyle(range, context.MainContext.Units));

					// Calculate image size as percentages and set them in the image tag style.
					var rangeWidth = (range.EndHorzRange > range.StartHorzRange ? range.EndHorzRange : availableWidth) - range.StartHorzRange;
					var rangeHeight = (range.EndVertRange > range.StartVertRange ? range.EndVertRange : availableHeight) - range.StartVertRange;
					double widthPercent, heightPercent;
					if (sizing == ImageSizing.Clip)
					{
						widthPercent = Math.Round(100 * imageSize.Width / rangeWidth);
						heightPercent = Math.Round(100 * imageSize.Height / rangeHeight);
					}
					else
					{
						widthPercent = Math.Round(100 * availableWidth / rangeWidth);
						heightPercent = Math.Round(100 * availableHeight / rangeHeight);

						if (sizing == ImageSizing.FitProportional)
						{
							if (!String.IsNullOrEmpty(width))
							{
								// The FitProportional percentage is taken of the available size,
								// not the range. Continuing the earlier example, 100 × 1000 × 1 /
								// 2000 gives 50%, while height keeps its range-based percentage.
								widthPercent = Math.Round(100 * imageSize.Width * scale / availableWidth);
							}
							if (!String.IsNullOrEmpty(height))
							{
								heightPercent = Math.Round(100 * imageSize.Height * scale / availableHeight);
							}
						}
					}

					// Values are whole numbers after Math.Round, and invariant formatting keeps
					// the output free of culture-specific digits.
					width = String.Format(CultureInfo.InvariantCulture, "{0}%", widthPercent);
					height = String.Format(CultureInfo.InvariantCulture, "{0}%", heightPercent);
				}

				// A dimension that no branch set is written as 100%.
				style.Append(AreaRendererBase.GetSizeStyle(width ?? "100%", height ?? "100%"));
			}

			if (style.Length > 0)
				context.BodyWriter.AddAttribute("style", style.ToString());

			// Remove the border on the image
			if (removeBorder)
			{
				context.BodyWriter.AddAttribute("border", "0");
			}

			context.BodyWriter.RenderClosingTag();

			// Close the div tag when the image was embed.
			if (sizing == ImageSizing.Clip)
			{
				context.BodyWriter.RenderClosingTag();
			}
		}

		protected override void OpenContainer(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attributes)
		{
			var style = layoutArea.GetStyle();
			// A missing content range or an owner that is not an image skips the alignment styles.
			var item = layoutArea.ContentRange?.Owner as IImage;

			if (style != null && item != null)
			{
				var halign = item.HorizontalAlignment?.ToLower(CultureInfo.InvariantCulture);
				var valign = item.VerticalAlignment?.ToLower(CultureInfo.InvariantCulture);

				// Appends to any existing style attribute. Empty alignments default to left and
				// top, lowercased with invariant culture.
				StringBuilder styles = new StringBuilder(attributes.Get("style") ?? string.Empty);
				styles.AppendFormat("text-align:{0};", string.IsNullOrEmpty(halign) ? "left" : halign);
				styles.AppendFormat("vertical-align:{0};", string.IsNullOrEmpty(valign) ? "top" : valign);

				attributes["style"] = styles.ToString();
			}

			// The cell is opened without positioning, shifting or the overflow style, whatever
			// flags the caller passed.
			flags = flags.AddFlags(RenderOptions.NoPositioning | RenderOptions.HideOverflowStyle | RenderOptions.NotShifted);
			OpenElement(context, layoutArea, flags, "td", attributes);
		}

		protected override void CloseContainer(RenderContext context)
		{
			context.BodyWriter.RenderClosingTag();
		}
		#endregion
	}
}
