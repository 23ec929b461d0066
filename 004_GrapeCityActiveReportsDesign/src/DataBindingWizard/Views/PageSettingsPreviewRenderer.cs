/*
 * Paints a scaled-down picture of the page into a picture box: a white sheet with a black border
 * centred in the box, dashed lines at the margins, and an optional image inside the printable
 * area. Paper size comes in points and margins in inches through callbacks. Both are converted to
 * pixels at the device DPI, then shrunk by one common ratio so the sheet fits the box less a
 * padding.
 */
#nullable enable
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using Color = System.Drawing.Color;
    internal class PageSettingsPreviewRenderer
    {
        /// <summary>
        /// Total pixels taken off the box's width and height before fitting, so a sheet that needs
        /// shrinking keeps about 40 pixels from each edge.
        /// </summary>
        private int internalPadding = 80;
        private readonly PictureBox pictureBox;
        private readonly Func<float> getPaperWidth;
        private readonly Func<float> getPaperHeight;
        private readonly Func<Margin> getMargins;

        /// <summary>
        /// Optional picture drawn inside the content area, or over the whole sheet when there are
        /// no margins.
        /// </summary>
        public Image? BackgroundImage { get; set; }
        private Color backgroundColor = Color.LightGray;

        public PageSettingsPreviewRenderer(
            Func<float> getPaperWidth, //in points
            Func<float> getPaperHeight, //in points
            Func<Margin> getMargins,
            PictureBox pictureBox)
        {
            this.getPaperWidth = getPaperWidth;
            this.getPaperHeight = getPaperHeight;
            this.getMargins = getMargins;
            this.pictureBox = pictureBox;
        }

        // clears preview but retains background color for correct control colorizing
        private void ClearPreview(Graphics graphics)
        {
            // clean up resources
            if (pictureBox.Image is not null)
                pictureBox.Image.Dispose();

            // Filling with the same colour that Draw gives the picture box's BackColor keeps the
            // cleared area and the control looking the same.
            graphics.Clear(backgroundColor);
        }

        // paperSize to int
        private bool TryGetPaperSize(Func<float> getPaperSize, out int paperSize)
        {
            var paperSizeInFloat = getPaperSize.Invoke();
            // Sizes beyond int range can't be stored, so they report failure and the preview stays
            // cleared. Otherwise Convert.ToInt32 rounds to the nearest integer, with halves going
            // to even.
            if(paperSizeInFloat < int.MinValue * 1.0f)
            {
                paperSize = default;
                return false;
            }
            if (paperSizeInFloat > int.MaxValue * 1.0f)
            {
                paperSize = default;
                return false;
            }
            paperSize = Convert.ToInt32(paperSizeInFloat);
            return true;
        }

        public void Draw(Graphics graphics)
        {
            
            //Pixels sizes is used on devices to represent the same resolution regardless of DPI for graphics engine
            graphics.PageUnit = GraphicsUnit.Pixel;

           float dpi = graphics.DpiX;
            ClearPreview(graphics);
            
            pictureBox.BackColor = backgroundColor;
            // Height is checked first; if it fails, the width is never read.
            if (!TryGetPaperSize(getPaperHeight, out var paperHeight)  || !TryGetPaperSize(getPaperWidth, out var paperWidth))
            {
                ClearPreview(graphics);
                return;
            }

            // Worked example: a 612 x 792 point sheet at 96 DPI is 816 x 1056 pixels. In a 480 x
            // 380 box the fitting area is 400 x 300, so the ratio is 1056/300 = 3.52. The sheet
            // becomes 232 x 300, centred at x = 240 - 116 = 124 and y = 190 - 150 = 40.
            var paperInPixels = PaperRenderer.GetPixelsPaperSize(new System.Drawing.Size(paperWidth, paperHeight), dpi);
            var aspectRatio = AspectRatioCalculator.CalculateAspectRatio(
                firstSize: new System.Drawing.Size(pictureBox.ClientSize.Width - internalPadding,
                            pictureBox.ClientSize.Height - internalPadding),
                secondSize: paperInPixels);
            var paperAreaSize = PaperRenderer.CalculatePaperAreaSize(paperInPixels, aspectRatio);
            var paperArea = new Rectangle(
                x: pictureBox.ClientSize.Width / 2 - paperAreaSize.Width / 2,
                y: pictureBox.ClientSize.Height / 2 - paperAreaSize.Height / 2,
                width: paperAreaSize.Width,
                height: paperAreaSize.Height);
            // A sheet that rounds to zero or less in either dimension is not drawn, and the
            // cleared background remains.
            if (PaperRenderer.IsInvalidPaperSize(paperArea))
                return;
            var pixelsMargins = MarginRenderer.GetPixelsMargins(getMargins.Invoke(), dpi);
            // With no positive margin there are no lines to draw, and the image uses the whole
            // sheet.
            if (pixelsMargins.Bottom <= 0 && pixelsMargins.Top <= 0 && pixelsMargins.Right <= 0 && pixelsMargins.Left <= 0)
            {
                PaperRenderer.DrawPaper(graphics, paperArea, BackgroundImage);
                return;
            }
            // Margins that use up the sheet's scaled width or height leave no content area, so
            // nothing is drawn, not even the sheet.
            if (MarginRenderer.IsInvalidMargins(pixelsMargins, paperArea, aspectRatio))
            {
                ClearPreview(graphics);
                return;
            }
            
            var contentArea = MarginRenderer.GetContentArea(graphics, paperArea, pixelsMargins, aspectRatio);
            PaperRenderer.DrawPaper(graphics, paperArea, BackgroundImage, contentArea);
            MarginRenderer.DrawMargins(graphics, paperArea, contentArea);
        }
    }
}
