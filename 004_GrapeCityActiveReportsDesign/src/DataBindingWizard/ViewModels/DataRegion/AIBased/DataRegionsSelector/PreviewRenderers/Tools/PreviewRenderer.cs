/*
 * Fits a rendered control bitmap into a preview of fixed size. The bitmap is scaled down, never
 * up, so that it fits inside the preview less a margin on each side. It is then centered on a
 * transparent background.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased.DataRegionsSelector.PreviewRenderers.Tools
{
    internal static class PreviewRenderer
    {
        internal static Bitmap Render(Bitmap controlBitmap, Size previewSize, int previewMargin)
        {
            var resultBitmap = new Bitmap(previewSize.Width, previewSize.Height);
            using (var graphics = Graphics.FromImage(resultBitmap))
            {
                graphics.Clear(Color.Transparent);

                // For example, a 200x150 preview with margin 5 leaves 190x140. A 1000x500 bitmap
                // gets ratio min(0.19, 0.28) = 0.19 and is drawn at 190x95, at X = (200-190)/2 = 5
                // and Y = (150-95)/2 = 27.
                var previewSizeWithMargins = new Size(previewSize.Width - previewMargin * 2, previewSize.Height - previewMargin * 2);
                float scaleFactor = GetScaleFactor(controlBitmap.Size, previewSizeWithMargins);
                var scaledWidth = (int)(controlBitmap.Width * scaleFactor);
                var scaledHeight = (int)(controlBitmap.Height * scaleFactor);

                var rect = new Rectangle
                {
                    X = (previewSize.Width - scaledWidth) / 2,
                    Y = (previewSize.Height - scaledHeight) / 2,
                    Width = scaledWidth,
                    Height = scaledHeight
                };

                graphics.InterpolationMode = InterpolationMode.High;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.DrawImage(controlBitmap, rect);
            }
            return resultBitmap;
        }

        private static float GetScaleFactor(Size controlSize, Size availableSize)
        {
            var ratioX = (float)availableSize.Width / controlSize.Width;
            var ratioY = (float)availableSize.Height / controlSize.Height;
            var ratio = Math.Min(ratioX, ratioY);
            // Capping at 1 keeps small bitmaps at their own size; for example, a 100x50 bitmap in
            // a 190x140 space stays 100x50 and is only centered.
            return ratio < 1 ? ratio : 1;
        }
    }
}
