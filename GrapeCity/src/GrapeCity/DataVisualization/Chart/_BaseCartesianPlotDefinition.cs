/*
 * Shared base for Cartesian plot definitions. Once the base constructor has built the encodings,
 * it caches the value encodings and the single-field detail encodings that the rest of the plot
 * reads. It also reports whether the plot stacks, and it maps the axis mode and mirror state to a
 * coordinate system name. Order matters: the caches are filled before the view comparer is made,
 * and _isStack reads the detail cache, so it returns false if called before _buildEncodings.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public abstract class _BaseCartesianPlotDefinition : _BasePlotDefinition<ICartesianEncodingsDefinition>, ICartesianPlotDefinition
    {
        /// <summary>
        /// The encodings are read into the caches as soon as the base has built them, and the view
        /// order comparer is built last because it reads the stacking state.
        /// </summary>
        public _BaseCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder, IEncodingsDefinitionBuilder<ICartesianEncodingsDefinition> encodingsDefinitionBuilder, ILegendSymbolViewBuilder legendSymbolViewBuilder = null, ILegendAdopter legendAdopter = null)
            : base(layoutDefinition, schema, option, plotViewBuilder, plotDataBuilder, encodingsDefinitionBuilder, legendSymbolViewBuilder, legendAdopter)
        {
            _buildEncodings();
            _visualViewOrderComparer = new CartesianCompositeViewComparer(this);
        }

        /// <summary>
        /// Only the first cached detail decides: the plot stacks if that detail is a stack-group
        /// detail, and an empty list gives false. _buildEncodings drops details that are not
        /// single-field, so this first entry may not be the first declared detail.
        /// </summary>
        public bool _isStack()
        {
            var detailEncodingDefinitions = _detailDefinitions();
            if (detailEncodingDefinitions == null)
                return false;
            if (detailEncodingDefinitions.Count > 0)
            {
                return detailEncodingDefinitions[0] is IStackGroupDetailEncodingDefintion;
            }
            return false;
        }

        /// <summary>
        /// Null until _buildEncodings runs, then an empty array when there are no value encodings.
        /// </summary>
        private IValueEncodingDefinition[] _allvalueEncodingDefinitions;

        /// <summary>
        /// Set once, in the constructor.
        /// </summary>
        public IComparer<IView> _visualViewOrderComparer { get; private set; }

        public IValueEncodingDefinition[] _valueDefinitions()
        {
            return _allvalueEncodingDefinitions;
        }

        /// <summary>
        /// Single-field detail encodings in declaration order; not null after _buildEncodings.
        /// </summary>
        private List<ISingleDataFieldDetailEncodingDefinition> _allDetailEncodingDefinitions;

        public List<ISingleDataFieldDetailEncodingDefinition> _detailDefinitions()
        {
            return _allDetailEncodingDefinitions;
        }

        /// <summary>
        /// The detail, value and content lists start empty while the other slots are null, so
        /// _buildEncodings sees no encodings.
        /// </summary>
        protected override ICartesianEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            var detailEncodingDefinitions = new List<IDetailEncodingDefinition>();
            var valueEncodingDefinitions = new List<IValueEncodingDefinition>();
            var encodingsDefinition = new _CartesianEncodingsDefinition(null,
                detailEncodingDefinitions,
                valueEncodingDefinitions,
                null,
                null,
                null,
                null,
                null,
                new List<IContentEncodingDefinition>(),
                new List<IContentEncodingDefinition>());
            return encodingsDefinition;
        }

        protected void _buildEncodings()
        {
            var encodingsDefinition = _encodingsDefinition;
            // Reset first so that a definition with no value encodings still yields a non-null
            // array.
            _allvalueEncodingDefinitions = new IValueEncodingDefinition[]{ };
            var valueEncodingDefinitions = encodingsDefinition._valueEncodingDefinitions;

            if (valueEncodingDefinitions != null && valueEncodingDefinitions.Count > 0)
            {
                // With a category encoding, all value encodings are kept. Without one, xy-style
                // encodings win: two xy-style encodings and one plain one leave just the two
                // xy-style ones. Plain encodings are used only when there is no xy-style one.
                if (encodingsDefinition._getCategoryEncodingDefinition() != null)
                {
                    _allvalueEncodingDefinitions = valueEncodingDefinitions.toArray();
                }
                else
                {
                    var xValueEncodingDefinitions = new List<IValueEncodingDefinition>();
                    var nonXValueEncodingDefinitions = new List<IValueEncodingDefinition>();

                    foreach (var valueEncodingDefinition in valueEncodingDefinitions)
                    {
                        if (valueEncodingDefinition is IXyStyleValueEncodingDefinition)
                        {
                            xValueEncodingDefinitions.push(valueEncodingDefinition);
                        }
                        else
                        {
                            nonXValueEncodingDefinitions.push(valueEncodingDefinition);
                        }
                    }

                    if (xValueEncodingDefinitions.Count > 0)
                    {
                        _allvalueEncodingDefinitions = xValueEncodingDefinitions.toArray();
                    }
                    else
                    {
                        _allvalueEncodingDefinitions = nonXValueEncodingDefinitions.toArray();
                    }
                }
            }

            // Created before the early returns so that the cache is an empty list, not null, when
            // there are no details.
            _allDetailEncodingDefinitions = new List<ISingleDataFieldDetailEncodingDefinition>();

            if (encodingsDefinition._detailEncodingDefinitions == null)
                return;

            if (encodingsDefinition._detailEncodingDefinitions.Count <= 0)
                return;

            var detailEncodingDefinitions = encodingsDefinition._detailEncodingDefinitions;

            foreach (var detailEncodingDefinition in detailEncodingDefinitions)
            {
                if (detailEncodingDefinition is ISingleDataFieldDetailEncodingDefinition)
                {
                    var encoding = detailEncodingDefinition as ISingleDataFieldDetailEncodingDefinition;
                    _allDetailEncodingDefinitions.push(encoding);
                }
            }
        }

        protected bool _isMirror()
        {
            // With swapped axes in a non-Cartesian axis mode, the plot is never mirrored.
            if (this._plotConfigOption.axisMode != AxisMode.Cartesian && this._plotConfigOption.swapAxes)
            {
                return false;
            }

            var detailEncodingDefinitions = _encodingsDefinition._detailEncodingDefinitions;
            // Mirroring needs at least one detail in the Mirror group plus a category encoding.
            // This reads the raw details, not the single-field cache.
            if (detailEncodingDefinitions.filter(a => a._group == Group.Mirror).Count <= 0)
            {
                return false;
            }

            return _encodingsDefinition._getCategoryEncodingDefinition() != null;
        }

        public AxisMode _getAxisMode()
        {
            return this._plotConfigOption.axisMode;
        }

        /// <summary>
        /// Example: Radial mode with a Mirror detail and a category encoding gives
        /// "MirrorCartesianRadial". Any mode other than Polygonal or Radial maps as Cartesian.
        /// </summary>
        public override string _getCoordinateSystemType()
        {
            var axisMode = _plotConfigOption.axisMode;

            switch (axisMode)
            {
                case AxisMode.Polygonal:
                    return _isMirror() ? "MirrorCartesianPolygonal" : "CartesianPolygonal";
                case AxisMode.Radial:
                    return _isMirror() ? "MirrorCartesianRadial" : "CartesianRadial";
                case AxisMode.Cartesian:
                default:
                    return _isMirror() ? "MirrorCartesianXy" : "CartesianXy";
            }
        }

        /// <summary>
        /// Fixed for every Cartesian plot, whatever the axis mode.
        /// </summary>
        public override string _getDataModelType()
        {
            return "Cartesian";
        }
    }
}
