/*
 * Builds data labels for bar plots drawn on radial or polygonal axes and anchors each label to one
 * edge of its donut slice. The plugin rejects any plot or option it does not handle and otherwise
 * wraps the label option in a _BelrovanDonutFlippingDataLabelDefinition. The attachment agent
 * repeats the radial-or-polygonal, unswapped check in its filter. For a point view, it computes an
 * anchor at the slice's mid-radius together with tangent and radial direction vectors. It also
 * derives a boolean flag, which it stores in _BELROVANDonutFlippingPointAttachInfo alongside the
 * base attach info.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart.AnnotationLib;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANDonutFlippingDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance; the constructor takes no arguments and every property setter is
        /// private, so all instances hold the same name, type and priority.
        /// </summary>
        public static readonly BELROVANDonutFlippingDataLabelPlugin defaultPlugin = new BELROVANDonutFlippingDataLabelPlugin();

        public BELROVANDonutFlippingDataLabelPlugin()
        {
            PluginName = "BELROVANDonutFlippingLabels";
            PluginType = "DataLabelPlugin";
            priority = 10;
        }

        /// <summary>
        /// True only for radial or polygonal axis modes, where bars become donut slices.
        /// </summary>
        private bool is_aware(IPlotDefinition plotDefinition)
        {
            return (plotDefinition._plotConfigOption.axisMode == Options.AxisMode.Radial || plotDefinition._plotConfigOption.axisMode == Options.AxisMode.Polygonal);
        }

        /// <summary>
        /// Returns null for every case it does not handle, so null means "not this plugin". It
        /// handles only DataPoint scope with a plugin option on an unswapped Bar plot whose axis is
        /// radial or polygonal.
        /// </summary>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            if (option.scope != "DataPoint") return null;
            if (pluginOption == null) return null;
            if (plotDefinition._getType() != "Bar") return null;
            if (plotDefinition._plotConfigOption.swapAxes) return null;
            if (!is_aware(plotDefinition)) return null;

            var o = pluginOption.arguments;

            IGCESDonutFlippingDataLabelOption pointOption;
            // Arguments that already have the flipping-option type are used as they are; anything
            // else, including null, is rebuilt from its raw option(), or from null.
            if (o is IGCESDonutFlippingDataLabelOption) pointOption = (IGCESDonutFlippingDataLabelOption)o;
            else pointOption = new _BELROVANDonutFlippingDataLabelOption(o != null ? o.option() : null, false);
            // The scope is checked again on the resolved point option, since it can differ from
            // the text option's scope.
            if (pointOption.scope != "DataPoint") return null;
            return new _BelrovanDonutFlippingDataLabelDefinition(plotDefinition, pointOption);
        }

        private string _name;
        private string _type;
        private double _priority;

        public string PluginName
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        public string PluginType
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }

        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }

        /// <summary>
        /// Answers only for the two interfaces this class serves; any other name gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "IPlugin" || name == "IDataLabelDefinitionBuilder")
            {
                return this;
            }
            return null;
        }
    }

    /// <summary>
    /// Attach info that also carries a flag, computed by the agent from placement, axis direction,
    /// angle and position.
    /// </summary>
    public class _BELROVANDonutFlippingPointAttachInfo : PointAttachInfo
    {
        private bool _xDirIsInside = false;

        public bool xDirIsInside
        {
            get
            {
                return _xDirIsInside;
            }
            set
            {
                _xDirIsInside = value;
            }
        }

        public _BELROVANDonutFlippingPointAttachInfo(IPoint point, Vector xDir, Vector yDir, Vector xOffsetDir, Vector yOffsetDir, bool xDirIsInside)
            : base(point, xDir, yDir, xOffsetDir, yOffsetDir)
        {
            this.xDirIsInside = xDirIsInside;
        }
    }

    /// <summary>
    /// Places a label on a radial bar point, choosing either the slice's start edge or its end
    /// edge.
    /// </summary>
    public class _BELROVANDonutFlippingPointAttachmentAgent : _PointAttachmentAgent
    {
        protected IBarRadialCartesianPointView _pointView()
        {
            return _pointView_;
        }

        /// <summary>
        /// Accepts a point only when its plot is radial or polygonal and its axes are not swapped,
        /// matching the plugin's own gate.
        /// </summary>
        public override bool _filter(IQueryInterface obj)
        {
            return
            (
            _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getDefinition()._plotConfigOption.axisMode == Options.AxisMode.Radial
            ||
            _pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getDefinition()._plotConfigOption.axisMode == Options.AxisMode.Polygonal
            )
            &&
            !_pointView()._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._swapAxes()
            ;
        }

        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            return _simplePointAttachmentInfo(_pointView(), placement, position);
        }

        public _BELROVANDonutFlippingPointAttachmentAgent(
            IBarRadialCartesianPointView pointView
            , GrapeCity.DataVisualization.Options.Placement placement
            , GrapeCity.DataVisualization.Options.AnnotationPosition position
            )
        {
            _pointView_ = pointView;
            this.placement = placement;
            this.position = position;
        }

        private readonly IBarRadialCartesianPointView _pointView_;
        private readonly GrapeCity.DataVisualization.Options.Placement placement;
        private readonly GrapeCity.DataVisualization.Options.AnnotationPosition position;

        /// <summary>
        /// The placement first sets needReverse, which is then compared with the axis reversal to
        /// pick the edge. That choice resets needReverse, and later steps may toggle it again.
        /// </summary>
        private PointAttachInfo _simplePointAttachmentInfo(
            IBarRadialCartesianPointView pointView
            , GrapeCity.DataVisualization.Options.Placement placement
            , GrapeCity.DataVisualization.Options.AnnotationPosition position)
        {
            var groupView = pointView._getCartesianSeriesView()._getCartesianGroupView();

            var needReverse = false;
            var angle = pointView._getSweep();
            Vector xDir;
            Vector yDir;

            // Top always asks for reversal; Bottom, Right and Left follow the sign of the value.
            // Any other placement leaves it false.
            switch (placement)
            {
                case Options.Placement.Top:
                    needReverse = true;
                    break;
                case Options.Placement.Bottom:
                    needReverse = pointView._isPositive();
                    break;
                case Options.Placement.Right:
                    needReverse = pointView._isPositive();
                    break;
                case Options.Placement.Left:
                    needReverse = pointView._isPositive();
                    break;
            }

            {
                // The result of the cast is dereferenced without a check, so the vertical axis
                // view is assumed to be an IRadialAxisView.
                var axisView = groupView._verticalAxisView() as IRadialAxisView;
                // When the axis reversal equals needReverse, the label goes on the start edge and
                // the flag becomes true. Otherwise it goes on the end edge and the flag becomes
                // false. For example, Top on a non-reversed axis gives true != false, so the angle
                // is start plus sweep and the flag is false.
                if (axisView._scaleModel._getReversed() == needReverse)
                {
                    angle = pointView._getStartAngle();
                    needReverse = true;
                }
                else
                {
                    angle = pointView._getStartAngle() + pointView._getSweep();
                    needReverse = false;
                }
            }

            // The anchor sits halfway between the inner and outer radius, at the chosen edge
            // angle.
            IPoint point = pointView._getPointCoordOnDonutShape(angle, (pointView._getInnerRadius() + pointView._getRadius()) / 2);
            // xDir is the tangent, rotated a quarter turn from the radius. At angle 0 it is (0,
            // 1), while yDir is (1, 0).
            xDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(angle + GrapeCity.DataVisualization.TypeScript.Math.PI / 2), GrapeCity.DataVisualization.TypeScript.Math.sin(angle + GrapeCity.DataVisualization.TypeScript.Math.PI / 2));
            yDir = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(angle), GrapeCity.DataVisualization.TypeScript.Math.sin(angle));

            // Where the sine of the angle is positive, both vectors are turned around and the flag
            // is toggled. At angle 0 the sine is 0, so nothing flips.
            if (GrapeCity.DataVisualization.TypeScript.Math.sin(angle) > 0)
            {
                xDir = xDir.reverse();
                yDir = yDir.reverse();
                needReverse = !needReverse;
            }

            // Any position other than Inside toggles the flag once more.
            if (position != GrapeCity.DataVisualization.Options.AnnotationPosition.Inside) needReverse = !needReverse;

            // The offset directions come from the group view for the same angle, not from the
            // flipped vectors above.
            var result = _getXYDirection(groupView, angle);
            return new _BELROVANDonutFlippingPointAttachInfo(point, xDir, yDir, result.xDir, result.yDir, needReverse);

        }
    }
}
