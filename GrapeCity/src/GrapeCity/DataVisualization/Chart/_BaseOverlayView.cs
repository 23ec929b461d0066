/*
 * Base for overlay views attached to a plot view. It keeps the overlay definition and builds two
 * values lazily, caching each on first use: a default style and an identity string. The identity
 * joins the owner plot's id with a hash of the overlay's type and its position in the plot
 * config's overlays list. Colors come from the owner plot's color iterator, or from the plot
 * area's iterator when the plot has none. Layout is handed to the abstract _layoutContent.
 * queryInterface answers the overlay interfaces itself and passes every other name to the
 * definition.
 */
using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseOverlayView<TOwnerView, TDefinition> : _BaseView<TOwnerView>, IOverlayView, IOverlayModel
        where TOwnerView : IPlotView
        where TDefinition : IOverlayDefinition
    {
        /// <summary>
        /// Cached result of _id; filled on the first call and returned unchanged after that.
        /// </summary>
        private string _identity;
        /// <summary>
        /// Cached result of _createDefaultStyle, filled by _getDefaultStyle on first use.
        /// </summary>
        private IStyle _defaultStyle;

        protected readonly TDefinition _definition;

        public _BaseOverlayView(TOwnerView plotView, TDefinition definition) : base(plotView)
        {
            _definition = definition;
        }

        public abstract void _buildOverlayItemViews();

        /// <summary>
        /// The overridable factory runs at most once per instance while it returns non-null, so
        /// repeated calls share one style object.
        /// </summary>
        public IStyle _getDefaultStyle()
        {
            if (_defaultStyle == null)
            {
                _defaultStyle = _createDefaultStyle();
            }

            return _defaultStyle;
        }

        /// <summary>
        /// Create field _name for OverlayView,in order to generate _id.
        /// </summary>
        protected string _createIdentityContent()
        {
            var option = _getDefinition()._getOption() as IOverlayOption;
            // Stays null unless the option is an _Option; otherwise it holds that option's JSON
            // form, which is then matched against the JSON of each configured overlay.
            System.Text.Json.JsonElement? combinOption = null;
            if (option is _Option)
            {
                combinOption = (option as _Option).option();
            }
            // Position of this overlay's JSON among the plot config's overlays. For example, type
            // "line" at index 1 gives the hash of "overlayline1", so two overlays of the same type
            // get different identities.
            var index = _ownerView._getDefinition()._plotConfigOption.overlays.map(x => x.option()).indexOf(combinOption);
            var indexString = index.toString();
            return _Util.HashCode("overlay" + (option.type + indexString));
        }

        protected virtual IStyle _createDefaultStyle()
        {
            // The default style has all seven parts null; override to supply real defaults.
            return _StyleUtility._buildStyle(null, null, null, null, null, null, null);
        }

        public virtual void _initializeStyle()
        {
        }

        /// <summary>
        /// The next color of PlotView or PlotAreaView
        /// </summary>
        public IColor _getColor()
        {
            return _getColorIterator().NextColor(true);
        }

        /// <summary>
        /// PlotView or PlotAreaView
        /// </summary>
        private IColorIterator _getColorIterator()
        {
            // The owner plot view's iterator takes priority; the plot area's iterator is used only
            // when the plot view's is null.
            var plotAreaView = _ownerView._getLayoutView()._getPlotAreaView();
            var colorIterator = _ownerView._colorIterator;
            if (colorIterator == null)
            {
                colorIterator = plotAreaView._colorIterator;
            }
            return colorIterator;
        }

        public void _layout(IRender render, IRenderContext context)
        {
            _layoutContent(render, context);
        }

        protected abstract void _layoutContent(IRender render, IRenderContext context);

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // The base overlay reports no hits; derived views override this.
            return null;
        }

        public IOverlayDefinition _getDefinition()
        {
            return _definition;
        }

        public abstract void useData();

        #region IModel,IViewModel

        public IPlotView _getPlotView()
        {
            return _ownerView;
        }

        public string _id()
        {
            if (_identity == null)
            {
                // Prefixing the owner's id keeps identities distinct across plots. Because the
                // value is cached, a later change to the overlays list does not alter it.
                _identity = _ownerView._id() + _createIdentityContent();
            }
            return _identity;
        }

        public IOption option
        {
            get
            {
                return _definition._getOption();
            }
        }

        public ElementType ElementKind
        {
            get
            {
                return ElementType.Overlay;
            }
        }

        public IViewModel parent
        {
            get
            {
                return _ownerView;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Both overlay interface names resolve to this instance; any other name is
                // delegated to the definition.
                case "IOverlayModel":
                    return this;
                case "IOverlayView":
                    return this;
            }
            return _definition.queryInterface(name);
        }

        #endregion
    }
}
