/*
 * Describes an overlay legend tied to one plot definition and legend type, and an itemized overlay
 * legend item whose title is either fixed by option text or read again from a string getter on
 * each request. Every property setter on the definition is private, so its values are settled by
 * the constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LegendOverlayDefinition: ILegendDefinition
	{
		private IPlotDefinition plotDefinition_;
		public IPlotDefinition _plotDefinition
		{
			get
			{
				return plotDefinition_;
			}
			private set
			{
				plotDefinition_ = value;
			}
		}
		private GrapeCity.DataVisualization.Options.LegendType legendType_;
		public GrapeCity.DataVisualization.Options.LegendType _legendType
		{
			get
			{
				return legendType_;
			}
			private set
			{
				legendType_ = value;
			}
		}
		private string legendVisualType_;
		public string _legendVisualType
		{
			get
			{
				return legendVisualType_;
			}
			private set
			{
				legendVisualType_ = value;
			}
		}
		private string label_;
		public string _label
		{
			get
			{
				return label_;
			}
			private set
			{
				label_ = value;
			}
		}

		private string format_;
		public string _format
		{
			get
			{
				return format_;
			}
			private set
			{
				format_ = value;
			}
		}

		private ILegendDataModelBuilder legendDataModelBuilder_;
		public ILegendDataModelBuilder _legendDataModelBuilder
		{
			get
			{
				return legendDataModelBuilder_;
			}
			private set
			{
				legendDataModelBuilder_ = value;
			}
		}

		/// <summary>
		/// Only the plot definition and legend type come from the caller. The visual type is always
		/// "Default", and the label, format and data-model builder start as null, with no public
		/// way to change them afterwards.
		/// </summary>
		public _LegendOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.LegendType legendType)
		{
			_plotDefinition = plotDefinition;
			_legendType = legendType;
			_legendVisualType = "Default";
			_label = null;
			_format = null;
			_legendDataModelBuilder = null;
		}
		public bool equalsWith(ILegendDefinition other)
		{
			return false;
		}

		public IQueryInterface queryInterface(string name)
		{
			return null;
		}
	}
    public class _ItemizedOverlayLegendItem : _ItemizedLegendItemDataModel
    {
        /// <summary>
        /// The getter is invoked once here to hand the base class its initial text. It is also
        /// stored, so that _title can call it again later when no option text has been applied.
        /// </summary>
        public _ItemizedOverlayLegendItem(_ItemizedLegendDataModel legend, StringGetter getter, ILegendSymbolView symbol, IStringFormatting stringFormatting) : base(legend, getter(), stringFormatting)
        {
            _setSymbol(symbol);
            getter_ = getter;
        }

        private readonly StringGetter getter_;
        private string title_;

        /// <summary>
        /// A non-null option text is remembered as a fixed title before the base applies the rest
        /// of the option. A null option or null text leaves any earlier title in place.
        /// </summary>
        public override void _applyOption(GrapeCity.DataVisualization.Options.ILegendItemOption option)
        {
            if (option != null && option.text != null)
            {
                title_ = option.text;
            }
            base._applyOption(option);
        }

        /// <summary>
        /// Option text wins when present. Otherwise the getter is called on every request, so the
        /// title follows the getter's current value rather than the text passed to the base at
        /// construction.
        /// </summary>
        public override string _title()
        {
            if (title_ != null)
            {
                return title_;
            }
            else
            {
                return getter_();
            }
        }

        /// <summary>
        /// Overlay items take their label view builder from _OverlayLegendItemLabelViewBuilder.
        /// </summary>
        public override ILegendItemLabelViewBuilder _getLegendItemLabelViewBuilder()
        {
            return _OverlayLegendItemLabelViewBuilder._legendItemLabelViewBuilder();
        }
    }
}
