/*
 * Abstract view of one category value on an axis, holding the point views under that category, a
 * shape for hit testing and a tick value. Its parent is the axis view that built it. Tracker and
 * tooltip options are read from that axis view's definition, falling back to an empty list or null
 * when there is no axis view. _tracker turns each tracker option into a tracker through the
 * overridable _getTrackerWithOption. That method returns null by default, so the base class yields
 * no trackers.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CategoryValueView : ICategoryValueView, IViewModel, IModel, IQueryInterface, ICategoryValueModel, IShowTooltipModel, IShowTrackerViewModel, IShowViewModel
    {
        private readonly IAxisView _axisView;
        /// <summary>
        /// Read and written only through _getTick and _setTick, and 0 until set.
        /// </summary>
        private double _tick;
        /// <summary>
        /// Replaced by _layout, so contains always tests against the most recent region.
        /// </summary>
        protected _BaseShape _region;
        /// <summary>
        /// Stored for subclasses and not read in this class.
        /// </summary>
        protected readonly double _scaleValue;
        public ElementType ElementKind
        {
            get;
            private set;
        }
        public _CategoryValueView(DataValueType categoryValue, IAxisView axisView, List<IPointView> pointViews, _BaseShape region, double scaleValue)
        {
            value = categoryValue;
            _pointViews = pointViews;
            _axisView = axisView;
            _region = region;
            _scaleValue = scaleValue;
            // Every instance reports Axis, whatever subclass it is.
            ElementKind = ElementType.Axis;
        }
        public List<IPointView> _pointViews { get; private set; }
        public bool contains(IPoint point)
        {
            return _ShapeUtil._shapeContainsPoint(_region, point);
        }

        public void _layout(_BaseShape region)
        {
            _region = region;
        }

        public IViewModel parent
        {
            get
            {
                return _axisView;
            }
        }

        public double _getTick()
        {
            return _tick;
        }

        public void _setTick(double value)
        {
            _tick = value;
        }

        protected List<ITrackerOption> _trackersOption()
        {
            // A null axis view gives an empty list, so the loop in _tracker runs zero times.
            if (_axisView != null)
                return _axisView._getDefinition()._option.trackers;
            return new List<ITrackerOption>();
        }

        protected IPlotConfigTooltipOption _tooltipOption()
        {
            if (_axisView != null)
                return _axisView._getDefinition()._option.tooltip;
            return null;
        }

        /// <summary>
        /// Virtual, so a subclass can report a vertical orientation.
        /// </summary>
        public virtual Orientation _orientation
        {
            get
            {
                return Orientation.Horizontal;
            }
        }

        /// <summary>
        /// Always null, so no tooltip content comes from this class.
        /// </summary>
        public ITooltipContent _tooltipContent()
        {
            return null;
        }

        public List<ITracker> _tracker()
        {
            var _trackers = new List<ITracker>();
            foreach (var o in _trackersOption())
            {
                ITracker tracker = _getTrackerWithOption(o);
                // Options that yield no tracker are skipped, so the result can be shorter than the
                // option list.
                if (tracker != null)
                {
                    _trackers.push(tracker);
                }
            }
            return _trackers;
        }

        protected virtual ITracker _getTrackerWithOption(ITrackerOption option)
        {
            return null;
        }

        public DataValueType value { get; private set; }

        public List<IPointModel> points
        {
            get
            {
                // Each point view is cast with 'as', and views that are not point models become
                // null and are filtered out. For example, three views with one non-model give two
                // points.
                return ArrayExtension.filter<IPointModel>(ArrayExtension.map<IPointModel, IPointView>(_pointViews, a => a as IPointModel), a => a != null);
            }
        }

        public IQueryInterface queryInterface(string name)
        {
            // Exact name match only. Other names, including ones this class implements such as
            // "IViewModel", return null.
            if (name == "IShowTrackerViewModel" || name == "IShowTooltipModel" || name == "ICategoryValueModel")
                return this;
            return null;
        }
    }
}
