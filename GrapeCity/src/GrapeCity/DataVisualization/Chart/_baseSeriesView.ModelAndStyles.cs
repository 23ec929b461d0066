/*
 * Exposes a series view as a series and shape model that other code can query. Interface lookups
 * for three names answer with the view itself. Parent, items, selection and hover are forwarded to
 * the plot view, the data model and the point views. The style, selected-style and
 * unselected-style objects are built on first read, and the matching `_internal*` accessors return
 * them only once they exist and report a change, so a style nobody touched yields null. Point
 * lists are rebuilt from the point views on every read, and `color` caches one color shared by all
 * non-empty points.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public abstract partial class _BaseSeriesView<TOwnerView, TPointView, TSeriesDataModel> : _BaseView<TOwnerView>, ISeriesView
        where TOwnerView : IView
        where TPointView : IPointView
        where TSeriesDataModel : ISeriesDataModel
    {
        /// <summary>
        /// Names must match exactly. Any other name goes to the base view, so these three names are
        /// answered here before the base is asked.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "ISeriesView")
            {
                return this;
            }

            if(name == "IShapeModel")
            {
                return this;
            }

            if (name == "ISeriesModel")
            {
                return this;
            }

            return base.queryInterface(name);
        }

        public ElementType ElementKind => ElementType.Series;

        public IViewModel parent => this._getPlotView();

        public List<object> items
        {
            get
            {
                // Reads through to the data model's slices on every access; nothing is cached on
                // the series.
                return this._dataModel._dataSlices._items;
            }
        }

        /// <summary>
        /// The getter is true when any point view is selected. The setter pushes the value to every
        /// point view, so the series holds no selection flag of its own.
        /// </summary>
        public bool selected { get { return _isSelected(); } set { this._updateSelected(value); } }

        public bool hover { get { return _isHover(); } set { this._updateHover(value); } }

        /// <summary>
        /// Stays null until `style` is first read, which lets `_internalStyle` tell a never-created
        /// style from an edited one.
        /// </summary>
        private _DataPointStyleOptionModel _style = null;
        /// <summary>
        /// Subclasses can override this to supply a different default style object; the base one is
        /// built from a null source.
        /// </summary>
        protected virtual _DataPointStyleOptionModel _createStyleModel()
        {
            return new _DataPointStyleOptionModel(null);
        }
        public IDataPointStyleOption style
        {
            get
            {
                if (this._style == null)
                {
                    this._style = this._createStyleModel();
                }

                return this._style;
            }
        }
        /// <summary>
        /// Returns null unless the style was created and reports a change, so callers fall back to
        /// plot-level options, as `_getStyleBackgroundColor` does.
        /// </summary>
        public IDataPointStyleOption _internalStyle()
        {
            if (this._style != null && this._style._isChanged())
            {
                return this._style;
            }

            return null;
        }
        public abstract ISeriesStyleOption _getSeriesStyle();

        private _DataPointSelectionStyleOptionModel _selectedStyle = null;
        protected _DataPointSelectionStyleOptionModel _createSelectedStyleModel()
        {
            // The chart-level `selectedStyle` forms the base, and the plot config's
            // `selectedStyle` is then merged into it.
            var selectionStyle = new _DataPointSelectionStyleOptionModel(this._getDefinition()._dvConfigOption.selectedStyle);
            _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(selectionStyle, this._getDefinition()._plotConfigOption.selectedStyle);
            return selectionStyle;
        }
        public ISelectionStyleOption selectedStyle
        {
            get
            {
                if (this._selectedStyle == null)
                {
                    this._selectedStyle = this._createSelectedStyleModel();
                }
                return this._selectedStyle;
            }
        }
        protected ISelectionStyleOption _internalSelectedStyle()
        {
            if (this._selectedStyle != null && this._selectedStyle._isChanged())
            {
                return this._selectedStyle;
            }

            return null;
        }

        private _DataPointSelectionStyleOptionModel _unselectedStyle = null;
        /// <summary>
        /// Built in the same two steps as the selected style, from the `unselectedStyle` options at
        /// both levels.
        /// </summary>
        protected _DataPointSelectionStyleOptionModel _createUnselectedStyleModel()
        {
            var unselectStyle = new _DataPointSelectionStyleOptionModel(this._getDefinition()._dvConfigOption.unselectedStyle);
            _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(unselectStyle, this._getDefinition()._plotConfigOption.unselectedStyle);
            return unselectStyle;
        }

        public ISelectionStyleOption unselectedStyle
        {
            get
            {
                if (this._unselectedStyle == null)
                {
                    this._unselectedStyle = this._createUnselectedStyleModel();
                }
                return this._unselectedStyle;
            }
        }

        protected ISelectionStyleOption _internalUnselectedStyle()
        {
            if (this._unselectedStyle != null && this._unselectedStyle._isChanged())
            {
                return this._unselectedStyle;
            }

            return null;
        }

        public List<IPointModel> points
        {
            get
            {
                var points = this._pointViews;

                // A new list is built on each read, and views that are not an `IPointModel` are
                // dropped.
                return points.map((view) =>
                {
                    return view as IPointModel;

                }).filter(model => model != null);
            }
        }

        public List<IPointModel> visiblePoints
        {
            get
            {
                var points = this._pointViews;

                return points.map((view) =>
                {
                    var model = view as IPointModel;
                    // A view is kept only when it is both an `IPointModel` and reports itself
                    // visible.
                    return model != null && view._isVisible() ? model : null;

                }).filter(model => model != null);
            }
        }

        public abstract IDetailValue _getDetailValue();

        /// <summary>
        /// Cached shared color. It is null when points disagree, when there are no non-empty
        /// points, or when nothing has been computed yet.
        /// </summary>
        IColor _color = null;
        public IColor color
        {
            get
            {
                if (this._color == null)
                {
                    // Example: non-empty points colored red, red, blue. The first sets red, the
                    // second matches, the third differs, so the cache resets to null and the loop
                    // stops. Because null is not cached, the scan runs again on the next read.
                    // Empty-model points are skipped entirely.
                    foreach (var item in this._pointViews)
                    {
                        if (item._isEmptyModel())
                        {
                            continue;
                        }

                        if (this._color != null && !(this._color.equalsWith(item.color)))
                        {
                            this._color = null;
                            break;
                        }

                        this._color = item.color;
                    }
                }

                return this._color;
            }
            set
            {
                // An assigned non-null color is returned from then on without scanning the points.
                this._color = value;
            }

        }

        public List<IShape> shapes
        {
            get
            {
                // Delegates to the virtual `_shapes`, which returns an empty list unless a
                // subclass overrides it.
                return this._shapes();
            }
        }
    }
}
