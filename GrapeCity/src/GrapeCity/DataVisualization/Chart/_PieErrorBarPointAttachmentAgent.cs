/*
 * Attaches error bars to the points of a radial plot. The plot must swap its axes and use a
 * polygonal or radial axis mode. pointAttachmentInfo takes the point's connection point, which is
 * the symbol centre or the outer or inner edge of a bar segment. AdjustPrototypes turns that point
 * into an angle and a radius about the radial axis origin, may move it to the variability join
 * value, and writes the results into the plus and minus error bar prototypes. Both fields are set
 * once in the constructor and used by every method.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _PieErrorBarPointAttachmentAgent : _PointAttachmentAgent
    {
        private readonly ICartesianPointView pointView;

        private readonly IErrorBarRadialCartesianOverlayItemView overlayItem;

        #region IPointAttachmentAgentDefinition

        /// <summary>
        /// The agent applies only when the plot swaps its axes and its axis mode is Polygonal or
        /// Radial. For any other mode, or when the axes are not swapped, it returns false. obj is
        /// not read.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            var plot = (this.overlayItem._errorBarOverlayView()._getCartesianPlotView());
            var axisMode = plot._getCartesianPlotDefinition()._getAxisMode();

            if (!plot._swapAxes())
                return false;

            if (axisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal)
                return true;

            return axisMode == GrapeCity.DataVisualization.Options.AxisMode.Radial;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            PointAttachInfo result = null;

            // The direction vectors start as horizontal and vertical. AdjustPrototypes reverses
            // both of them for radial line prototypes on a reversed scale.
            result = new PointAttachInfo(this._getConnectionPoint(), Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());

            this.AdjustPrototypes(result);

            return result;
        }

        private void AdjustPrototypes(PointAttachInfo info)
        {
            var plus = this.overlayItem._plus();
            var minus = this.overlayItem._minus();
            var axisView = (this.overlayItem._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView);
            // The angle and radius are polar coordinates of the point about the axis origin (_cx,
            // _cy). For example, the point (13, 14) with origin (10, 10) gives the offset (3, 4)
            // and a radius of 5.
            var angle = Vector.angle(new Vector(info.point.x - axisView._cx, info.point.y - axisView._cy), Vector.horizon());
            var radius = GrapeCity.DataVisualization.TypeScript.Math.sqrt(((info.point.x - axisView._cx) * (info.point.x - axisView._cx)) + ((info.point.y - axisView._cy) * (info.point.y - axisView._cy)));

            // When the join is replaced, a Y-related bar keeps its angle, and its radius becomes
            // the scaled join value. Otherwise the angle becomes the join value scaled on the x
            // axis view, and the radius is kept. The angle variable is overwritten, so the
            // prototypes below receive the new angle.
            if (this.overlayItem._errorBarOverlayView()._calculator()._replaceJoin())
            {
                if (this.overlayItem._errorBarOverlayView()._isYRelated())
                {
                    var join = axisView._scaleModel._value(this.overlayItem._varibility().join).Value;

                    info.point = new Point(GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * join + axisView._cx, GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * join + axisView._cy);
                }
                else
                {
                    var angleAxisView = ((this.overlayItem._getCartesianGroupView()._xAxisView()) as IRadialAxisView);
                    angle = angleAxisView._scaleModel._value(this.overlayItem._varibility().join).Value;

                    info.point = new Point(GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * radius + angleAxisView._cx, GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * radius + angleAxisView._cy);
                }
            }

            // With only plus present, a RadErrorBarPrototype gets the radius and the start angle.
            // A RadialLineErrorBarPrototype gets the angle, and on a reversed scale both direction
            // vectors are flipped first. If both prototypes are null, this branch returns without
            // changes.
            if (minus == null)
            {
                if (plus is RadErrorBarPrototype)
                {
                    (plus as RadErrorBarPrototype).radius = radius;
                    (plus as RadErrorBarPrototype).start = angle;
                    return;
                }

                if (plus is RadialLineErrorBarPrototype)
                {
                    if (axisView._scaleModel._getReversed())
                    {
                        info.xDir = info.xDir.reverse();
                        info.yDir = info.yDir.reverse();
                    }
                    (plus as RadialLineErrorBarPrototype).angle = angle;
                }
                return;
            }

            // With only minus present, the same rules as the plus-only case apply.
            if (plus == null)
            {
                if (minus is RadErrorBarPrototype)
                {
                    (minus as RadErrorBarPrototype).radius = radius;
                    (minus as RadErrorBarPrototype).start = angle;
                    return;
                }

                if (minus is RadialLineErrorBarPrototype)
                {
                    if (axisView._scaleModel._getReversed())
                    {
                        info.xDir = info.xDir.reverse();
                        info.yDir = info.yDir.reverse();
                    }
                    (minus as RadialLineErrorBarPrototype).angle = angle;
                }
                return;
            }

            // Both prototypes get identical values only when they are the same kind. A mixed pair
            // is left unchanged.
            if (plus is RadErrorBarPrototype && minus is RadErrorBarPrototype)
            {
                (minus as RadErrorBarPrototype).radius = radius;
                (plus as RadErrorBarPrototype).radius = radius;
                (minus as RadErrorBarPrototype).start = angle;
                (plus as RadErrorBarPrototype).start = angle;
                return;
            }

            if (plus is RadialLineErrorBarPrototype && minus is RadialLineErrorBarPrototype)
            {
                if (axisView._scaleModel._getReversed())
                {
                    info.xDir = info.xDir.reverse();
                    info.yDir = info.yDir.reverse();
                }
                (minus as RadialLineErrorBarPrototype).angle = angle;
                (plus as RadialLineErrorBarPrototype).angle = angle;
            }
        }

        #endregion
        public _PieErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarRadialCartesianOverlayItemView overlayItem)
        {
            this.pointView = pointView;
            this.overlayItem = overlayItem;
        }

        /// <summary>
        /// Symbol points attach at their rectangle centre. Any other view goes through the bar
        /// path, which yields null for views that are not radial bars.
        /// </summary>
        protected IPoint _getConnectionPoint()
        {
            if (this.pointView is ISymbolCartesianPointView)
                return this.GetSymbolCenter(this.pointView as ISymbolCartesianPointView);

            return this.GetBarConnectionPoint(this.pointView);
        }

        private IPoint GetSymbolCenter(ISymbolCartesianPointView symbolView)
        {
            return symbolView._rectangle().center;
        }

        private IPoint GetBarConnectionPoint(ICartesianPointView view)
        {
            if (!(view is IBarRadialCartesianPointView))
                return null;

            var bar = view as IBarRadialCartesianPointView;
            // The angle is the middle of the bar's sweep. For example, a start of 30 and a sweep
            // of 60 give 60.
            var angle = bar._getStartAngle() + (bar._getSweep() / 2d);
            double distance;

            // The inner radius is used when exactly one of these holds: the scale is reversed, or
            // the bar is negative. For example, a positive bar on an unreversed scale compares
            // false with false and uses the outer radius.
            if ((this.overlayItem._getCartesianGroupView()._horizontalAxisView() as IRadialAxisView)._scaleModel._getReversed() != !bar._isPositive())
                distance = bar._getInnerRadius();
            else
                distance = bar._getRadius();

            // The distance is clamped to at least 0.01, so the connection point is never placed at
            // zero distance.
            if (distance < 0.01)
                distance = 0.01;

            return bar._getPointCoordOnDonutShape(angle, distance);
        }

        public override void _onAttached(IOverlayItemView overlayItemView)
        {
            // Records the attached overlay view in the point view's own overlay list.
            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IOverlayItemView>(this.pointView._overlayItemViews(), new IOverlayItemView[] { overlayItemView });
        }
    }
}
