/*
 * Builds and refreshes error bars drawn over a Cartesian plot. Building slices each group view's
 * data at the definition's detail level and wraps each slice in an error bar group that creates
 * its own item views. Point views are bound only afterwards, and only for groups that produced
 * items. Later data updates reuse the stored groups to recreate or update items, then rerun
 * conditional format rules. Orientation follows the owner's axis swap when set to Auto, and the
 * annotation style is cloned from the default once and cached.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public class _ErrorBarCartesianOverlayView : _CartesianOverlayView<ICartesianPlotView, IErrorBarOverlayDefinition>, IErrorBarCartesianOverlayView
    {
        /// <summary>
        /// Filled lazily by _annotationStyle on first use; nothing here clears it, so later style
        /// option changes are not picked up.
        /// </summary>
        private IStyle cachedAnnotationStyle;
        private readonly IVariabilityCalculator variabilityCalculator;
        /// <summary>
        /// Holds every group created while building, including groups that produced no items, so
        /// useData can update all of them.
        /// </summary>
        private readonly List<CartesianErrorBarGroup> errorBarGroups;

        public _ErrorBarCartesianOverlayView(ICartesianPlotView ownerView, IVariabilityCalculator calculator, IErrorBarOverlayDefinition definition)
            : base(ownerView, definition)
        {
            this.variabilityCalculator = calculator;
            this.errorBarGroups = new List<CartesianErrorBarGroup>();
        }

        public IErrorBarOverlayDefinition _erroBarDefinition()
        {
            return this._definition;
        }

        public List<CartesianErrorBarGroup> _groups()
        {
            return this.errorBarGroups;
        }

        public IVariabilityCalculator _calculator()
        {
            return this.variabilityCalculator;
        }

        public bool _isVertical()
        {
            // Auto means vertical unless the owner view swaps its axes.
            if (this._erroBarDefinition()._option.orientation == ErrorBarOrientation.Auto) { return !this._ownerView._swapAxes(); }
            return this._erroBarDefinition()._option.orientation == ErrorBarOrientation.Vertical;
        }

        public bool _isYRelated()
        {
            // True when the bars run along the y axis. Example: with swapped axes and vertical
            // bars, !true is false and isVertical is true, so the result is false.
            return !this._ownerView._swapAxes() == this._isVertical();
        }

        protected List<_CartesianOverlayDataSlice> _getDataSlices(ICartesianOverlayGroupView overlayGroupView)
        {
            var detailLevel = this._erroBarDefinition()._option.detailLevel;
            return new _CartesianOverlayDataSlicer()._slice(overlayGroupView._getCartesianGroupView(), detailLevel, false);
        }

        protected override IStyle _createDefaultStyle()
        {
            // The default is a black stroke style with its other arguments left null.
            return _StyleUtility._buildStrokeStyle(
                null,
                "#000000",
                1,
                null,
                null
            );
        }

        public override void _buildOverlayItemViews()
        {
            base._buildOverlayItemViews();
            // Collects only the groups that produced items, so they can be bound in a second pass
            // once all groups exist.
            var groups = new List<CartesianErrorBarGroup>();
            {
                foreach (var groupView in this._getGroupViews())
                {
                    foreach (var slice in this._getDataSlices(groupView))
                    {
                        var group = new CartesianErrorBarGroup(slice, this, groupView);
                        // The group is stored before its items are created, so empty groups are
                        // kept for later data updates.
                        this.errorBarGroups.push(group);
                        group._createOrUpdateItems();
                        if (group._itemViews().Count > 0)
                        {
                            groups.push(group);
                            // The group's item views are copied into an array and appended to this
                            // view's own items.
                            this._itemViews().push(group._itemViews().ToArray());
                        }
                    }
                }
            }
            {
                // Binding runs only after every group has created its items.
                foreach (var group in groups)
                {
                    group._bindPointView();
                }
            }
        }

        public override void useData()
        {
            {
                // No new groups are created here; only groups from the last build are updated.
                foreach (var group in this.errorBarGroups)
                {
                    group._createOrUpdateItems();
                }
            }
            {
                foreach (var overlayItemView in this._itemViews())
                {
                    // Rules rerun after the item values above may have changed.
                    overlayItemView._runConditionalFormatRules();
                }
            }
        }

        public IStyle _annotationStyle()
        {
            if (this.cachedAnnotationStyle == null)
            {
                // Works on a clone so that applying the overlay style option leaves the default
                // style unchanged.
                var annotationStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getDefaultStyle());
                _OptionUtility._applyOverlayStyleOption(annotationStyle, this._erroBarDefinition()._option.style);
                // Fill is forced to none so annotations draw only the stroke.
                annotationStyle.fill = _CssColor.NoneColor();
                this.cachedAnnotationStyle = annotationStyle;
            }
            return this.cachedAnnotationStyle;
        }

        public List<IOverlayItemModel> overlayItems
        {
            get
            {
                // The item list is copied before mapping each view to its model.
                return this._itemViews().slice().map(itemView => itemView._toOverlayItemModel());
            }
        }

        public IOverlayRangePolicy buildRangePolicy()
        {
            return new _CartesianErrorBarOverlayRangePolicy(this);
        }

        public override IQueryInterface queryInterface(string name)
        {
            // The enumerable overlay model query is answered with this view, which exposes
            // overlayItems; every other name falls through to the base.
            if (name == "IEnumerableOverlayModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
