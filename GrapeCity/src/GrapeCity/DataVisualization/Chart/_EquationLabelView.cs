/*
 * Label view for trendline equations that can override the expressions and placement of the base
 * expression label. The constructor replaces the expressions with one per line of equationText
 * when that is set, and stores left, top and style for later use. Layout pins the label at (left,
 * top) only when both are present and otherwise defers to the base layout. Drawing paints a styled
 * rectangle behind the base content.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System.Collections.Generic;
    using GrapeCity.DataVisualization.Options;

    /// <inherit/>
    public class _EquationLabelView : _ExpressionsLabelView
    {
        private double? _left;
        private double? _top;
        private IStyleOption _style;

        /// <inherit/>
        public _EquationLabelView(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineEquationOption option) : base(ownerView, option.equationText != null ? TypeScript.ArrayExtension.map<Expression, string>(TypeScript.ArrayExtension.asArray<string>(TypeScript.StringExtension.split(option.equationText, "\n")), text => new Expression(text)) : expressions, option)
        {
            // If equationText is "y = 2x\nR = 0.9", the base has already received two expressions,
            // one per line, and the computed expressions passed in are ignored.
            this._left = option.left;
            this._top = option.top;
            this._style = option.style;
        }

        /// <inherit/>
        public override void _layout(IRender render, List<IPoint> line, List<double> xs, List<double> ys)
        {
            if (_left.HasValue && _top.HasValue)
            {
                // The rectangle is measured only when not yet set, so later layouts reuse the
                // first size.
                if (_rectangle == null)
                {
                    _rectangle = _calculateRectangle(render, _expressions);
                }
                _translate(_left.Value, _top.Value);
                var groupView = _ownerView._getCartesianGroupView();
                // After translating, the label is adjusted against the plot area rectangle, which
                // may move it away from the requested position.
                _DefaultLabelAdjustmentPolicy._defaultLabelAdjustmentPolicy().adjustLabel(this, _rectangle, groupView._getCartesianPlotView()._getLayoutView()._getPlotAreaView()._getRectangle());
                return;
            }
            // Covers the case where one or both coordinates are missing, using the base layout
            // along the trendline.
            base._layout(render, line, xs, ys);
        }

        /// <inherit/>
        protected override void _drawView(IRender render, IRenderContext context)
        {
            // The style is applied inside a begin/restore pair so it does not carry into the base
            // drawing that follows.
            render.beginTransform();
            _OptionUtility._applyStyleOption(render, _style);
            render.drawRect(_rectangle.left, _rectangle.top, _rectangle.width, _rectangle.height, null, null);
            render.restoreTransform();
            base._drawView(render, context);
        }
    }
}
