/*
 * A drawable scene item that holds a text string, its anchor point and style, plus a line and fill
 * for the text's bounds, and passes all of them to the renderer when drawn.
 */
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class TextLabel : SceneItem
    {
        public TextStyle Style
        {
            get;
            set;
        }

        public PointF AnchorPoint
        {
            get;
            set;
        }

        public string TextValue
        {
            get;
            set;
        }

        public Line BoundLineStyle
        {
            get;
            set;
        }

        public Backdrop BoundFillStyle
        {
            get;
            set;
        }

        protected override void DrawContent(ProjectionRenderer renderer)
        {
            // Every label makes the same call, with the last argument always true.
            renderer.DrawText(this.Style, this.AnchorPoint, this.TextValue, this.BoundLineStyle, this.BoundFillStyle, true);
        }

        /// <summary>
        /// The constructor leaves the bound line and fill unset, so they stay null until assigned
        /// through their properties.
        /// </summary>
        public TextLabel(TextStyle style, PointF anchorPoint, string textValue)
        {
            this.Style = style;
            this.AnchorPoint = anchorPoint;
            this.TextValue = textValue;
        }
    }
}
