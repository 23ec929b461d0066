/*
 * Puts a viewer selection on the Windows clipboard: text items as one line each, and every image
 * item stacked top to bottom in one bitmap at 96 DPI, with a 1-pixel gap around each image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class CopySelectionService : ICopySelectionService
	{
		private readonly Point _imagesResolution;
		public CopySelectionService()
		{
			// Fixed 96 DPI, used both to render images and to turn item bounds into pixel sizes.
			_imagesResolution = new Point(96, 96);
		}

		public void CopySelection(GrapeCity.Viewer.Common.Model.DocumentSelection selection)
		{
			// An empty selection leaves the clipboard untouched.
			if (selection.IsEmpty) return;

			System.Windows.Forms.IDataObject dataObj = new System.Windows.Forms.DataObject();
			AppendText(dataObj, selection.Items.OfType<GrapeCity.Viewer.Common.Model.DocumentModel.TextItem>());
			AppendImage(dataObj, selection.Items.OfType<GrapeCity.Viewer.Common.Model.DocumentModel.IImageItem>());
			// Passing true keeps the data on the clipboard after the application exits.
			System.Windows.Forms.Clipboard.SetDataObject(dataObj, true);
		}

		public void CopyToClipBoard(string text)
		{
			if(!string.IsNullOrEmpty(text))
				System.Windows.Forms.Clipboard.SetText(text);
		}

		private static void AppendText(System.Windows.Forms.IDataObject storage, IEnumerable<GrapeCity.Viewer.Common.Model.DocumentModel.TextItem> items)
		{
			var sb = new System.Text.StringBuilder();
			// Null items are skipped; if no text is gathered, no text format is set.
			foreach (var ti in items.Where(ti => ti != null))
				sb.AppendLine(ti.Text);
			if (sb.Length > 0)
				storage.SetData(System.Windows.Forms.DataFormats.Text, true, sb.ToString());
		}

		private void AppendImage(System.Windows.Forms.IDataObject storage, IEnumerable<GrapeCity.Viewer.Common.Model.DocumentModel.IImageItem> items)
		{
			var effectiveItems = items.Where(i => i != null);
			var dpi = _imagesResolution.ToSystem();
			// Pixel size comes from the item's bounds scaled by 96 on each axis and rounded, so a
			// width of 1.5 becomes 144 pixels.
			Func<GrapeCity.Viewer.Common.Model.DocumentModel.IImageItem, System.Drawing.Size> getImageSize = (item) =>
			{
				var domainBounds = item.Bounds;
				var displayRectTargetSize = domainBounds.Size;
				return displayRectTargetSize.Scale(_imagesResolution.X, _imagesResolution.Y).ToSystemRound();
			};

			// Sizing pass: width is the widest image plus 2 for left and right gaps; height starts
			// at 1 and adds each height plus 1. Images 100x20 and 80x30 give a 102x53 bitmap.
			int imgWidth = 0;
			var imgHeight = 1; //border at 0, initially
			foreach (var imgSize in effectiveItems.Select(i =>
			{
				using (i.GetImage(dpi.X, dpi.Y)) { }
				return getImageSize(i);
			}))
			{
				imgWidth = Math.Max(imgSize.Width + 2, imgWidth); //add bounds gaps at left and right
				imgHeight += imgSize.Height + 1; //add +1 for bottom gap
			}
			System.Drawing.Bitmap imgBuffer = null;
			var offsetY = 1; //initial offset, add +1 for a gap for each image
			// The bitmap is created on the first image only, so a selection with no images adds no
			// bitmap format.
			foreach (var imgItem in effectiveItems) {
				if (imgBuffer == null)
					imgBuffer = new System.Drawing.Bitmap(imgWidth, imgHeight);

				var size = getImageSize(imgItem);
				using (var gr = System.Drawing.Graphics.FromImage(imgBuffer))
				using (var img = (System.Drawing.Image)imgItem.GetImage(dpi.X, dpi.Y))
				{
					var destRect = new System.Drawing.Rectangle(1, offsetY, size.Width, size.Height);
					// The source rectangle is the top-left area of the rendered image at the
					// bounds-derived size, drawn at x 1 and the running offset.
					gr.DrawImage(img, destRect, new System.Drawing.Rectangle(System.Drawing.Point.Empty, size),
						System.Drawing.GraphicsUnit.Pixel);
				}
				offsetY += size.Height + 1; //increment for image being placed + 1 px gap
			}
			if (imgBuffer != null)
				storage.SetData(System.Windows.Forms.DataFormats.Bitmap, true, imgBuffer);
		}
	}
}
