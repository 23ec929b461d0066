/*
 * Draws bars as 3D boxes, pyramids or cones according to each point's Bar3DStyle, on the layout
 * shared by the bar renderers. GetBarShape computes the rectangle and picks the border and fill as
 * the flat renderer does. It then chooses the solid: a box when there is no Bar3DStyle or the type
 * is Bar, a pyramid for the default, Pyramid and Custom types, and a cone otherwise.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class ShapedBarSeriesRenderer : BarSeriesRendererBase
    {
        public ShapedBarSeriesRenderer()
                : base()
        {
        }

        public ShapedBarSeriesRenderer(float barGapPct)
                : base(barGapPct)
        {
        }

        protected override void GetBarShape(ChartSeries2 view, int seriesNumber, int itemIndex, out ChartDrawable shape, out PointF barCenter)
        {
            GraphicStyle style = view.Point[itemIndex].SeriesStyle as GraphicStyle;
            RectangleF rect = RectangleF.Empty;
            PointF center = PointF.Empty;

            bool drawBars = ComputeBarBounds(view, seriesNumber, itemIndex, ref rect, ref center);

            bool hasBorder = style != null && !GraphicsHelper.LineIsNullOrInvisible(style.BorderLine);
            Pen2 line = drawBars && hasBorder ? style.BorderLine : null;
            ChartBackdrop backdrop = null;
            // The backdrop is marked for refresh here but not fitted to the bar rectangle.
            if (style != null && style.Backdrop != null && rect.Height > 0)
            {
                backdrop = style.Backdrop.GraphicsBackdrop;
                backdrop.NeedsRefresh = true;
            }

            // A bar with neither fill nor border, or with no width, records an empty marker
            // position here and yields no shape.
            if (backdrop == null && line == null || BarWidth < float.Epsilon)
            {
                PutMarkerPosition(seriesNumber - InitSeriesNo, itemIndex - FirstPointIndex, System.Drawing.PointF.Empty);
                shape = null; 
                barCenter = PointF.Empty;
                return;
            }

            Bar3DStyle barStyle = style as Bar3DStyle;
            // barStyle can be null only in this branch; the other branches read it directly.
            if (barIsVertical(barStyle))
            {
                float depth = 100;
                if (barStyle != null)
                {
                    depth = barStyle.DepthPct;
                }

                Box3D box = new Box3D(line, backdrop, rect);
                // Box depth is a percentage of the bar width (100 without a Bar3DStyle), and the
                // box shifts by half its depth on Z. Example: width 30 and DepthPct 50 give depth
                // 15 and offset 7.5.
                box.Depth = rect.Width * depth / 100;
                box.OffsetZ = box.Depth / 2;
                shape = box;
            }
            else if (barStyle.BarType == default(BarStyle) ||
                barStyle.BarType == BarStyle.Pyramid ||
                barStyle.BarType == BarStyle.Custom)
            {
                shape = CreatePyramid(barStyle, rect, backdrop, line);
            }
            else
            {
                shape = CreateCone(barStyle, rect, backdrop, line);
            }
            barCenter = center;
        }

        private ChartDrawable CreatePyramid(Bar3DStyle barStyle, RectangleF rect, ChartBackdrop backdrop, Pen2 line)
        {
            int vertexNumber;
            float rotationAngle;

            // Custom bars take their vertex count and rotation from the style; the other types get
            // four vertices and a 45 degree rotation.
            if (barStyle.BarType == BarStyle.Custom)
            {
                vertexNumber = barStyle.VertexNumber;
                rotationAngle = barStyle.RotationAngle;
            }
            else
            {
                vertexNumber = 4;
                rotationAngle = 45.0F;
            }

            Pyramid2 pyramid = new Pyramid2(line, backdrop, rect);
            pyramid.TopRadiusFactor = getTopRadius(barStyle);
            pyramid.Depth = barStyle.DepthPct / 100f;
            pyramid.VertexCount = vertexNumber;
            // The rotation is converted from degrees to radians, so 45 becomes about 0.785; the
            // depth here is a fraction, unlike the box's absolute depth.
            pyramid.RotationAngle = (float)System.Math.PI * rotationAngle / 180.0f;

            return pyramid;
        }

        private ChartDrawable CreateCone(Bar3DStyle barStyle, RectangleF rect, ChartBackdrop backdrop, Pen2 line)
        {
            return new Cone3D(line, backdrop, rect)
            {
                TopRadiusFactor = getTopRadius(barStyle),
                Depth = barStyle.DepthPct / 100f
            };
        }

        private static float getTopRadius(Bar3DStyle barStyle)
        {
            // Pyramid tapers to 0, Cone and Custom use BarTopPer as a percentage, and any other
            // type gives 1. Example: BarTopPer 25 gives 0.25.
            int topPer;
            switch (barStyle.BarType)
            {
                case BarStyle.Pyramid:
                    topPer = 0;
                    break;
                case BarStyle.Cone:
                case BarStyle.Custom:
                    topPer = barStyle.BarTopPer;
                    break;
                default:
                    topPer = 100;
                    break;
            }
            return topPer / 100.0f;  
        }

        private static bool barIsVertical(Bar3DStyle barStyle)
        {
            return barStyle == null || barStyle.BarType == BarStyle.Bar;
        }
    }
}
