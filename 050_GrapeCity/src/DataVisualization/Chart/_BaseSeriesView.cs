/*
 * Abstract base for one chart series view. It holds the series data model and the list of point
 * views that subclasses fill, and it derives series-level state from them: selection, color,
 * visible points and filtering. Style option models are built lazily the first time a style
 * property is read, and the selected and unselected models take their values from the plot
 * definition. Subclasses supply the plot view, the identity suffix, the series style and the
 * detail value, and they may override layout, shapes and the base style model.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseSeriesView<TOwnerView, TPointView, TSeriesDataModel> : _BaseView<TOwnerView>, ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, ISeriesConfig, ISeriesModel, IShapeModel
        where TOwnerView : IView
        where TPointView : IPointView
        where TSeriesDataModel : ISeriesDataModel
    {
        private string _idValue;
        private bool _hover = false;
        /// <summary>
        /// Starts as the shared read-only rectangle and changes only through _updateRectangle.
        /// </summary>
        private IRectangle _rectangleValue = Rect.ReadOnlyRect;
        private _DataPointStyleOptionModel _style;
        private _DataPointSelectionStyleOptionModel _selectedStyle;
        private _DataPointSelectionStyleOptionModel _unselectedStyle;
        /// <summary>
        /// A null value means either not yet derived or the points disagree, so the color getter
        /// rescans the points on every read while it stays null.
        /// </summary>
        private IColor _color = null;
        private bool _legendFilteredValue;

        protected readonly TSeriesDataModel _dataModel;
        /// <summary>
        /// Subclasses fill this list; selection, color, points and visiblePoints are all computed
        /// from it on demand.
        /// </summary>
        protected readonly List<TPointView> _pointViews = new List<TPointView>();

        protected abstract string _createIdentityContent();

        public abstract IPlotView _getPlotView();

        public abstract ISeriesStyleOption _getSeriesStyle();

        public abstract IDetailValue _getDetailValue();

        public bool _legendFiltered
        {
            get { return _legendFilteredValue; }
            set { _legendFilteredValue = value; }
        }

        public _BaseSeriesView(TOwnerView ownerView, TSeriesDataModel data) : base(ownerView)
        {
            _dataModel = data;
            _legendFiltered = false;
        }

        public IRectangle _rectangle()
        {
            return _rectangleValue;
        }

        protected IPlotDefinition _getDefinition()
        {
            return _getPlotView()._getDefinition();
        }

        protected void _updateRectangle(IRectangle value)
        {
            _rectangleValue = value;
        }

        /// <summary>
        /// Because _id only builds a value while _idValue is null, a copied id is kept and makes
        /// this series share the source's identity.
        /// </summary>
        public void cloneId(ISeriesView source)
        {
            _idValue = source._id();
        }

        /// <summary>
        /// Public entry point, which only forwards to the virtual _layoutContent; the base version
        /// does nothing.
        /// </summary>
        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _layoutContent(render, rectangle, context);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }

        public virtual List<IShape> _shapes()
        {
            return new List<IShape>();
        }

        protected virtual _DataPointStyleOptionModel _createStyleModel()
        {
            return new _DataPointStyleOptionModel(null);
        }

        /// <summary>
        /// Returns the series style only if it was created and then changed, otherwise null, so
        /// callers fall back to plot-level options.
        /// </summary>
        public IDataPointStyleOption _internalStyle()
        {
            if (_style != null && _style._isChanged())
                return _style;
            return null;
        }

        /// <summary>
        /// Starts from the dv config's selectedStyle, then passes the plot config's selectedStyle
        /// to the extension merge helper.
        /// </summary>
        protected _DataPointSelectionStyleOptionModel _createSelectedStyleModel()
        {
            var definition = _getDefinition();
            var model = new _DataPointSelectionStyleOptionModel(definition._dvConfigOption.selectedStyle);
            _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(model, definition._plotConfigOption.selectedStyle);

            return model;
        }

        /// <summary>
        /// Null unless the selected style was both created and changed, mirroring _internalStyle.
        /// </summary>
        protected ISelectionStyleOption _internalSelectedStyle()
        {
            if (_selectedStyle != null && _selectedStyle._isChanged())
                return _selectedStyle;
            return null;
        }

        /// <summary>
        /// Same construction as _createSelectedStyleModel, but uses the unselectedStyle options.
        /// </summary>
        protected _DataPointSelectionStyleOptionModel _createUnselectedStyleModel()
        {
            var definition = _getDefinition();
            var model = new _DataPointSelectionStyleOptionModel(definition._dvConfigOption.unselectedStyle);
            _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(model, definition._plotConfigOption.unselectedStyle);

            return model;
        }

        protected ISelectionStyleOption _internalUnselectedStyle()
        {
            if (_unselectedStyle != null && _unselectedStyle._isChanged())
                return _unselectedStyle;
            return null;
        }

        /// <summary>
        /// Lookup order is a changed series style with a background color, then the plot config
        /// style's background color, else null; an unchanged series style is skipped even if it has
        /// a color.
        /// </summary>
        public virtual IColorOption _getStyleBackgroundColor()
        {
            IDataPointStyleOption style = _internalStyle();
            if (style != null && style.backgroundColor != null)
                return style.backgroundColor;
            style = _getDefinition()._plotConfigOption.style;
            return style != null ? style.backgroundColor : null;
        }

        public List<IPointView> _getPointViews()
        {
            return ArrayExtension.asArray<IPointView>(_pointViews);
        }

        /// <summary>
        /// True if the data model is filtered or the legend has hidden this series.
        /// </summary>
        public bool _isFiltered()
        {
            var td = _dataModel;
            return td._filtered || _legendFiltered;
        }

        public bool _isHover()
        {
            return _hover;
        }

        public void _updateHover(bool value)
        {
            // Only the stored flag changes; nothing else reacts to the change here.
            if (_hover != value)
            {
                _hover = value;
            }
        }

        /// <summary>
        /// Selected only when every point is selected; one unselected point returns false, and an
        /// empty series returns true.
        /// </summary>
        public bool _isSelected()
        {
            foreach (var pointView in _pointViews)
            {
                if (!pointView._isSelected())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// No series flag is stored; the value is pushed to each point, so the series state is
        /// always read back from the points.
        /// </summary>
        public void _updateSelected(bool value)
        {
            foreach (var pointView in _pointViews)
            {
                pointView._updateSelected(value);
            }
        }

        public string _id()
        {
            // Built once and cached as the plot id followed by the subclass identity content, e.g.
            // plot id "p1" plus content "s0" gives "p1s0".
            if (_idValue == null)
            {
                _idValue = _getPlotView()._id() + _createIdentityContent();
            }
            return _idValue;
        }

        //ISupportConditionalFormattingRuleView Support
        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates against this view as a whole.
            rule._evaluate(this);
        }

        public void _afterApplyConditionFormattingRules()
        {
        }

        public ElementType type
        {
            get { return ElementType.Series; }
        }

        public IViewModel parent
        {
            get { return _getPlotView(); }
        }

        /// <summary>
        /// Returns the items of the data model's data slices.
        /// </summary>
        public List<object> items
        {
            get
            {
                var td = _dataModel;
                return td._dataSlices._items;
            }
        }

        //ISelectingView Support
        public bool selected
        {
            get { return _isSelected(); }
            set { _updateSelected(value); }
        }

        //IHoverView Support
        public bool hover
        {
            get { return _isHover(); }
            set { _updateHover(value); }
        }

        public IDataPointStyleOption style
        {
            get
            {
                // Reading this property creates the model, which is why _internalStyle also checks
                // _isChanged to tell an untouched default apart from a real setting.
                if (_style == null)
                    _style = _createStyleModel();
                return _style;
            }
        }

        public ISelectionStyleOption selectedStyle
        {
            get
            {
                if (_selectedStyle == null)
                    _selectedStyle = _createSelectedStyleModel();
                return _selectedStyle;
            }
        }

        public ISelectionStyleOption unselectedStyle
        {
            get
            {
                if (_unselectedStyle == null)
                    _unselectedStyle = _createUnselectedStyleModel();
                return _unselectedStyle;
            }
        }

        public List<IPointModel> points
        {
            get
            {
                // The cast goes through object so the generic TPointView can use "as"; points that
                // are not IPointModel become null and are dropped.
                return ArrayExtension.filter<IPointModel>(
                    ArrayExtension.map<IPointModel, TPointView>(_pointViews, x => (object)x as IPointModel),
                    a => a != null);
            }
        }

        public List<IPointModel> visiblePoints
        {
            get
            {
                // Like points, but invisible points also map to null and are filtered out.
                return ArrayExtension.filter<IPointModel>(
                    ArrayExtension.map<IPointModel, TPointView>(_pointViews, x => x._isVisible() ? (object)x as IPointModel : null),
                    a => a != null);
            }
        }

        public IColor color
        {
            get
            {
                if (_color == null)
                {
                    // Skips empty-model points and keeps the color only while all remaining points
                    // share it, e.g. red, red gives red but red, blue gives null. A series with no
                    // non-empty points also gives null.
                    foreach (var pointView in _pointViews)
                    {
                        if (pointView._isEmptyModel()) continue;
                        if (_color == null || _color.equalsWith(pointView.color))
                        {
                            _color = pointView.color;
                        }
                        else
                        {
                            _color = null;
                            break;
                        }
                    }
                }

                return _color;
            }
            // An explicit value overrides the derived one; setting null makes the next read derive
            // it again.
            set { _color = value; }
        }

        public List<IShape> shapes
        {
            get { return _shapes(); }
        }

        //IView Support
        public override IQueryInterface queryInterface(string name)
        {
            // These three names resolve to this view; all other names go to the base lookup.
            if (name == "IShapeModel" || name == "ISeriesModel" || name == "ISeriesView")
            {
                return this;
            }

            return base.queryInterface(name);
        }
    }
}
