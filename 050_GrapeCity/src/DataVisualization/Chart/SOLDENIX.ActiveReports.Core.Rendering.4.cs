/*
 * Defines chart pieces that resolve axis categories, axis definitions, plot-area layouts and data
 * dimensions. A category value view stands for one category on an axis. It keeps the point views
 * that fall in that category and a hit-test region, and it reads tracker and tooltip options from
 * its axis view's definition. A singleton plugin collection asks each axis definition builder in
 * turn and keeps the first non-null definition. The plot-area definition builds its layout list
 * once, when it is created. The dimension builder tries ordinal, then linear, then an empty
 * dimension as the fallback.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Abstract base for one category on an axis. Subclasses change behaviour by overriding
    /// _orientation and _getTrackerWithOption. Its element type is set to Axis in the constructor
    /// and cannot change after that.
    /// </summary>
    public abstract class _CategoryValueView : ICategoryValueView, IViewModel, IModel, IQueryInterface, ICategoryValueModel, IShowTooltipModel, IShowTrackerViewModel, IShowViewModel
    {
        private readonly IAxisView _axisView;
        /// <summary>
        /// Stored only through _setTick and read only through _getTick; nothing else in this class
        /// reads it.
        /// </summary>
        private double _tick;
        /// <summary>
        /// The hit-test area used by contains. _layout replaces it, so hit tests use the most
        /// recent layout.
        /// </summary>
        protected _BaseShape _region;
        /// <summary>
        /// Set once in the constructor and never read in this class; it is kept for subclasses.
        /// </summary>
        protected readonly double _scaleValue;
        private GrapeCity.DataVisualization.Options.ElementType _type = default;
        public GrapeCity.DataVisualization.Options.ElementType type
        {
            get
            {
                return this._type;
            }

            private set
            {
                this._type = value;
            }
        }

        private System.Collections.Generic.List<IPointView> _pointViewList;
        private GrapeCity.DataVisualization.Options.DataValueType _value = default;
        /// <summary>
        /// The list of point views is stored by reference, so later changes made by the caller show
        /// through _pointViews and points.
        /// </summary>
        public _CategoryValueView(GrapeCity.DataVisualization.Options.DataValueType categoryValue, IAxisView axisView, System.Collections.Generic.List<IPointView> pointViews, _BaseShape region, double scaleValue)
        {
            this.value = categoryValue;
            this._pointViews = pointViews;
            this._axisView = axisView;
            this._region = region;
            this._scaleValue = scaleValue;
            this.type = GrapeCity.DataVisualization.Options.ElementType.Axis;
        }

        public System.Collections.Generic.List<IPointView> _pointViews
        {
            get
            {
                return this._pointViewList;
            }

            private set
            {
                this._pointViewList = value;
            }
        }

        /// <summary>
        /// Hit testing is passed to _ShapeUtil with the current region. Before _layout is called,
        /// that region is the one given to the constructor.
        /// </summary>
        public bool contains(IPoint point)
        {
            return _ShapeUtil._shapeContainsPoint(this._region, point);
        }

        /// <summary>
        /// Call this after each layout pass; otherwise contains keeps testing against the old
        /// bounds.
        /// </summary>
        public void _layout(_BaseShape region)
        {
            this._region = region;
        }

        /// <summary>
        /// The axis view is cast to IViewModel. A null axis view gives null, and an axis view that
        /// does not implement IViewModel makes the cast throw.
        /// </summary>
        public IViewModel parent
        {
            get
            {
                return (IViewModel)this._axisView;
            }
        }

        public double _getTick()
        {
            return this._tick;
        }

        public void _setTick(double value)
        {
            this._tick = value;
        }

        /// <summary>
        /// With no axis view this returns an empty list, so _tracker simply loops zero times and
        /// needs no null check.
        /// </summary>
        protected System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ITrackerOption> _trackersOption()
        {
            if (this._axisView != null)
            {
                return this._axisView._getDefinition()._option.trackers;
            }
            else
            {
                return new System.Collections.Generic.List<GrapeCity.DataVisualization.Options.ITrackerOption> { };
            }
        }

        /// <summary>
        /// Unlike _trackersOption, this returns null rather than an empty value when there is no
        /// axis view, so callers must handle null.
        /// </summary>
        protected GrapeCity.DataVisualization.Options.IPlotConfigTooltipOption _tooltipOption()
        {
            if (this._axisView != null)
            {
                return this._axisView._getDefinition()._option.tooltip;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Horizontal by default; subclasses for vertical axes can override it.
        /// </summary>
        public virtual Orientation _orientation
        {
            get
            {
                return Orientation.Horizontal;
            }
        }

        /// <summary>
        /// At this level a category never has tooltip content, even though it answers to
        /// IShowTooltipModel.
        /// </summary>
        public ITooltipContent _tooltipContent()
        {
            return null;
        }

        /// <summary>
        /// Builds one tracker for each option that _getTrackerWithOption turns into a non-null
        /// tracker. For example, with three options where the subclass handles two, the result
        /// holds two trackers. The base hook always returns null, so the base class yields an empty
        /// list.
        /// </summary>
        public System.Collections.Generic.List<ITracker> _tracker()
        {
            System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ITracker> trackers = new System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ITracker> { };
            foreach (GrapeCity.DataVisualization.Options.ITrackerOption option in this._trackersOption())
            {
                GrapeCity.DataVisualization.Chart.ITracker tracker = this._getTrackerWithOption(option);
                if (tracker != null)
                {
                    trackers.push(tracker);
                }
            }

            return trackers;
        }

        /// <summary>
        /// Hook for subclasses. Return null to skip an option that this view does not support.
        /// </summary>
        protected virtual ITracker _getTrackerWithOption(GrapeCity.DataVisualization.Options.ITrackerOption option)
        {
            return null;
        }

        public GrapeCity.DataVisualization.Options.DataValueType value
        {
            get
            {
                return this._value;
            }

            private set
            {
                this._value = value;
            }
        }

        /// <summary>
        /// Builds a new list on every read and drops any point view that does not implement
        /// IPointModel. For example, four views of which three are point models give three points.
        /// </summary>
        public System.Collections.Generic.List<IPointModel> points
        {
            get
            {
                return this._pointViews.map(a => (object)a as IPointModel).filter(a => a != null);
            }
        }

        /// <summary>
        /// Only these three names return this. Any other name, including the view's own
        /// ICategoryValueView and IShowViewModel, gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICategoryValueModel":
                case "IShowTooltipModel":
                case "IShowTrackerViewModel":
                    return this;
                default:
                    return null;
            }
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Plugin collection whose plugin type is "Axis". Items are axis definition builders.
    /// </summary>
    public class _BuildInAxisDefinitionBuilderCollection : _BuildInObjectCollection<IAxisDefinitionBuilder>
    {
        private static _BuildInAxisDefinitionBuilderCollection _defaultInstance;
        public const string _pluginType = "Axis";
        /// <summary>
        /// Synchronized on a static method locks on the type, so threads calling this at the same
        /// time share one lazily created instance. That instance starts with an empty built-in
        /// list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInAxisDefinitionBuilderCollection _defaultBuildInAxisDefinitionBuilders()
        {
            if (_BuildInAxisDefinitionBuilderCollection._defaultInstance == null)
            {
                _BuildInAxisDefinitionBuilderCollection._defaultInstance = new _BuildInAxisDefinitionBuilderCollection(new System.Collections.Generic.List<IAxisDefinitionBuilder> { }, _pluginType);
            }

            return _BuildInAxisDefinitionBuilderCollection._defaultInstance;
        }

        public _BuildInAxisDefinitionBuilderCollection(System.Collections.Generic.List<IAxisDefinitionBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Passes the plugin on as a builder when it implements IAxisDefinitionBuilder, and
        /// otherwise returns null.
        /// </summary>
        protected override IAxisDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin as IAxisDefinitionBuilder != null)
            {
                return plugin as IAxisDefinitionBuilder;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builders are asked in the order _objects returns them, and the first non-null definition
        /// wins. Changing that order can change which axis definition is chosen. If no builder
        /// produces one, the result is null.
        /// </summary>
        public IAxisDefinition _axisDefinition(ICoordinateSystemDefinition coordinateSystemDefinition, IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IAxisOption axisOption, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> options)
        {
            foreach (_BuildInObjectInfo<IAxisDefinitionBuilder> builderInfo in this._objects(options, plotDefinition._pluginCollection))
            {
                GrapeCity.DataVisualization.Chart.IAxisDefinition axisDefinition = builderInfo.item._buildAxisDefinition(coordinateSystemDefinition, plotDefinition, axisOption);
                if (axisDefinition != null)
                {
                    return axisDefinition;
                }
            }

            return null;
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The layout definitions are computed once in the constructor. Later changes to the plot or
    /// axis options are not reflected unless a new instance is built.
    /// </summary>
    public class _InnerPlotAreaDefinition : IInnerPlotAreaDefinition
    {
        private System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ILayoutDefinition> _layoutDefinitionList;
        public _InnerPlotAreaDefinition(IDefinition definition, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IPlotOption> plotOptions, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IAxisOption> axisOptions)
        {
            this._layoutDefinitions = _LayoutDefinitionListBuilder.__layoutDefinitionListBuilder._buildLayoutDefinitions(definition, plotOptions, axisOptions);
        }

        public System.Collections.Generic.List<ILayoutDefinition> _layoutDefinitions
        {
            get
            {
                return this._layoutDefinitionList;
            }

            private set
            {
                this._layoutDefinitionList = value;
            }
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A fixed fallback chain. Ordinal is tried first, so when both ordinal and linear could apply,
    /// ordinal wins. The empty builder always returns a new dimension, so build never returns null.
    /// </summary>
    public class _DimensionBuilder
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, GrapeCity.DataVisualization.Options.IAxisOption axisOption, IDataSlices dataSlices)
        {
            // A new builder instance is created on every call; none is cached between calls.
            IDimension result = ((IDimensionBuilder)(new GrapeCity.DataVisualization.Chart._OrdinalDimensionBuilder() as GrapeCity.DataVisualization.Chart.IDimensionBuilder)).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
            if (result != null)
            {
                return result;
            }

            result = ((IDimensionBuilder)(new GrapeCity.DataVisualization.Chart._LinearDimensionBuilder() as GrapeCity.DataVisualization.Chart.IDimensionBuilder)).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
            if (result != null)
            {
                return result;
            }

            return ((IDimensionBuilder)(new GrapeCity.DataVisualization.Chart._EmptyDimensionBuilder() as GrapeCity.DataVisualization.Chart.IDimensionBuilder)).build(valueDefinition, detailDefinitions, axisOption, dataSlices);
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The last-resort builder. It ignores all of its arguments and always returns a new empty
    /// dimension.
    /// </summary>
    public class _EmptyDimensionBuilder : IDimensionBuilder, IQueryInterface
    {
        public IDimension build(IValueEncodingDefinition valueDefinition, System.Collections.Generic.List<ISingleDataFieldDetailEncodingDefinition> detailDefinitions, GrapeCity.DataVisualization.Options.IAxisOption axisOption, IDataSlices dataSlices)
        {
            return new GrapeCity.DataVisualization.Chart._EmptyDimension();
        }

        /// <summary>
        /// Answers only to "IDimensionBuilder" and returns null for every other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IDimensionBuilder":
                    return this;
                default:
                    return null;
            }
        }
    }
}
