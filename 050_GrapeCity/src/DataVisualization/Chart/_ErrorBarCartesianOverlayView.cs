/*
 * Builds and refreshes error-bar overlay items on a cartesian plot. _buildOverlayItemViews walks
 * each overlay group view and slices its data by the option's detail level. It wraps each slice in
 * a CartesianErrorBarGroup that creates its item views, then appends the items of groups that
 * produced any to the overlay's item list. useData later recreates items on the stored groups and
 * reruns conditional formatting. Orientation comes from the option or, when unspecified, from the
 * owner plot's axis swap, and the annotation style is built lazily and cached.
 */
namespace GrapeCity.DataVisualization.Chart {
    using System.Collections.Generic;
    using GrapeCity.DataVisualization;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;

    public class _ErrorBarCartesianOverlayView : _CartesianOverlayView<ICartesianPlotView, IErrorBarOverlayDefinition>, IErrorBarCartesianOverlayView, ICartesianOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel, IEnumerableOverlayModel, IOverlayModel, IOverlayRangeBuilder {
        private IStyle annotationStyle;
        private readonly IVariabilityCalculator calculator;
        /// <summary>
        /// Holds the group for every data slice, including groups that produced no items, so
        /// useData also refreshes those.
        /// </summary>
        private readonly System.Collections.Generic.List<CartesianErrorBarGroup> errorBarGroups;

        public _ErrorBarCartesianOverlayView(ICartesianPlotView ownerView, IVariabilityCalculator calculator, IErrorBarOverlayDefinition definition): base(ownerView, definition) {
            this.errorBarGroups = new System.Collections.Generic.List<CartesianErrorBarGroup>();
            this.calculator = calculator;
        }

        public IErrorBarOverlayDefinition _erroBarDefinition() {
            return this._definition;
        }

        public System.Collections.Generic.List<CartesianErrorBarGroup> _groups() {
            return this.errorBarGroups;
        }

        public IVariabilityCalculator _calculator() {
            return this.calculator;
        }

        public bool _isVertical() {
            // Unspecified orientation follows the plot: vertical unless the owner swaps axes, so a
            // swapped plot gets horizontal bars.
            if ((this._erroBarDefinition()._option.orientation == ErrorBarOrientation.Unspecified)) {
                return !(this._ownerView._swapAxes());
            }
            return (this._erroBarDefinition()._option.orientation == ErrorBarOrientation.Vertical);
        }

        public bool _isYRelated() {
            // True for vertical bars on an unswapped plot or horizontal bars on a swapped one.
            // With Unspecified orientation it is always true, e.g. swapped gives !true == false,
            // which holds.
            return !(this._ownerView._swapAxes()) == this._isVertical();
        }

        protected System.Collections.Generic.List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView) {
            DetailLevel detailLevel;
            detailLevel = this._erroBarDefinition()._option.detailLevel;
            // The slicer works on the cartesian group view behind the overlay group, and the
            // detail level decides how finely its data is split.
            return new _CartesianOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), detailLevel, false);
        }

        protected override IStyle _createDefaultStyle() {
            // Fallback style for the bars is a black stroke of width 1 with the other style
            // arguments left null.
            return _StyleUtility._buildStrokeStyle(null, "#000000", 1, null, null);
        }

        public override void _buildOverlayItemViews() {
            System.Collections.Generic.List<CartesianErrorBarGroup> errorBars;
            ICartesianOverlayGroupView groupView;
            CartesianErrorBarGroup errorBarGroup;
            ICartesianOverlayItemView[] cartesianErrorBarItemViews;
            // The base class runs first, before the groups and item views are built here.
            base._buildOverlayItemViews();
            errorBars = new System.Collections.Generic.List<CartesianErrorBarGroup>();
            foreach (var _groupView in this._getGroupViews()) {
                groupView = _groupView;
                foreach (var _dataSlice in this._getDataSlices(groupView)) {
                    errorBarGroup = new CartesianErrorBarGroup(_dataSlice, this, groupView);
                    ArrayExtension.push<CartesianErrorBarGroup>(this.errorBarGroups, errorBarGroup);
                    // Items are created before the count check, so a slice that yields no items is
                    // stored but adds nothing to the item list.
                    errorBarGroup._createOrUpdateItems();
                    if (errorBarGroup._itemViews().Count > 0) {
                        ArrayExtension.push<CartesianErrorBarGroup>(errorBars, errorBarGroup);
                        System.Collections.Generic.List<GrapeCity.DataVisualization.Chart.ICartesianOverlayItemView> itemViews = this._itemViews();
                        cartesianErrorBarItemViews = ArrayExtension.toArray<IErrorBarCartesianOverlayItemView>(errorBarGroup._itemViews());
                        ArrayExtension.push<ICartesianOverlayItemView>(itemViews, cartesianErrorBarItemViews);
                    }
                }
            }
            // Point views are bound only for groups with items, and only after every group view
            // has been processed.
            foreach (var _ in errorBars) {
                _._bindPointView();
            }
        }

        public override void useData() {
            // Reuses the groups built earlier instead of slicing again, so new groups appear only
            // through _buildOverlayItemViews.
            foreach (var _ in this.errorBarGroups) {
                _._createOrUpdateItems();
            }
            foreach (var _ in this._itemViews()) {
                _._runConditionalFormatRules();
            }
            return;
        }

        public IStyle _annotationStyle() {
            IStyle _annotationStyle;
            if (this.annotationStyle == null) {
                // Built once from the default style plus the option's style, with fill forced to
                // none. It is then cached, so later option changes are not picked up.
                _annotationStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getDefaultStyle());
                _OptionUtility._applyOverlayStyleOption(_annotationStyle, this._erroBarDefinition()._option.style);
                _annotationStyle.fill = _CssColor._none();
                this.annotationStyle = _annotationStyle;
            }
            return this.annotationStyle;
        }

        public System.Collections.Generic.List<IOverlayItemModel> overlayItems {
            get {
                // Maps a slice of the current item list to overlay item models, one per item view.
                return ArrayExtension.map<IOverlayItemModel, ICartesianOverlayItemView>(ArrayExtension.slice<ICartesianOverlayItemView>(this._itemViews()), delegate(ICartesianOverlayItemView _) {
                    return _._toOverlayItemModel();
                });
            }
        }

        public IOverlayRangePolicy buildRangePolicy() {
            return new _CartesianErrorBarOverlayRangePolicy(this);
        }

        public override IQueryInterface queryInterface(string name) {
            // Answers this one name with itself and passes every other name to the base lookup.
            if (name == "IEnumerableOverlayModel") {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
