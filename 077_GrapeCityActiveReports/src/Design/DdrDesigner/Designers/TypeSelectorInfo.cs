/*
 * Lays out the type selector as a bold title above a grid of equal cells, one per type, centred in
 * the given area. Layout measures the title, sizes a cell from the first type, picks a grid shape
 * that fits, lays out each TypeInfo in its cell and moves the title just above the first cell.
 * HasTypesToRender records whether any shape fit, and both HitTest and the glyph's painting check
 * it. Fonts are created once on first access and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class TypeSelectorInfo
    {
        private readonly string _text;
        private RectangleF _textArea;
        private readonly List<TypeInfo> _typeInfos = new List<TypeInfo>();
        private readonly ReportComponentDesigner _designer;
        private static Font _titleFont;
        private static Font _chartTypeFont;

        internal static readonly float SpaceBetweenImageAndText = 5f;
        internal static readonly float RightAndLeftImageMargin = 10f;
        internal static readonly float TopAndBottomMargin = 5f;

        public TypeSelectorInfo(ReportComponentDesigner designer, List<TypeInfo> typeInfos)
        {
            _designer = designer;
            _text = CommonResources.ChartSelectorTitle;
            _typeInfos = typeInfos;
        }

        /// <summary>
        /// The list must hold at least one type, because the first entry sizes every cell. The area
        /// is reduced by the title height before cells are placed.
        /// </summary>
        public void Layout(RectangleF area)
        {
            using (Graphics g = _designer.CreateGraphics())
            {
                _textArea = area;
                SizeF textSize = g.MeasureString(_text, TitleFont, area.Size);
                _textArea.Height = textSize.Height;

                area.Height -= textSize.Height;
                area.Y += textSize.Height;

                SizeF glyphSize = new SizeF(_typeInfos[0].Image.Width, _typeInfos[0].Image.Height);
                glyphSize.Height += g.MeasureString(_typeInfos[0].Text, ChartTypeFont, area.Size).Height;
                // Cell size example: a 48 by 48 image whose caption measures 13 high gives a cell
                // 68 wide (48 + 2×10) and 76 high (48 + 13 + 2×5 + 5).
                glyphSize.Width += RightAndLeftImageMargin * 2;
                glyphSize.Height += (TopAndBottomMargin * 2) + SpaceBetweenImageAndText;

                var layoutAreas = GetLayoutAreas(area, glyphSize, _typeInfos.Count);
                HasTypesToRender = layoutAreas.Length > 0;

                for (int i = 0; i < layoutAreas.Length; ++i)
                    _typeInfos[i].Layout(layoutAreas[i], g);

                if (layoutAreas.Length > 0)
                    _textArea.Y = layoutAreas[0].Top - (_textArea.Height + SpaceBetweenImageAndText);
            }
        }

        /// <summary>
        /// Here col counts grid rows and row counts columns: the width test multiplies by row, and
        /// col is passed as the rows argument. Example: 5 types give 2 rows and remainder 1, so 3
        /// rows of 2 columns. If that does not fit, fewer rows are tried down to one, then more
        /// rows up to one per type, each with columns rounded up. An empty result means nothing
        /// fits.
        /// </summary>
        private static RectangleF[] GetLayoutAreas(RectangleF totalArea, SizeF glyphSize, int glyphsCount)
        {
            var col = (int)Math.Sqrt(glyphsCount);
            int row = Math.DivRem(glyphsCount, col, out var reminder);

            if (reminder > 0)
                col++;

            if (totalArea.Width >= glyphSize.Width * row && totalArea.Height >= glyphSize.Height * col)
                return CalculateLayoutAreas(glyphsCount, col, row, totalArea, glyphSize);

            int oldValue = col;
            while(--col > 0)
            {
                row = Math.DivRem(glyphsCount, col, out reminder);
                if (reminder > 0)
                    row++;

                if(totalArea.Width >= glyphSize.Width * row && totalArea.Height >= glyphSize.Height * col)
                    return CalculateLayoutAreas(glyphsCount, col, row, totalArea, glyphSize);
            }

            col = oldValue;
            while(++col <= glyphsCount)
            {
                row = Math.DivRem(glyphsCount, col, out reminder);
                if (reminder > 0)
                    row++;

                if (totalArea.Width >= glyphSize.Width * row && totalArea.Height >= glyphSize.Height * col)
                    return CalculateLayoutAreas(glyphsCount, col, row, totalArea, glyphSize);
            }

            return new RectangleF[0];
        }

        /// <summary>
        /// Any remainder row goes at the top, centred, with halfInterval shifting it by half the
        /// empty columns. For 5 types in 3 rows of 2 columns: remainder 1 and halfInterval 0.5, so
        /// the top cell sits half a cell right of x, and rows 1 and 2 hold two cells each.
        /// </summary>
        private static RectangleF[] CalculateLayoutAreas(int glyphsCount, int rows, int columns, RectangleF totalArea, SizeF glyphSize)
        {
            Math.DivRem(glyphsCount, columns, out var reminder);

            float x = totalArea.Left + (totalArea.Width - (glyphSize.Width * columns)) / 2;
            float y = totalArea.Top + (totalArea.Height - (glyphSize.Height * rows)) / 2;

            int k = 0;
            var result = new RectangleF[glyphsCount];
            float halfInterval = (float)(columns - reminder) / 2;
            for (int i = 0; i < reminder; i++)
                result[k++] = new RectangleF(x + (i + halfInterval) * glyphSize.Width, y, glyphSize.Width, glyphSize.Height);

            int j = 0;
            if (reminder != 0)
                j = 1;

            for (int row = j; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    result[k++] = new RectangleF(x + column * glyphSize.Width, y + row * glyphSize.Height, glyphSize.Width, glyphSize.Height);
                    if (k >= glyphsCount)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first type in list order whose image or caption area from the last Layout
        /// contains the point.
        /// </summary>
        public TypeInfo HitTest(PointF point)
        {
            if (!HasTypesToRender)
                return null;

            foreach (TypeInfo typeInfo in _typeInfos)
            {
                if (typeInfo.ImageArea.Contains(point) || typeInfo.TextArea.Contains(point))
                    return typeInfo;
            }

            return null;
        }

        public System.Collections.IEnumerable TypeInfos
        {
            get { return _typeInfos; }
        }

        public string Text
        {
            get { return _text; }
        }

        public RectangleF TextArea
        {
            get { return _textArea; }
        }

        public bool HasTypesToRender { get; private set; }

        public static Font TitleFont
        {
            get
            {
                return _titleFont ?? (_titleFont = new Font(
                        CommonResources.TypeSelectorLabelsFont, 12f, FontStyle.Bold));
            }
        }

        public static Font ChartTypeFont
        {
            get
            {
                return _chartTypeFont ?? (_chartTypeFont = new Font(
                        CommonResources.TypeSelectorLabelsFont, 8f));
            }
        }

        public static Brush BackgroundColorBrush
        {
            get { return Brushes.AliceBlue; }
        }

        public static Brush ForeColorBrush
        {
            get { return Brushes.Black; }
        }
    }
}
