/*
 * Builds cluster-scoped data labels and anchors them on radial stacked bar clusters. The plugin's
 * builder first rejects unsuitable requests. It then takes its arguments either as a ready label
 * option or parses their JSON into one, and returns a cluster label definition only when that
 * option's scope is "Cluster". The attachment agent accepts only radial stack cluster views. For
 * each one it chooses an angle and radius on the ring from the axis placements, gets the anchor
 * point, and builds oriented axis vectors. It also sets the label shape's angle and junction
 * layouter before returning attach info, so each call changes the shape it was given.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Xml.Schema;
using System.Text.Json;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    public class BELROVANClusterLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
    {
        /// <summary>
        /// 缺省实例
        /// </summary>
        public static readonly BELROVANClusterLabelPlugin defaultPlugin = new BELROVANClusterLabelPlugin();

        /// <summary>
        /// 构造
        /// </summary>
        public BELROVANClusterLabelPlugin()
        {
            // Name, type and priority are fixed here; their setters are private, so they cannot
            // change after construction.
            this.PluginName = "BELROVANClusterLabel";
            this.PluginType = "DataLabelPlugin";
            this.priority = 10;
        }

        /// <summary>
        /// 构建DataLabelDefinition
        /// </summary>
        /// <param name="plotDefinition"></param>
        /// <param name="option"></param>
        /// <param name="pluginOption"></param>
        /// <returns></returns>
        public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
        {
            IOption arguments;
            IGCESDataLabelOption belroVanDataLabel = null;
            System.Nullable<JsonElement> argument = null;
            // Only cluster-scoped text options that come with plugin options are handled; null
            // means no definition is built for this request.
            if (option.scope != "Cluster" || pluginOption == null)
            {
                return null;
            }
            // Map, candlestick and high-low-open-close plots never get cluster labels from this
            // plugin.
            if (plotDefinition._getType() == "Map" || plotDefinition._getType() == "Candlestick" || plotDefinition._getType() == "HighLowOpenClose")
            {
                return null;
            }

            arguments = pluginOption.arguments;
            // Arguments that already implement the label option are used as they are; otherwise
            // their JSON is wrapped in a new option, and null arguments leave the JSON null.
            if (arguments != null && arguments is IGCESDataLabelOption)
            {
                belroVanDataLabel = (IGCESDataLabelOption)arguments;
            }
            else
            {
                if (arguments != null)
                {
                    argument = arguments.option();
                }

                belroVanDataLabel = new _BELROVANDataLabelOption(argument, false);

            }

            // This checks the label option's own scope, separate from option.scope above; both
            // must be "Cluster" for a definition to be returned.
            if (belroVanDataLabel.scope == "Cluster")
            {
                return new _BelrovanBarCartesianClusterDataLabelDefinition(plotDefinition, belroVanDataLabel);
            }

            return null;
        }

        private string _name;
        /// <summary>
        /// 插件名
        /// </summary>
        public string PluginName
        {
            get {return this._name; }
            private set {this._name = value; }
        }

        private string _type;
        /// <summary>
        /// 插件类型
        /// </summary>
        public string PluginType
        {
            get {return this._type; }
            private set {this._type = value; }
        }

        private double _priority;
        /// <summary>
        /// 插件优先级
        /// </summary>
        public double priority
        {
            get {return this._priority; }
            private set {this._priority = value; }
        }

        /// <summary>
        /// QueryInterface操作
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IQueryInterface queryInterface(string name)
        {
            // Only these two interface names resolve to this object; any other name gives null.
            if (name == "IDataLabelDefinitionBuilder")
            {
                return this;
            }
            if (name == "IPlugin")
            {
                return this;
            }
            return null;
        }
    }

    //径向柱图ClusterLabel所附着的Shape的输入信息
    public class _BELROVANRadialClusterAttachmentAgent : _PointAttachmentAgent
    {
        /// <summary>
        /// The cluster view, label option and label shape are captured once and shared by every
        /// attach-info call.
        /// </summary>
        private readonly IStackClusterView _pointView;
        private readonly IGCESDataLabelOption _option;
        private readonly IRotatableLabelShapePrototype _shape;

        //Filter是判断目标对象是否属于当前类型
        public override bool _filter(IQueryInterface obj)
        {
            // Acceptance depends only on the stored view's type; the queried object is ignored.
            if (this._pointView is _StackRadialBarCluster)
            {
                return true;
            }
            return false;
        }

        //核心匹配算法
        public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
        {
            // The stored view is used with the option's x and y placements and angle type; obj
            // does not affect the result.
            return this._getPointInfo(this._pointView as IStackRadialBarCluster, _option.xPlacement, _option.yPlacement, _option.angle);
        }

        public _BELROVANRadialClusterAttachmentAgent(IStackClusterView pointView, IGCESDataLabelOption option, IRotatableLabelShapePrototype shape)
        {
            _pointView = pointView;
            _option = option;
            _shape = shape;
        }

        private bool _plotHasSwapedAxis(IPlotView plotview)
        {
            // Only cartesian plot views can report swapped axes; any other view counts as
            // unswapped.
            if (plotview is ICartesianPlotView)
                return ((ICartesianPlotView)plotview)._swapAxes();
            else
                return false;
        }

        protected PointAttachInfo _getPointInfo(IStackRadialBarCluster view, DataLabelAxisPlacement xplacement, DataLabelAxisPlacement yplacement, DataLabelAngleType angleType)
        {
            double mid, r;
            bool swap;
            double xvalue;
            double yvalue;
            _BELROVANPointAttachmenInfo info;
            IPoint p;
            double angle = 0;
            double positionAngle;
            Vector yaxisposition;
            Vector xaxisposition;
            Vector xaxisrotation;
            Vector yaxisrotation;

            ICartesianPlotView plotview = view._plotView() as ICartesianPlotView;

            // Hidden clusters produce no attach info.
            if (!view._visible())
            {
                return null;
            }

            // The default anchor is the middle of the sector: start 0 and sweep π/2 give mid π/4,
            // and radius 100 with inner radius 40 gives r 70.
            mid = view._startAngle() + view._sweep() / 2;
            r = (view._radius() + view._innerRadius()) / 2;
            swap = this._plotHasSwapedAxis(plotview);

            xvalue = BELROVANClusterLabelUtil.xAxisPositionValue(view, xplacement);
            yvalue = BELROVANClusterLabelUtil.yAxisPositionValue(view, yplacement);

            // A nonzero x placement moves the anchor to an edge: with swapped axes x runs along
            // the angle, so positive means the end angle and negative the start; otherwise x runs
            // along the radius, so it picks the outer or inner radius.
            if (xvalue != 0)
            {
                if (xvalue > 0)
                {
                    if (swap)
                    {
                        mid = view._startAngle() + view._sweep();
                    }
                    else
                    {
                        r = view._radius();
                    }
                }
                else
                {
                    if (swap)
                    {
                        mid = view._startAngle();
                    }
                    else
                    {
                        r = view._innerRadius();
                    }
                }
            }

            // The y placement does the same with the roles reversed, so x and y always move
            // different coordinates; zero keeps the centred value.
            if (yvalue != 0)
            {
                if (yvalue > 0)
                {
                    if (swap)
                    {
                        r = view._radius();
                    }
                    else
                    {
                        mid = view._startAngle() + view._sweep();
                    }
                }
                else
                {
                    if (swap)
                    {
                        r = view._innerRadius();
                    }
                    else
                    {
                        mid = view._startAngle();
                    }
                }
            }

            p = view._getPointCoordOnStackRadialBarCluster(mid, r);

            // No coordinate means the label cannot be placed, so no info is returned.
            if (p == null)
            {
                return null;
            }

            // The rotation axes are the radial unit vector at mid and the tangent a quarter turn
            // ahead.
            xaxisrotation = new Vector(Math.cos(mid), Math.sin(mid));
            yaxisrotation = new Vector(Math.cos(mid + Math.PI / 2), Math.sin(mid + Math.PI / 2));

            // Swapped axes exchange them, so x follows the tangent and y the radius.
            if (swap)
            {
                Vector temp = yaxisrotation;
                yaxisrotation = xaxisrotation;
                xaxisrotation = temp;
            }

            // Each axis vector is reversed when its axis's far direction is negative.
            if (BELROVANClusterLabelUtil.xAxisFarDirection(view) < 0)
            {
                xaxisrotation = xaxisrotation.reverse();
            }

            if (BELROVANClusterLabelUtil.yAxisFarDirection(view) < 0)
            {
                yaxisrotation = yaxisrotation.reverse();
            }

            // Horizontal labels keep screen axes for position and record the radial angle; the
            // shape's angle is not set on this path.
            if (angleType == DataLabelAngleType.Horizontal)
            {
                _shape._setJunctionLayouter(new _BELROVANRadialHorizontalLabelJunctionLayouter(_option, _shape));
                info = new _BELROVANPointAttachmenInfo(p, Vector.horizon(), Vector.vertical(), xaxisrotation, yaxisrotation);
                info.radialAngle = mid;
            }
            else
            {
                xaxisposition = new Vector(Math.cos(mid), Math.sin(mid));
                // This tangent points a quarter turn behind mid, opposite to the y rotation axis.
                yaxisposition = new Vector(Math.cos(mid - Math.PI / 2), Math.sin(mid - Math.PI / 2));

                positionAngle = Vector.angle(xaxisposition, Vector.horizon());
                angle = 0;

                // Labels parallel to Y, or with swapped axes but not both, turn a quarter turn
                // back.
                if (BELROVANLabelUtil.xor(angleType == DataLabelAngleType.ParallelToY, swap))
                {
                    angle = angle + -Math.PI / 2;
                }

                // Adding π when the cosine is negative flips the label: positionAngle π with angle
                // 0 gives cos π = −1, so angle becomes π, while positionAngle 0 with −π/2 gives
                // cosine 0 and no flip.
                if (Math.cos(positionAngle + angle) < 0)
                {
                    angle = angle + Math.PI;
                }

                this._shape._setAngle(angle);
                this._shape._setJunctionLayouter(new _BELROVANRadialLabelJunctionLayouter(_option, _shape));
                info = new _BELROVANPointAttachmenInfo(p, xaxisposition, yaxisposition, xaxisrotation, yaxisrotation);
            }

            // The swap flag and the raw placement values travel with the info, so its users can
            // tell which edge was chosen.
            info.swapped = swap;
            info.xposition = xvalue;
            info.yposition = yvalue;
            return info;
        }
    }
}
