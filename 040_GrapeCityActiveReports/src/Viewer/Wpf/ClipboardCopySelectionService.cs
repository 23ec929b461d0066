/*
 * Copies a document selection to the system clipboard as one data object that holds both the text
 * items, one per line, and the image items stacked vertically in a single bitmap. Each format is
 * added only when the selection has content of that kind, and an empty selection leaves the
 * clipboard untouched.
 */
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows;
using GrapeCity.Viewer.Common.Model.DocumentModel;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Wpf
{
    internal sealed class ClipboardCopySelectionService : GrapeCity.Viewer.Common.ICopySelectionService
    {
        public void CopySelection(DocumentSelection selection)
        {
            if (selection.IsEmpty)
            {
                return;
            }

            DataObject dataObject = new DataObject();
            AppendText(dataObject, selection.Items.OfType<TextItem>());
            AppendImage(dataObject, selection.Items.OfType<IImageItem>());
            // copy: true asks the clipboard to keep the data after the application exits.
            System.Windows.Clipboard.SetDataObject(dataObject, copy: true);
        }

        public void CopyToClipBoard(string text)
        {
            System.Windows.Clipboard.SetText(text);
        }

        private static void AppendText(IDataObject storage, IEnumerable<TextItem> items)
        {
            var buffer = new StringBuilder();
            foreach (TextItem item in items.Where(ti => ti != null))
            {
                buffer.AppendLine(item.Text);
            }

            // No text format is set when no text was gathered, so an image-only selection carries
            // only the bitmap.
            if (buffer.Length > 0)
            {
                storage.SetData(DataFormats.Text, buffer.ToString(), autoConvert: true);
            }
        }

        private static void AppendImage(IDataObject storage, IEnumerable<IImageItem> items)
        {
            IEnumerable<IImageItem> itemsToShow = items.Where(i => i != null);
            // Converts bounds to pixels at screen DPI; the same conversion sizes the bitmap and
            // each drawn image.
            Func<IImageItem, Size> getItemSize = (IImageItem item) =>
            {
                GrapeCity.Viewer.Common.Size sz = item.Bounds.Size.Scale(RenderGlobals.ScreenDpi, RenderGlobals.ScreenDpi);
                return new Size((int)sz.Width, (int)sz.Height);
            };
            // The bitmap has a one-pixel border and gap: its width is the widest image plus 2, and
            // its height is 1 plus each image height plus 1. Images of 100x50 and 80x30 give a
            // 102x83 bitmap.
            int maxImageWidth = 0;
            int totalHeight = 1;
            foreach (Size size in itemsToShow.Select(getItemSize))
            {
                maxImageWidth = Math.Max(size.Width + 2, maxImageWidth);
                totalHeight += size.Height + 1;
            }

            Bitmap bitmap = null;
            int pos = 1;
            foreach (IImageItem item2 in itemsToShow)
            {
                // Created lazily, so no bitmap exists when there are no images and no Bitmap
                // format is set.
                if (bitmap == null)
                {
                    bitmap = new Bitmap(maxImageWidth, totalHeight);
                }

                Size itemSize = getItemSize(item2);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    using (Image image = item2.GetImage(RenderGlobals.ScreenDpi, RenderGlobals.ScreenDpi))
                    {
                        // Draws each image at x=1 below the previous one, taking the source region
                        // from the origin at itemSize.
                        graphics.DrawImage(image, new Rectangle(1, pos, itemSize.Width, itemSize.Height), new Rectangle(Point.Empty, itemSize), GraphicsUnit.Pixel);
                    }
                }

                // Leaves a one-pixel gap below each image, matching the height sum above.
                pos += itemSize.Height + 1;
            }

            if (bitmap != null)
            {
                storage.SetData(DataFormats.Bitmap, bitmap, autoConvert: true);
            }
        }
    }
}
