/*
 * Lays out and draws a one-line chart title. DefaultSize measures the text and rounds the size up.
 * The layout then assigns bounds through SetBoundRect. Draw places the text's anchor point inside
 * those bounds according to Alignment, draws it, and, when a measure context is given, records a
 * clickable area for the title.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ChartLabel : LayoutElement2
    {

        /// <summary>
        /// This one shape holds the text, the style and the anchor point. Text reads and writes its
        /// value directly.
        /// </summary>
        private TextLabelShape label;
        public ChartLabel() : base()
        {
            label = new TextLabelShape(new TextFont(), this.BoundRect.Location, string.Empty);
        }

        protected override SizeF DefaultSize(IRenderContext2 context)
        {
            // Empty text skips measuring, so the size comes from the last measured bounds. That is
            // 0×0 if the text was never measured.
            if (!string.IsNullOrEmpty(this.Text))
            {
                label.Style = this.Font;
                label.Style.Anchor = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.TextAnchor.Center;
                textBounds = context.MeasureText(label).Bounds;
            }
            // Width and height are rounded up to whole units. For example, measured text of
            // 40.2×12.5 gives 41×13.
            return new SizeF((float)Math.Ceiling(textBounds.Size.Width), (float)Math.Ceiling(textBounds.Size.Height));
        }

        private bool isVertical;
        public bool IsVertical
        {
            get
            {
                return isVertical;
            }

            set
            {
                isVertical = value;
            }
        }

        public string Text
        {
            get
            {
                return label.TextValue;
            }
            set
            {
                label.TextValue = value;
            }
        }

        private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment alignment;
        public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment Alignment
        {
            get
            {
                return alignment;
            }

            set
            {
                alignment = value;
            }
        }

        private static bool IsAnyOf(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment value,
            GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment first,
            GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment second,
            GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment third)
        {
            return value == first || value == second || value == third;
        }

        private RectangleF textClip;
        private RectangleF textBounds = RectangleF.Empty;

        public override void SetBoundRect(IRenderContext2 context, RectangleF bounds)
        {
            base.SetBoundRect(context, bounds);

            // textClip becomes the part of the assigned bounds that overlaps the text's measured
            // bounds.
            var measures = context.MeasureText(label);
            textClip = BoundRect;
            textClip.Intersect(measures.Bounds);
        }


        public override void Draw(Viewport3D viewport, IChartMeasureContext measureContext)
        {

            base.Draw(viewport, measureContext);


            if (!string.IsNullOrEmpty(this.Text))
            {
                var rect = BoundRect;

                // These are the centre of the bounds, rounded down. The offsets are half the spare
                // space, rounded up.
                var floatWidth = (float)Math.Floor(rect.Left + rect.Width / 2 );
                var floatHeight = (float)Math.Floor(rect.Top + rect.Height / 2);
                var offsetX = (float)Math.Ceiling(rect.Width / 2 - textBounds.Width / 2);
                var offsetY = (float)Math.Ceiling(rect.Height / 2 - textBounds.Height / 2);

                var anchorPoint = new PointF(floatWidth, floatHeight);

                // A left or right alignment moves the centred anchor by the offset. For example,
                // with bounds from 0 to 100 wide and text 40 wide, the centre is 50 and the offset
                // is 30. Left alignment puts the anchor at 20, so the text spans 0 to 40. Right
                // alignment puts it at 80.
                if (IsAnyOf(this.Alignment, Alignment.Left, Alignment.BottomLeft, Alignment.TopLeft))
                    anchorPoint.X -= offsetX;
                else if (IsAnyOf(this.Alignment, Alignment.Right, Alignment.TopRight, Alignment.BottomRight))
                    anchorPoint.X += offsetX;
                if (IsAnyOf(this.Alignment, Alignment.Top, Alignment.TopLeft, Alignment.TopRight))
                    anchorPoint.Y -= offsetY;
                else if (IsAnyOf(this.Alignment, Alignment.Bottom, Alignment.BottomLeft, Alignment.BottomRight))
                    anchorPoint.Y += offsetY;

                label.AnchorPoint = anchorPoint;
                label.Style.ExternalBounds = BoundRect.Size;
                label.Style.Alignment = GrapeCity.ActiveReports.Drawing.StringAlignmentEx.Center;
                label.Style.LineAlignment = GrapeCity.ActiveReports.Drawing.StringLineAlignmentEx.Center;
                viewport.Draw(label);

                // Without a measure context the label is drawn but no clickable area is recorded.
                if (measureContext == null)
                    return;

                var quad = viewport.MeasureTextEx(label.TextValue, anchorPoint, label.Style);
                var corners = quad.TextBounds;
                PointF anchorPt = corners[0];
                PointF diagonalPt = corners[2];
                RectangleHelper.ConvertToLTRB(ref anchorPt, ref diagonalPt);
                // Corners 0 and 2 of the drawn text are normalised to left-top and right-bottom,
                // then the area is widened by 20 units on every side.
                var clickableRect = RectangleF.FromLTRB(anchorPt.X - 20, anchorPt.Y - 20, diagonalPt.X + 20, diagonalPt.Y + 20);

                var convWidth = measureContext.TwipsPerPixelX;
                var convHeight = measureContext.TwipsPerPixelY;
                // Each coordinate is divided by the context's twips-per-pixel factors before the
                // area is registered as the ChartTitle part.
                clickableRect = new RectangleF(clickableRect.X / convWidth, clickableRect.Y / convHeight, clickableRect.Width / convWidth, clickableRect.Height / convHeight);

                measureContext.AddMeasure(new GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics.
                    ChartPartArea(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.ChartParts.ChartTitle, clickableRect, 0));
            }
        }

        /// <summary>
        /// A vertical label stretches only vertically. A horizontal label stretches only
        /// horizontally.
        /// </summary>
        public override float VerticalElasticity
        {
            get {
                if (!IsVertical)
                    return 0;
                return 1;
            }
        }
        public override float HorizontalElasticity
        {
            get {
                if (!IsVertical)
                    return 1;
                return 0;
            }
        }

    }
}
