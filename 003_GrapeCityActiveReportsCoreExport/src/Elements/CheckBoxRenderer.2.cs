/*
 * Renders a check box report item as an HTML email table cell, with a PNG check image placed
 * around the content according to CheckAlignment. BeginElement opens the outer td. When the item
 * has a style and is a check box, it also opens a nested table, writes the image and empty spacer
 * cells for top and middle-left/center placements, and leaves a cell open for the content.
 * EndElement runs after the content and uses the area remembered in checkBoxArea to write right
 * and bottom placements. It then closes the nested table and finally the outer td. Both images are
 * loaded from resources at most once per renderer instance and are referenced through cid:
 * sources.
 */
using System.Collections.Specialized;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
	internal sealed class CheckBoxRenderer : CheckBoxRendererBase
	{
		/// <summary>
		/// Set by BeginElement and read by EndElement; null means no nested table was opened, so
		/// EndElement closes only the outer td.
		/// </summary>
		private ILayoutArea checkBoxArea;
		private byte[] checkedImage;
		private byte[] uncheckedImage;

		private void RenderImage(RenderContext context, ILayoutArea layoutArea)
		{
			var checkBox = (ICheckBox)layoutArea.ReportItem;
			context.BodyWriter.RenderStartTag("img");
			context.BodyWriter.AddAttribute("style", "display:inline-block;");
			// Each call wraps the cached bytes in a new stream; the image manager turns it into a
			// key and then into the source name that follows "cid:".
			var imageInfo = new ImageInfo(new MemoryStream(checkBox.Checked ? CheckedImage : UncheckedImage), "image/png");
			var imageSource = context.MainContext.ImageManager.GetImageSrc(context.MainContext.ImageManager.GetImageKey(imageInfo, null, context));
			context.BodyWriter.AddAttribute("src", "cid:" + imageSource);
			context.BodyWriter.RenderClosingTag();
		}

		/// <summary>
		/// Loaded lazily on first use and kept for later check boxes rendered by the same instance.
		/// </summary>
		private byte[] CheckedImage => checkedImage ?? (checkedImage = GetResource("CheckBoxChecked.png"));

		private byte[] UncheckedImage => uncheckedImage ?? (uncheckedImage = GetResource("CheckBoxUnchecked.png"));

		private static byte[] GetResource(string name)
		{
			using (var stream = ResourceLoader.GetResource(name))
			using (var reader = new BinaryReader(stream))
			{
				// Reads the whole resource in one call, sized from the stream length.
				return reader.ReadBytes((int)stream.Length);
			}
		}

		protected override void BeginElement(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attributes)
		{
			var options = flags.AddFlags(RenderOptions.NoPositioning | RenderOptions.HideOverflowStyle | RenderOptions.NotShifted);
			var style = layoutArea.GetStyle();
			var checkBox = layoutArea.ReportItem as ICheckBox;
			// Without a style or a check box item only a plain td is opened, and clearing
			// checkBoxArea keeps EndElement from closing a nested table that was never opened.
			if (style == null || checkBox == null)
			{
				checkBoxArea = null;
				OpenElement(context, layoutArea, options, "td", attributes);
				return;
			}
			var alignment = checkBox.CheckAlignment;
			checkBoxArea = layoutArea;
			OpenElement(context, layoutArea, options, "td", attributes);
			// The nested table, row and cell opened here are the three levels EndElement closes
			// before the outer td.
			context.BodyWriter.RenderStartTag("table", EmailRenderer.Table(true));
			context.BodyWriter.RenderStartTag("tr");
			context.BodyWriter.RenderStartTag("td");

			// Only these alignments place the image before the content; the right and bottom cases
			// are handled in EndElement. For MiddleLeft the image fills the first cell and the
			// content goes into a second cell of the same row.
			if (alignment == CheckAlignment.TopLeft || alignment == CheckAlignment.TopCenter || alignment == CheckAlignment.TopRight || alignment == CheckAlignment.MiddleLeft || alignment == CheckAlignment.MiddleCenter)
			{
				if (alignment == CheckAlignment.TopRight)
				{
					context.BodyWriter.RenderString("");
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
				}
				RenderImage(context, layoutArea);
				if (alignment == CheckAlignment.TopLeft)
				{
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
					context.BodyWriter.RenderString("");
				}
				if (alignment == CheckAlignment.TopLeft || alignment == CheckAlignment.TopCenter || alignment == CheckAlignment.TopRight)
				{
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("tr");
					context.BodyWriter.RenderStartTag("td");
				}
				if (alignment == CheckAlignment.TopLeft)
				{
					context.BodyWriter.RenderString("");
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
				}
				context.BodyWriter.RenderClosingTag();
				context.BodyWriter.RenderStartTag("td");
			}
		}

		protected override void EndElement(RenderContext context)
		{
			if (checkBoxArea != null)
			{
				// Safe to cast here because BeginElement stores the area only when its item is a
				// check box.
				var alignment = (checkBoxArea.ReportItem as ICheckBox).CheckAlignment;
				// Right alignments move past the content cell into a new cell that receives the
				// image or a spacer. For MiddleRight the content stays in the first cell and the
				// image lands in the second.
				if (alignment == CheckAlignment.TopRight || alignment == CheckAlignment.MiddleRight ||
				    alignment == CheckAlignment.BottomRight)
				{
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
				}

				if (alignment == CheckAlignment.TopRight || alignment == CheckAlignment.BottomRight)
				{
					context.BodyWriter.RenderString("");
				}

				// Bottom alignments end the content row and start a new row for the image.
				if (alignment == CheckAlignment.BottomLeft || alignment == CheckAlignment.BottomCenter || alignment == CheckAlignment.BottomRight)
				{
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("tr");
					context.BodyWriter.RenderStartTag("td");
				}

				if (alignment == CheckAlignment.BottomRight)
				{
					context.BodyWriter.RenderString("");
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
				}

				if (alignment == CheckAlignment.MiddleRight || alignment == CheckAlignment.BottomLeft || alignment == CheckAlignment.BottomCenter ||
					alignment == CheckAlignment.BottomRight)
				{
					RenderImage(context, checkBoxArea);
				}

				if (alignment == CheckAlignment.BottomLeft)
				{
					context.BodyWriter.RenderClosingTag();
					context.BodyWriter.RenderStartTag("td");
					context.BodyWriter.RenderString("");
				}
				// Closes the last cell, the row and the nested table; the outer td is closed after
				// the if block in every case.
				context.BodyWriter.RenderClosingTag();
				context.BodyWriter.RenderClosingTag();
				context.BodyWriter.RenderClosingTag();
			}
			context.BodyWriter.RenderClosingTag();
		}
	}
}
