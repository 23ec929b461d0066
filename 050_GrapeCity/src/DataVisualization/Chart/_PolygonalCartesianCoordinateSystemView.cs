/*
 * Draws the background and inner border of a radial coordinate system as polygon bands, one for
 * each vertical axis view. The draw happens in two passes inside a single transform. The fill pass
 * runs only when the background fill is not transparent, and the outline pass runs only when the
 * inner border stroke width is positive. Each band joins the outer radius to the inner radius at
 * the angles the axis reports.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using global::System;
    using global::System.Collections.Generic;
    using global::GrapeCity.DataVisualization.TypeScript;

    ///  <internalonly/>
    public class _PolygonalCartesianCoordinateSystemView : _RadialCartesianCoordinateSystemView
    {
        ///  <internalonly/>
        public _PolygonalCartesianCoordinateSystemView(ILayoutView ownerView, ICoordinateSystemDefinition coordinateSystemDefinition) : base(ownerView, coordinateSystemDefinition)
        {
        }

        public override void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // The method does nothing during the label pass, so the background is drawn only in
            // the non-label pass.
            if (context._renderLabel)
            {
                return;
            }
            render.beginTransform();
            // The stroke width is reset to 0 before the styles are applied. The outline pass below
            // therefore runs only if the inner border style sets a positive width.
            render.strokeWidth = 0;
            _applyBackgroundStyle(render);
            var axisViews = ArrayExtension.asArray<IPolygonalAxisView>(_getVerticalAxisViews());
            if (!_ColorUtility._isTransparent(render.fill))
            {
                foreach (var axisView in axisViews)
                {
                    this.drawAxisPolygon(render, axisView);
                }
            }
            // The fill is cleared so the second pass strokes the outlines without painting over
            // the background again.
            _StyleUtility._applyFill(render, _CssColor._none());
            _applyInnerBorderStyle(render);
            var strokeWidth = render.strokeWidth;
            if (strokeWidth.HasValue && strokeWidth.Value > 0)
            {
                foreach (var axisView in axisViews)
                {
                    this.drawAxisPolygon(render, axisView);
                }
            }
            render.restoreTransform();
        }

        private void drawAxisPolygon(IRender render, IPolygonalAxisView axisView)
        {
            // _innerRadius is scaled by _radius, so it acts as a fraction. For example, 0.5 with a
            // radius of 100 gives an inner radius of 50.
            double innerRadius = axisView._innerRadius * axisView._radius;
            double outerRadius = axisView._radius;
            var points = new List<IPoint>();
            List<double> angles = axisView.__angles(axisView);
            // At least three angles are needed to form a polygon. With fewer, the point list stays
            // empty, but drawPolygon is still called with empty coordinate arrays.
            if (angles.Count > 2)
            {
                for (int index = 0; index < angles.Count; index++)
                {
                    double angle = ArrayExtension.get(angles, index);
                    double x = GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * outerRadius + axisView._cx;
                    double y = GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * outerRadius + axisView._cy;
                    ArrayExtension.push(points, new Point(x, y));
                }
                // The inner vertices are added in reverse angle order. One closed outline then
                // traces the outer edge forward and the inner edge back, which encloses the band
                // between the two radii.
                for (int index = angles.Count - 1; index >= 0; index--)
                {
                    double angle = ArrayExtension.get(angles, index);
                    double x = GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * innerRadius + axisView._cx;
                    double y = GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * innerRadius + axisView._cy;
                    ArrayExtension.push(points, new Point(x, y));
                }
            }
            render.drawPolygon(ArrayExtension.map(points, (IPoint point) => point.x), ArrayExtension.map(points, (IPoint point) => point.y), null, null);
        }
    }
}
