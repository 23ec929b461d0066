/*
 * Draws one trendline overlay item tied to a single data slice, which supplies its series name,
 * parent view and fallback stroke color. Rendering skips label passes, applies the style from
 * _getStyle inside a transform, runs the base render, restores the transform and then calls the
 * _afterRender hook. That style is built in layers: a clone of the overlay's default, then the
 * definition's option style, then a stroke fallback, then the item's own style. getSymbol reuses
 * the same style for the legend line. _xs and _ys return the protected XValues and YValues lists.
 */
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using Microsoft.VisualStudio.Shell.Interop;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public abstract class _CartesianTrendlineOverlayItemView : _CartesianOverlayItemView<ITrendlineCartesianOverlayView>, ITrendlineCartesianOverlayItemView {

        private readonly _CartesianOverlayDataSlice _dataSlice;

        /// <summary>
        /// Legend label set through _setLabel, separate from the seriesName property; while it is
        /// null, _hasLegend reports no legend.
        /// </summary>
        private string __seriesName;

        private readonly _OverlayShader _shader;

        protected List<double> XValues;

        protected List<double> YValues;

        public _CartesianTrendlineOverlayItemView(ITrendlineCartesianOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, _CartesianOverlayDataSlice slice)
            : base(overlayView, overlayGroupView) {
            this._dataSlice = slice;
            // The parent view is replaced only when the slice has a series view; otherwise the
            // value set by the base constructor stays.
            if (slice._seriesView() != null) {
                this.___parentView = slice._seriesView();
            }
            // The shader's base color, after _initializeStyle applies the palette, is the stroke
            // fallback in __strokeColor.
            this._shader = new _OverlayShader(overlayView);
        }

        public override void _initializeStyle() {
            this._shader._applyPaletteColor();
        }

        public string seriesName {
            get {
                if (_dataSlice == null) {
                    return null;
                }
                // Gives null with no slice, the detail key as a string when there is one, and ""
                // otherwise.
                DataValueType detailKey = _dataSlice._detailKey();
                if (detailKey != null) {
                    return detailKey + "";
                }
                return "";
            }
        }

        public override ElementType ElementKind {
            get {
                return ElementType.TrendLineOverlayItem;
            }
        }

        public _CartesianOverlayDataSlice _slice() {
            return _dataSlice;
        }

        public string _label() {
            return __seriesName;
        }

        public void _setLabel(string value) {
            __seriesName = value;
        }

        public override bool _hasLegend() {
            if (__seriesName == null) { return false; }
            return true;
        }

        public ITrendlineCartesianOverlayView _cartesianTrendlineOverlayView() {
            return _ownerView;
        }

        protected virtual IXyPoints _extractData(_CartesianOverlayDataSlice slice) {
            if (slice == null) {
                return null;
            }
            return _CartesianPointDataExtractor.extract(slice, false, false);
        }

        public override void _render(IRender render, IRenderContext context) {
            // Trendlines draw nothing during a label pass.
            if (context._renderLabel) {
                return;
            }
            render.beginTransform();
            _StyleUtility._applyStyle(render, this._getStyle());
            base._render(render, context);

            render.restoreTransform();
            // Runs after restoreTransform, outside the transform that wrapped the styled base
            // render.
            _afterRender(render, context);

        }

        protected virtual void _afterRender(IRender render, IRenderContext context) {
        }

        public IStyle _getStyle() {
            // Cloning keeps the edits below off the overlay's shared default style.
            IStyle style = _StyleCloneMaker._styleCloneMaker._cloneOf(this._cartesianTrendlineOverlayView()._getDefaultStyle());
            _OptionUtility._applyDataPointStyleOption(style, this._cartesianTrendlineOverlayView()._trendlineOverlayDefinition()._option.style);
            // Fallback stroke only when neither the default nor the option style set one; the
            // item's own style, applied last, still overrides it.
            if (style.stroke == null) {
                style.stroke = this.__strokeColor();
            }

            _StyleUtility._applyAllStyle(style, this.style);
            return style;
        }

        /// <summary>
        /// An item with a label, and so a legend entry, takes the shader color; an unlabelled item
        /// takes its series color; with no series view the shader color is used.
        /// </summary>
        private IColor __strokeColor() {
            if (this._dataSlice._seriesView() != null) {
                if (this._hasLegend()) {
                    return _shader._baseColor;
                }
                ICartesianSeriesView s = this._dataSlice._seriesView();
                if (s != null) {
                    return s.color;
                }
            }

            return _shader._baseColor;
        }

        public _OverlayLineSymbol getSymbol() {
            // Built from the full style so the legend symbol matches the drawn line's width, dash
            // and color.
            IStyle s = this._getStyle();
            return new _OverlayLineSymbol(s.strokeWidth, s.strokeDasharray, s.stroke);
        }

        public List<double> _xs() {
            return this.XValues;
        }

        public List<double> _ys() {
            return this.YValues;
        }

        public override IQueryInterface queryInterface(string name) {
            if (name == "ITrendlineOverlayItemModel") {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
