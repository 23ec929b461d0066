using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Abstract class for the CartesianTrendlineOverlayItemView.
    /// </summary>
    public abstract class _CartesianTrendlineOverlayItemView : _CartesianOverlayItemView<ITrendlineCartesianOverlayView>, ITrendlineCartesianOverlayItemView
    {
        #region fields
        private readonly _CartesianOverlayDataSlice _dataSlice;
        #endregion

        #region members
        private string _labelText;
        private readonly _OverlayShader _overlayShader;
        #endregion

        #region protected members
        /// <summary>
        /// Gets last x value.
        /// </summary>
        protected List<double> ___xs;

        /// <summary>
        /// Gets last y value.
        /// </summary>
        protected List<double> ___ys;
        #endregion

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="_CartesianTrendlineOverlayItemView"/> class.
        /// </summary>
        /// <param name="overlayView">The overlayView.</param>
        /// <param name="overlayGroupView">The overlayGroupView.</param>
        /// <param name="slice">The _CartesianOverlayDataSlice.</param>
        public _CartesianTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice) : base(overlayView, overlayGroupView)
        {
            this._dataSlice = slice;
            // The parent is replaced only when the slice has a series view; otherwise the parent
            // set by the base constructor is kept.
            if (slice._seriesView() != null)
            {
                ___parentView = slice._seriesView();
            }
            _overlayShader = new _OverlayShader(overlayView);
        }

        /// <summary>
        /// Allows a derived class to implement custom style initialization.
        /// </summary>
        public override void _initializeStyle()
        {
            _overlayShader._applyPaletteColor();
        }

        #endregion

        /// <summary>
        /// Gets name of the series where the data point belongs to.
        /// </summary>
        public string seriesName
        {
            get
            {
                // Returns null when there is no slice, but an empty string when the slice has no
                // detail key, so callers can tell the two cases apart.
                if (_dataSlice == null)
                {
                    return null;
                }
                var detailKey = _dataSlice._detailKey();
                if (detailKey != null)
                {
                    return detailKey + "";
                }
                return "";
            }
        }

        /// <summary>
        /// Gets the type of this element.
        /// </summary>
        /// <returns>TrendLineOverlayItem</returns>
        public override ElementType type => ElementType.TrendLineOverlayItem;

        /// <summary>
        /// Get the _CartesianOverlayDataSlice.
        /// </summary>
        /// <returns>Returns the _CartesianOverlayDataSlice.</returns>
        public _CartesianOverlayDataSlice _slice()
        {
            return _dataSlice;
        }

        /// <summary>
        /// Gets the _CartesianTrendlineOverlayItemView label.
        /// </summary>
        /// <returns>Returns the _CartesianTrendlineOverlayItemView label.</returns>
        public string _label()
        {
            return _labelText;
        }

        /// <summary>
        /// Set the value of _CartesianTrendlineOverlayItemView label.
        /// </summary>
        public void _setLabel(string value)
        {
            _labelText = value;
        }

        /// <summary>
        /// Whether the overlay item has legend
        /// </summary>
        /// <returns>Returns has or has not matching value</returns>
        public override bool _hasLegend()
        {
            // A legend entry exists exactly when a label has been set; an empty but non-null label
            // still counts as having one.
            if (_labelText == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the Cartesian Trend Line overlay data.
        /// </summary>
        /// <returns>Returns the _ownerView value of Cartesian Trend Line overlay data</returns>
        public ITrendlineCartesianOverlayView _cartesianTrendlineOverlayView()
        {
            return _ownerView;
        }

        /// <summary>
        /// Extracts data from the data slice.
        /// Intended to be overridden in derived classes.
        /// </summary>
        /// <param name="slice">Data to extract data from.</param>
        protected virtual IXyPoints _extractData(_CartesianOverlayDataSlice slice)
        {
            if (slice == null)
            {
                return null;
            }
            // Hidden points are kept (excludesHidden: false), so the trendline is fitted over the
            // full series even when some points are not shown.
            return _CartesianPointDataExtractor.extract(slice, is3D: false, excludesHidden: false);
        }

        /// <summary>
        /// Renders this _CartesianTrendlineOverlayItemView.
        /// </summary>
        /// <param name="render">The _IRender instance to use to perform the render.</param>
        /// <param name="context">The context for this render operation.</param>
        public override void _render(IRender render, IRenderContext context)
        {
            // Only the line is drawn here, and only in the non-label pass; in the label pass
            // nothing is drawn, not even _afterRender.
            if (!context._renderLabel)
            {
                // The style is applied inside a begin/restore pair so the stroke settings do not
                // carry over to elements rendered after this item.
                render.beginTransform();
                _StyleUtility._applyStyle(render, this._getStyle());

                base._render(render, context);
                render.restoreTransform();

                // Runs after restoreTransform, so anything a subclass draws here uses the outer
                // render state rather than this item's style.
                this._afterRender(render, context);
            }
        }

        /// <summary>
        /// A method to be called by subclasses to finish the render method.
        /// </summary>
        /// <param name="render">
        /// The <see cref="IRender"/> instance to use to perform the render.
        /// </param>
        /// <param name="context">The context for this render operation.</param>
        protected virtual void _afterRender(IRender render, IRenderContext context) { }

        /// <summary>
        /// Gets the style of the overlay.
        /// </summary>
        /// <returns>Returns the style of the overlay.</returns>
        public IStyle _getStyle()
        {
            // Starts from a clone of the overlay's default style, so the option style and per-item
            // overrides below never write into the shared default.
            IStyle itemStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(_cartesianTrendlineOverlayView()._getDefaultStyle());
            _OptionUtility._applyDataPointStyleOption(itemStyle, _cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.style);

            if (itemStyle.stroke == null)
            {
                // The stroke is filled in only when neither the default style nor the trendline
                // option set one, so an explicit stroke colour always takes precedence over the
                // series or palette colour.
                itemStyle.stroke = _getStrokeColor();
            }

            // Item-level style is applied last, so it overrides both the trendline option style
            // and the derived stroke colour.
            _StyleUtility._applyAllStyle(itemStyle, style);
            return itemStyle;
        }

        private IColor _getStrokeColor()
        {
            // A labelled trendline has its own legend entry, so it takes the palette colour to
            // stay distinct from its series; an unlabelled one reuses the series colour.
            if (_dataSlice._seriesView() != null && !_hasLegend())
            {
                ICartesianSeriesView seriesView = _dataSlice._seriesView();
                if (seriesView != null)
                {
                    return seriesView.color;
                }
            }
            // Palette colour from the shader, set up by _initializeStyle; also used when the slice
            // has no series view.
            return _overlayShader._baseColor;
        }

        /// <summary>
        /// Gets the symbol of overlay.
        /// </summary>
        /// <returns>Returns the symbol of overlay.</returns>
        public _OverlayLineSymbol getSymbol()
        {
            // The legend symbol uses the same resolved style as the rendered line, so the legend
            // matches the line's width, dash pattern and colour.
            var style = this._getStyle();

            return new _OverlayLineSymbol(style.strokeWidth, style.strokeDasharray, style.stroke);
        }

        /// <summary>
        /// Gets the x coordinate of _CartesianTrendlineOverlayItemView.
        /// </summary>
        /// <returns>Returns the x coordinate.</returns>
        public List<double> _xs()
        {
            return ___xs;
        }

        /// <summary>
        /// Gets the y coordinate of _CartesianTrendlineOverlayItemView.
        /// </summary>
        /// <returns>Returns the y coordinate.</returns>
        public List<double> _ys()
        {
            return ___ys;
        }

        /// <summary>
        /// Queries an interface by name.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            // Answers the model interface name with this instance; every other name is resolved by
            // the base class.
            if (name == "ITrendlineOverlayItemModel")
            {
                return this;
            }

            return base.queryInterface(name);
        }
    }
}
