/*
 * Holds the data models for a chart's plots and series. The abstract plot model keeps the plot
 * definition it was built with, and the abstract series model keeps its owning plot and a filtered
 * flag. The Cartesian series model builds on the series model and holds its group, an optional
 * detail value that acts as its key, and a point list that starts empty. When a Cartesian series
 * is built, it looks up a matching style option in the plot's configuration, and later queries
 * such as symbol visibility let that style override plot-wide settings. A series finds its
 * position among the plot's series by a reference search and caches the result on first use.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _PlotDataModel : _DataModel, IPlotDataModel, IDataModel, IQueryInterface
    {
        public abstract System.Collections.Generic.List<IPointDataModel> _points();

        public GrapeCity.DataVisualization.Chart.IPlotDefinition _definition()
        {
            return this.plotDefinition;
        }
        
        public _PlotDataModel(
            GrapeCity.DataVisualization.Chart.IDataSlices dataSlices, 
            GrapeCity.DataVisualization.Chart.IPlotDefinition definition) : 
                base(dataSlices)
        {
            this.plotDefinition = definition;
        }
        
        /// <summary>
        /// Does nothing here, so subclasses may override it for setup after construction.
        /// </summary>
        public virtual void _initialize()
        {
        }
        
        /// <summary>
        /// Returns null for every name, so no extra interface is ever exposed by this base.
        /// </summary>
        public GrapeCity.DataVisualization.Chart.IQueryInterface queryInterface(
            string name)
        {
            return null;
        }
        
        private readonly GrapeCity.DataVisualization.Chart.IPlotDefinition plotDefinition;
    }
    public class _CartesianSeriesDataModel : _SeriesDataModel, ISeriesDataModel, IDataModel, IQueryInterface, ICartesianSeriesDataModel, IGrouping<GrapeCity.DataVisualization.Options.DataValueType>
    {
        public override 
            System.Collections.Generic.List<IPointDataModel> _points()
        {
            // Passes the typed point list through asArray so that callers of the base signature
            // receive the points as the base point interface.
            return GrapeCity.DataVisualization.TypeScript.ArrayExtension.asArray<IPointDataModel>(this.points());
        }
        
        public System.Collections.Generic.List<ICartesianPointDataModel> points()
        {
            return this.pointList;
        }
        
        public ICartesianPlotDataModel plot()
        {
            // The `as` cast yields null when the owning plot does not implement the Cartesian plot
            // interface.
            return this._plot() as ICartesianPlotDataModel;
        }
        
        public IValueEncodingDefinition _valueDefinition()
        {
            // Style matching and value lookups use the group's y-value definition, so every series
            // in a group shares the same value definition.
            return this._group()._yValueDefinition();
        }
        
        public IDetailValue _detailValue()
        {
            return this.detailValue;
        }
        
        public ICartesianGroupDataModel _group()
        {
            return this.group;
        }
        
        /// <summary>
        /// Returns null for a series built without a detail value; otherwise returns that value's
        /// key.
        /// </summary>
        public GrapeCity.DataVisualization.Options.DataValueType _detail()
        {
            if ((this.detailValue != null))
            {
                return this.detailValue._key();
            }
            return null;
        }
        
        public int _index()
        {
            // The plot's series list is searched by reference only once, and the cache is never
            // cleared, so a later reordering of the plot's series is not reflected.
            if (!this.cachedIndex.HasValue)
            {
                System.Collections.Generic.List<ICartesianSeriesDataModel> seriesArray = this.plot()._seriesList();
                for (int index = 0; index < seriesArray.Count; index++)
                {
                    if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<ICartesianSeriesDataModel>(seriesArray, index) == this)
                    {
                        this.cachedIndex = index;
                        break;
                    }
                }
            }
            // If this series is not in the plot's list, the cache stays empty and reading Value
            // throws InvalidOperationException.
            return this.cachedIndex.Value;
        }
        
        /// <summary>
        /// Returns true when no point has a value, which includes a series with no points at all.
        /// </summary>
        public bool _isNulls()
        {
            foreach (var point in this.points())
            {
                double? nValueY = point._value();
                if (nValueY.HasValue)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Returns false for an empty point list, because there is then no null value to find.
        /// </summary>
        public bool _containsNull()
        {
            foreach (var point in this.points())
            {
                double? nValueY = point._value();
                if (!nValueY.HasValue)
                {
                    return true;
                }
            }
            return false;
        }
        
        public GrapeCity.DataVisualization.Options.ISeriesStyleOption _seriesStyle()
        {
            return this.seriesStyle;
        }
        
        public _CartesianSeriesDataModel(
            GrapeCity.DataVisualization.Chart.ICartesianPlotDataModel plot, 
            GrapeCity.DataVisualization.Chart.ICartesianGroupDataModel group, 
            GrapeCity.DataVisualization.Chart.IDetailValue detailValue, 
            IDataSlices dataSlices) : 
                base(plot, dataSlices)
        {
            this.group = group;
            this.detailValue = detailValue;
            this.pointList = 
                new System.Collections.Generic.List<ICartesianPointDataModel>();
            // This must run after group and detailValue are assigned, because _findSeriesStyle
            // reads both through _valueDefinition and _detailValue.
            this.seriesStyle = this._findSeriesStyle(
                plot._definition()._plotConfigOption.seriesStyles);
        }
        
        protected GrapeCity.DataVisualization.Options.ISeriesStyleOption
            _findSeriesStyle(System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ISeriesStyleOption> seriesStyleOptions)
        {
            // The first option whose valueField equals the value definition's identifier and whose
            // key matches the detail key wins. A series without a value definition or a detail
            // value never matches and gets null.
            foreach (var styleOption in seriesStyleOptions)
            {
                if (this._valueDefinition() == null)
                {
                    continue;
                }
                if (!(this._valueDefinition()._getIdentifier() == styleOption.valueField))
                {
                    continue;
                }
                if (this._detailValue() == null)
                {
                    continue;
                }
                if (!_OptionUtility._isDataEqualsConfigData(this._detailValue()._key(), styleOption.key))
                {
                    continue;
                }
                // The series keeps the result of _cloneOf, not the configured option object
                // itself.
                return _SeriesStyleOptionCloneMarker._seriesStyleOptionCloneMarker._cloneOf(styleOption);
            }
            return null;
        }
        
        /// <summary>
        /// Mirrors _detail() and serves as the grouping key for the IGrouping interface.
        /// </summary>
        public GrapeCity.DataVisualization.Options.DataValueType key
        {
            get
            {
                if ((this.detailValue != null))
                {
                    return this.detailValue._key();
                }
                return null;
            }
        }
        
        public GrapeCity.DataVisualization.Chart.ILinearGradientColorScale _getGradientColorScale()
        {
            return this.gradientColorScale;
        }
        
        /// <summary>
        /// Stores the scale without any check; null is accepted.
        /// </summary>
        public void _setGradientColorScale(
            GrapeCity.DataVisualization.Chart.ILinearGradientColorScale value)
        {
            this.gradientColorScale = value;
        }

        /// <summary>
        /// A non-null symbols setting in the series style overrides the plot-wide setting. For
        /// example, plot true and style false gives false, while plot true and style null keeps
        /// true.
        /// </summary>
        public bool? _symbols()
        {
            bool? value = this._plot()._definition()._plotConfigOption.symbols;
            GrapeCity.DataVisualization.Options.ISeriesStyleOption seriesStyleOption = this._seriesStyle();
            if (seriesStyleOption != null)
            {
                bool? styleSymbols = seriesStyleOption.symbols;
                if (styleSymbols.HasValue)
                {
                    value = seriesStyleOption.symbols;
                }
            }
            return value;
        }

        private readonly GrapeCity.DataVisualization.Chart.ICartesianGroupDataModel group;
        private readonly GrapeCity.DataVisualization.Chart.IDetailValue detailValue;
        private System.Nullable<int> cachedIndex;
        private readonly System.Collections.Generic
            .List<ICartesianPointDataModel> pointList;
        private readonly GrapeCity.DataVisualization.Options.ISeriesStyleOption seriesStyle;
        private GrapeCity.DataVisualization.Chart.ILinearGradientColorScale gradientColorScale;
    }
    public abstract class _SeriesDataModel : _DataModel, ISeriesDataModel, IDataModel, IQueryInterface
    {
        public bool _filtered {
            get
            {
                return this.filtered;
            }
            set
            {
                this.filtered = value;
            }
        }

        public abstract System.Collections.Generic.List<IPointDataModel> _points();
        
        public GrapeCity.DataVisualization.Chart.IPlotDataModel _plot()
        {
            return this.plotModel;
        }
        
        public _SeriesDataModel(IPlotDataModel plot, IDataSlices dataSlices) : base(dataSlices)
        {
            this.plotModel = plot;
            // A new series always starts unfiltered.
            _filtered = false;
        }
        
        public virtual GrapeCity.DataVisualization.Chart.IQueryInterface 
            queryInterface(string name)
        {
            return null;
        }
        
        private readonly GrapeCity.DataVisualization.Chart.IPlotDataModel plotModel;
        private bool filtered;
    }
}
