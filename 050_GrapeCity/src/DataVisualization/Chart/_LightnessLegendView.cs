/*
 * Legend view for lightness legends. It keeps the data model it was built with, resolves the icon
 * colour and the title from options, and hands the drawing of its content to a
 * _LightnessLegendContentView.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Util;
using GrapeCity.DataVisualization.Util.Collection;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Defines the view of a legend.
    /// </summary>
    public class _LightnessLegendView : _LegendView
    {
        /// <summary>
        /// Kept with its concrete type so the content view can read the lightness range through
        /// _data().
        /// </summary>
        private readonly _LightnessLegendDataModel d;

        public _LightnessLegendView(
            IPlotAreaView plotAreaView,
            _LightnessLegendDataModel data)
            : base(plotAreaView, data, data._option, data._kind())
        {
            this.d = data;
        }

        public ILegendDataModel _data()
        {
            return this.d;
        }

        public IColor _iconColor()
        {
            // Icon colour lookup runs from the narrowest option outward: this legend, the plot
            // area's legend option, then the global config. The first non-null option wins, and
            // null means none is set.
            IColorOption option = this._option.style.iconColor;
            if (option != null)
                return _OptionUtility._colorFromOption(option);

            option = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
            if (option != null)
                return _OptionUtility._colorFromOption(option);

            option = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
            if (option != null)
                return _OptionUtility._colorFromOption(option);

            return null;
        }

        public override string _title()
        {
            // An explicit title option wins; otherwise the model's label builder supplies the
            // text.
            var title = _option != null ? _AnyTypeUtility._toStringOrNull(_option.title) : null;
            if (title != null)
                return title;
            else
                return this._data()._labelBuilder._build();
        }

        protected override ILegendContentView _createContentView()
        {
            // The base view calls this to get its content view, which measures and paints the
            // lightness bar.
            return new _LightnessLegendContentView(this);
        }

        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            _contentView()._render(render, context);
        }
    }
}
