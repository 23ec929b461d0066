/*
 * Copies a document selection to the system clipboard as plain text and as one bitmap with the
 * images stacked vertically. CopySelection fills a single DataObject: AppendText adds the text
 * items one per line, and AppendImage draws the image items top to bottom. The DataObject is then
 * set with copy enabled, so it stays after the application exits. Either format is left out when
 * nothing of that kind is present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.Viewer.Common.Model.DocumentModel;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal sealed class SelectionClipboardCopier : ICopySelectionService
	{
		public void CopySelection(DocumentSelection selection)
		{
			// An empty selection leaves the existing clipboard contents untouched.
			if (selection.IsEmpty)
			{
				return;
			}
			DataObject storage = new DataObject();
			AppendText(storage, selection.Items.OfType<TextItem>());
			AppendImage(storage, selection.Items.OfType<IImageItem>());
			Clipboard.SetDataObject(storage, true);
		}

		public void CopyToClipBoard(string text)
		{
			Clipboard.SetText(text);
		}

		#region Auxiliary methods

		private static void AppendText(IDataObject storage, IEnumerable<TextItem> items)
		{
			var builder = new StringBuilder();
			foreach (var item in items.Where(ti => ti != null))
			{
				builder.AppendLine(item.Text);
			}
			// An item with empty text still adds a line break, so one such item is enough to store
			// text.
			if (builder.Length > 0)
			{
				storage.SetData(DataFormats.Text, builder.ToString(), true);
			}
		}
		
		private static void AppendImage(IDataObject storage, IEnumerable<IImageItem> items)
		{
			var imageItems = items.Where(i => i != null);
			Func<IImageItem, Size> sizeDeriver = item =>
			{
				var size = item.Bounds.Size.Scale(ScreenInfo.ScreenDpi, ScreenInfo.ScreenDpi);
				return new Size((int)size.Width, (int)size.Height);
			};
			// Leaves a 1-pixel border on the left and right and a 1-pixel gap above each image.
			// Example: images of 100x40 and 80x20 give width max(102, 82) = 102 and height 1 + 41
			// + 21 = 63.
			int width = 0, height = 1;
			foreach (var size in imageItems.Select(sizeDeriver))
			{
				width = Math.Max(size.Width + 2, width);
				height += size.Height + 1;
			}
			Bitmap? image = null;
			int y = 1;
			foreach (var item in imageItems)
			{
				// Created lazily, so no bitmap is stored when there are no image items.
				if (image == null)
				{
					image = new Bitmap(width, height);
				}
				// The size is derived again from the bounds, so each image fills exactly the
				// height reserved in the first pass.
				var size = sizeDeriver(item);
				using (var g = Graphics.FromImage(image))
				using (var img = (System.Drawing.Image)item.GetImage(ScreenInfo.ScreenDpi, ScreenInfo.ScreenDpi))
				{
					// The source rectangle starts at the image's top-left corner and uses the
					// derived size, so any pixels beyond it are cropped.
					g.DrawImage(img, new Rectangle(1, y, size.Width, size.Height), new Rectangle(Point.Empty, size),
						GraphicsUnit.Pixel);
				}
				y += size.Height + 1;
			}
			if (image != null)
			{
				storage.SetData(DataFormats.Bitmap, image, true);
			}
		}

		#endregion
	}
}
