/*
 * Provides a legend view for a linear size data model whose content is a trapezoid icon. It
 * resolves the title and icon colour from layered options and hands measuring and drawing to a
 * _TrapezoidLegendContentView that it creates itself.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TrapezoidLegendView : _LegendView
    {
        private readonly ILinearSizeLegendDataModel _dataModel;

        public _TrapezoidLegendView(IPlotAreaView plotAreaView, ILinearSizeLegendDataModel data)
            : base(plotAreaView, data, data._option, data._kind())
        {
            this._dataModel = data;
        }

        public ILegendDataModel _data()
        {
            return this._dataModel as ILegendDataModel;
        }

        public override string _title()
        {
            // An explicit title option wins; otherwise the title comes from the data model's label
            // builder.
            string title = this._option == null ? null
                : _AnyTypeUtility._toStringOrNull(this._option.title);
            if (title != null)
            {
                return title;
            }
            return this._data()._labelBuilder._build();
        }

        /// <summary>
        /// Checks this legend's style first, then the plot-area legend style, then the config-wide
        /// legend style. It returns the first colour set, or null, which the content view replaces
        /// with a default.
        /// </summary>
        public IColor _iconColor()
        {
            IColorOption origin;

            {
                origin = this._option.style.iconColor;
                if (origin != null)
                {
                    return _OptionUtility._colorFromOption(origin);
                }
            }

            {
                origin = this._getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
                if (origin != null)
                {
                    return _OptionUtility._colorFromOption(origin);
                }
            }

            {
                origin = this._getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
                if (origin != null)
                {
                    return _OptionUtility._colorFromOption(origin);
                }
            }

            return null;
        }

        protected override ILegendContentView _createContentView()
        {
            return new _TrapezoidLegendContentView(this);
        }

        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            // All legend content drawing is delegated to the content view.
            this._contentView()._render(render, context);
        }
    }
}
