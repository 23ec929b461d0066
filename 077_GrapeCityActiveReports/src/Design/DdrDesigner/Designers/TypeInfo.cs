/*
 * Holds one selectable type for the type selector: its caption, its image, the two enum values it
 * stands for, and the rectangles where the image and caption are drawn. Layout places both inside
 * a cell given by TypeSelectorInfo, and the glyph then paints and hit-tests with ImageArea and
 * TextArea.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class TypeInfo
    {
        private RectangleF _textArea;
        private RectangleF _imageArea;

        public TypeInfo(string typeText, Image typeImage, Enum type, Enum subtype)
        {
            _imageArea.Height = typeImage.Height;
            _imageArea.Width = typeImage.Width;

            // Caption width is set here, once, to the image width plus twice the 10-unit side
            // margin. This matches the cell width TypeSelectorInfo derives from the first type's
            // image. Layout keeps this width and changes only position and height.
            _textArea.Width = typeImage.Width + TypeSelectorInfo.RightAndLeftImageMargin * 2;
            Image = typeImage;
            Text = typeText;
            Type = type;
            Subtype = subtype;
        }

        public string Text { get; }

        public RectangleF TextArea => _textArea;

        public Image Image { get; }

        public RectangleF ImageArea => _imageArea;

        public Enum Type { get; }

        public Enum Subtype { get; }

        public void Layout(RectangleF area, Graphics g)
        {
            _imageArea = new RectangleF(
                new PointF(
                    area.X + (area.Width - Image.Width) / 2,
                    area.Y + TypeSelectorInfo.TopAndBottomMargin),
                _imageArea.Size);

            _textArea = new RectangleF(
                new PointF(area.X, area.Y + Image.Height + TypeSelectorInfo.SpaceBetweenImageAndText), _textArea.Size);

            _textArea = new RectangleF(
                _textArea.Left,
                _textArea.Top,
                _textArea.Width,
                g.MeasureString(
                    Text, TypeSelectorInfo.ChartTypeFont, area.Size).Height);
        }
    }
}
