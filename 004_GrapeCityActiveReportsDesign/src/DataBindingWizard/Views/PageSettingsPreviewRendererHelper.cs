/*
 * Static helpers for the page preview. AspectRatioCalculator picks one shrink factor.
 * PaperRenderer turns the sheet into pixels, sizes it and draws it. MarginRenderer turns margins
 * into pixels, checks them, finds the content rectangle and draws dashed margin lines. All drawing
 * is in pixels, and paper and margin values are divided by the same factor so they stay in
 * proportion.
 */
using System;
using System.Drawing;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using Size = System.Drawing.Size;
    using Point = System.Drawing.Point;
    using Color = System.Drawing.Color;
    internal static class AspectRatioCalculator
    {
        /// <summary>
        /// Returns how many times the second size must be divided to fit inside the first. When
        /// both ratios are below 1 it returns 1, so a small sheet is never enlarged. Otherwise the
        /// larger ratio wins so both dimensions fit: paper 816 x 1056 in a 400 x 300 area gives
        /// 2.04 and 3.52, and the result is 3.52.
        /// </summary>
        internal static double CalculateAspectRatio(Size firstSize, Size secondSize)
        {
            var widthAspectRatio = Convert.ToDouble(secondSize.Width) / firstSize.Width;
            var heightAspectRatio = Convert.ToDouble(secondSize.Height) / firstSize.Height;
            if (widthAspectRatio < 1 && heightAspectRatio < 1)
                return 1;
            return widthAspectRatio > heightAspectRatio ? widthAspectRatio : heightAspectRatio;
        }
    }

    internal static class PaperRenderer
    {
        private static Color paperColor = Color.White;
        private static Color paperBorderColor = Color.Black;

        internal static bool IsInvalidPaperSize(Rectangle paperArea)
        {
            // A zero or negative width or height means there is nothing to draw.
            return paperArea.Width <= 0 || paperArea.Height <= 0;
        }

        internal static Size GetPixelsPaperSize(Size paperSize, float dpi)
        {
            // Each side is converted on its own with PointsToPixels.
            return new Size(PointsToPixels(paperSize.Width, dpi), PointsToPixels(paperSize.Height, dpi));
        }

        private static Pen CreateBorderPen()
        {
            return new Pen(paperBorderColor, width: 1);
        }

        private static Brush CreatePaperBrush()
        {
            return new SolidBrush(paperColor);
        }


        // renders paper area 
        internal static void DrawPaper(Graphics g, Rectangle paperArea, Image? backgroundImage, Rectangle? contentRect = null)
        {
            using (Pen borderPen = CreateBorderPen())
            using (Brush brush = CreatePaperBrush())
            {
                // The order matters: fill first, then the image over the fill, then the border
                // last so the image can't cover it.
                g.FillRectangle(brush, paperArea);
                // Without a content rectangle the image is fitted to the whole sheet.
                DrawImageProportional(g, contentRect ?? paperArea, backgroundImage);
                g.DrawRectangle(borderPen, paperArea);
            }
        }

        // in pixels, resizes image proportional inside area
        private static void DrawImageProportional(Graphics g, Rectangle area, Image? image)
        {
            if (image is null)
                return;
            // The smaller of the two scale factors keeps the whole image inside the area with its
            // proportions. The image sits at the area's top-left corner, not centred. For example,
            // a 200 x 100 image in a 100 x 100 area gives min(0.5, 1) = 0.5 and is drawn at 100 x
            // 50.
            var ratio = Math.Min(area.Width / (float)image.Width, area.Height / (float)image.Height);
            g.DrawImage(image, new Rectangle(area.X, area.Y, Convert.ToInt32((image.Width * ratio)), Convert.ToInt32((image.Height * ratio))));
        }

        // translates supplied length from Points to Pixels based on device DPI
        private static int PointsToPixels(float points, float dpi)
        {

            // There are 72 points to an inch, and the cast truncates toward zero: 100 points at 96
            // DPI is 133.33, which gives 133.
            return (int)(points / 72 * dpi);
        }

        // finds target [paper] size with correct aspect ratio
        // aspect ratio should be greater or equal to one. Otherwise, paper size would be smaller than area size.
        internal static Size CalculatePaperAreaSize(Size paperSize, double aspectRatio)
        {
            // Example: 816 x 1056 divided by 3.52 gives 231.8 and 300, rounded to 232 x 300.
            var resultHeight = Convert.ToInt32(paperSize.Height / aspectRatio);
            return new Size(Convert.ToInt32(paperSize.Width / aspectRatio), resultHeight);
        }
    }

    internal static class MarginRenderer
    {
        private static Color marginColor = Color.DarkGray;
        private static float marginDashLenght = 4;

        internal static bool IsInvalidMargins(Margin margins, Rectangle paperArea, double aspectRatio)
        {
            // Left plus right is compared with the width, and top plus bottom with the height,
            // both after scaling. Equal counts as invalid, since it would leave no room between
            // opposite lines.
            var verticalSum = margins.Left + margins.Right;
            var horizontalSum = margins.Top + margins.Bottom;
            return paperArea.Width <= GetScaledMargin(verticalSum, aspectRatio) || paperArea.Height <= GetScaledMargin(horizontalSum, aspectRatio);
        }

        // a little bit of joy
        // gets the intersection of four points on the paper, that results in a valid page for drawing.
        // in pixels
        internal static Rectangle GetContentArea(Graphics graphics, Rectangle paperArea, Margin margins, double aspectRatio)
        {
            // Each margin line supplies one coordinate: left and right give X, top and bottom give
            // Y. Example: a sheet at (124, 40) sized 232 x 300 with one-inch margins at 96 DPI,
            // scaled by 3.52 to about 27.3, gives a rectangle from (151, 67) to (329, 313), size
            // 178 x 246.
            var (leftStart, leftEnd) = CalculateLeftMarginPoints(paperArea, margins, aspectRatio);
            var (rightStart, _) = CalculateRightMarginPoints(paperArea, margins, aspectRatio);
            var (topStart, _) = CalculateTopMarginPoints(paperArea, margins, aspectRatio);
            var (_, bottomEnd) = CalculateBottomMarginPoints(paperArea, margins, aspectRatio);

            return new Rectangle(new Point(leftStart.X, topStart.Y),
                                    new Size(rightStart.X - leftStart.X,
                                                bottomEnd.Y - topStart.Y)
                );
        }

        // renders all margins
        internal static void DrawMargins(Graphics graphics, Rectangle paperArea, Rectangle contentArea)
        {
            // Each line runs across the whole sheet, not just along the content rectangle, so the
            // lines cross at the content corners. The vertical lines are drawn first, then the
            // horizontal ones.
            DrawMargin(graphics, new Point(contentArea.Left, paperArea.Top), new Point(contentArea.Left, paperArea.Bottom));
            DrawMargin(graphics, new Point(contentArea.Right, paperArea.Top), new Point(contentArea.Right, paperArea.Bottom));
            DrawMargin(graphics, new Point(paperArea.Left, contentArea.Top), new Point(paperArea.Right, contentArea.Top));
            DrawMargin(graphics, new Point(paperArea.Left, contentArea.Bottom), new Point(paperArea.Right, contentArea.Bottom));
        }

        private static Pen CreateMarginPen()
        {

            var pen = new Pen(marginColor, width: 1);
            // Equal dash and gap lengths, measured in pen widths, give an even dashed line.
            pen.DashPattern = new[] { marginDashLenght, marginDashLenght };
            return pen;
        }

        // a little bit of joy #2
        // gets 2 points and draws line from 1 to 2. Alignment through x\y axis
        internal static void DrawMargin(Graphics g, Point point1, Point point2)
        {
            // A new pen is created and disposed for every line.
            using (var marginPen = CreateMarginPen())
            {
                g.DrawLine(marginPen, point1, point2);
            }
        }

        // translates margins from inches to pixels via device DPI
        internal static Margin GetPixelsMargins(Margin inchesMargin, float dpi)
        {
            // Each side is multiplied by the DPI and rounded, so 0.5 inch at 96 DPI is 48 pixels.
            // No scaling to the preview happens here.
            return new Margin(InchesToPixels(inchesMargin.Left, dpi), InchesToPixels(inchesMargin.Right, dpi),
                InchesToPixels(inchesMargin.Top, dpi), InchesToPixels(inchesMargin.Bottom, dpi));
        }

        private static int InchesToPixels(float inches, float dpi)
        {
            return Convert.ToInt32(inches * dpi);
        }

        /// <summary>
        /// Scales a given value using the specified aspect ratio.
        /// </summary>
        /// <param name="aspectRatio">The aspect ratio for scaling the value.</param>
        internal static double GetScaledMargin(float initialValue, double aspectRatio)
        {
            // An aspect ratio of 1 leaves the value unchanged; larger ratios shrink it in step
            // with the sheet.
            return initialValue / aspectRatio;
        }

        private static (Point startPoint, Point endPoint) CalculateLeftMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
        {
            // x and dx are the same, so the line is vertical, running from the sheet's top to its
            // bottom.
            var x = Convert.ToInt32(paperArea.X + GetScaledMargin(margin.Left, aspectRatio));
            var y = paperArea.Y;

            var dx = Convert.ToInt32(paperArea.X + GetScaledMargin(margin.Left, aspectRatio));
            var dy = Convert.ToInt32(paperArea.Y + paperArea.Height);

            return (new Point(x, y), new Point(dx, dy));
        }

        private static (Point startPoint, Point endPoint) CalculateRightMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
        {
            // Measured inward from the sheet's right edge.
            var x = Convert.ToInt32(paperArea.X + paperArea.Width - GetScaledMargin(margin.Right, aspectRatio));
            var y = paperArea.Y;

            var dx = Convert.ToInt32(paperArea.X + paperArea.Width - GetScaledMargin(margin.Right, aspectRatio));
            var dy = Convert.ToInt32(paperArea.Y + paperArea.Height);

            return (new Point(x, y), new Point(dx, dy));
        }

        private static (Point startPoint, Point endPoint) CalculateTopMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
        {
            var x = paperArea.X;
            // A horizontal line: both points share y, and x runs across the sheet.
            var y = Convert.ToInt32(paperArea.Y + GetScaledMargin(margin.Top, aspectRatio));

            var dx = Convert.ToInt32(paperArea.X + paperArea.Width);
            var dy = y;

            return (new Point(x, y), new Point(dx, dy));
        }

        private static (Point startPoint, Point endPoint) CalculateBottomMarginPoints(Rectangle paperArea, Margin margin, double aspectRatio)
        {
            var x = paperArea.X;
            // Measured upward from the sheet's bottom edge.
            var y = Convert.ToInt32(paperArea.Y + paperArea.Height - GetScaledMargin(margin.Bottom, aspectRatio));

            var dx = Convert.ToInt32(paperArea.X + paperArea.Width);
            var dy = y;

            return (new Point(x, y), new Point(dx, dy));
        }
    }
}
