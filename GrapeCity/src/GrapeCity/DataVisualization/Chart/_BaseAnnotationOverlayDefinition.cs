/*
 * Base for annotation overlays: it builds a view only on cartesian plots that are not text
 * cartesian, picking the view kind from how the option's pointPath parses, and offers a legend
 * items builder through queryInterface.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseAnnotationOverlayDefinition<TOption> : _BaseOverlayDefinition<TOption>, IAnnotationOverlayDefinition, IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
        where TOption : IAnnotationOverlayOption
    {
        #region

        /// <summary>
        /// Legend definition of Overlay type, made once in the constructor and only readable from
        /// outside.
        /// </summary>
        public ILegendDefinition _legendOverlayDefinition { get; private set; }

        /// <summary>
        /// Front is given to _toNonNullEnum as the display to use in place of a missing one.
        /// </summary>
        public _BaseAnnotationOverlayDefinition(IPlotDefinition plotDefinition, TOption option)
            : base(plotDefinition, option, _NativeExtension._toNonNullEnum(option.display, OverlayDisplay.Front))
        {
            _legendOverlayDefinition = new _LegendOverlayDefinition(plotDefinition, LegendType.Overlay);
        }

        public IAnnotationOverlayOption _getAnnotationOverlayOption()
        {
            return _option;
        }

        #endregion

        #region buildView

        /// <summary>
        /// A pointPath that parses as a coordinate value gets a coordinate value view; one that
        /// only parses as a data point path gets a point view; an empty or unparsable path, or a
        /// non-cartesian or text cartesian plot, gets null.
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            var pointPath = _option.pointPath;

            if (pointPath is null || pointPath == "")
            {
                return null;
            }
            else if (_CoordinateValueExpressionBuilder._defaultBuilder._build(pointPath) is null)
            {
                if (_DataPointPointPathExpressionBuilder._defaultBuilder._build(pointPath) is null)
                {
                    return null;
                }
                else if (plotView is ITextCartesianPlotView)
                {
                    return null;
                }
                else if (plotView is ICartesianPlotView cartesianPlotView)
                {
                    return new _CartesianPointAnnotationOverlayView(cartesianPlotView, this);
                }
                else
                    return null;
            }
            else if (plotView is ITextCartesianPlotView)
            {
                return null;
            }
            else if (plotView is ICartesianPlotView cartesianPlotView)
            {
                return new _CoordinateValueCartesianAnnotationOverlayView(cartesianPlotView, this);
            }
            else
                return null;
        }

        #endregion
        #region query

        /// <summary>
        /// Only the name IOverlayLegendItemsBuilder is answered, with a new builder on each call;
        /// any other name yields null without asking the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IOverlayLegendItemsBuilder")
            {
                return new _AnnotationOverlayLegendItemsBuilder(this);
            }

            return null;
        }

        #endregion
    }
}
