/*
 * Supplies the overlay view for bar-line overlays on bar cartesian plots. Once the base class
 * builds its items, one item view is added per group view. Each item shares a line style that is
 * built lazily from the default black 1-width stroke plus the overlay option's style, then cached.
 * useData is an empty override.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    public class _BarLineCartesianOverlayView : _CartesianOverlayView<IBarCartesianPlotView, IBarLineOverlayDefinition>, IBarLineCartesianOverlayView, ICartesianOverlayView, IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
    {
        /// <summary>
        /// Cache for _getBarLineStyle; it is null until the first call and is then reused.
        /// </summary>
        private IStyle barLineStyle;
        public _BarLineCartesianOverlayView(IBarCartesianPlotView plotView, IBarLineOverlayDefinition definition) : base(plotView, definition)
        {
        }

        protected override IStyle _createDefaultStyle()
        {
            return _StyleUtility._buildStrokeStyle(null, "#000000", 1, null, null);
        }

        protected void _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
        {
            var itemView = new _BarLineCartesianOverlayItemView(this, overlayGroupView);
            this._itemViews().push(itemView);
        }

        public override void _buildOverlayItemViews()
        {
            // The base items are built first; after that, one bar-line item view is appended per
            // group view, in enumeration order.
            base._buildOverlayItemViews();
            var enumerator = this._getGroupViews().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var groupView = enumerator.Current;
                    this._createOverlayItemView(groupView);
                }
            }
            finally
            {
                // Disposing in finally releases the enumerator even if building an item view
                // throws.
                enumerator.Dispose();
            }
        }

        public override void useData()
        {
        }

        private IStyle createBarLineStyle()
        {
            // Starts from the default stroke and layers the option's line style on top, so unset
            // option fields keep the default values.
            var style = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getDefaultStyle());
            _OptionUtility._applyLineStyleOption(style, this._definition._option.style);
            return style;
        }

        public IStyle _getBarLineStyle()
        {
            // Because the field is only set here, the style is built once and later calls return
            // the same object.
            if (this.barLineStyle == null)
            {
                this.barLineStyle = this.createBarLineStyle();
            }

            return this.barLineStyle;
        }
    }
}
