/*
 * Wires the "Text" plot type into the cartesian chart. The plugin answers only options whose type
 * is "Text": it looks up their data schema in the layout and builds a text plot definition. That
 * definition fills any builder it is not given with a text-specific one and reports a
 * text-categories coordinate system, or the mirrored variant. The legend builder makes text legend
 * symbols, and the group view creates text series views and binds the X axis to the
 * text-categories coordinate system view.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	#region harmony

	#region plot

	public class _TextLegendSymbolViewBuilder : _LegendSymbolViewBuilder
	{
		public _TextLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle) { }
		/// <summary>
		/// Symbol visibility is read from the plot config's symbols option at build time; a null
		/// option counts as hidden.
		/// </summary>
		public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
		{
			var show = plotDefinition._plotConfigOption.symbols;
			bool showDefault = show == null ? false : show.Value;
			ILegendSymbolView symbol = new _TextLegendSymbolView(showDefault);
			symbol._setPlotDefinition(plotDefinition);
			return symbol;
		}
	}

    public partial class _TextCartesianPlotDefinition : _BaseCartesianPlotDefinition
    {
        /// <summary>
        /// Builders left null take the text plot's own: its view builder, the cartesian data
        /// builder and the text encodings.
        /// </summary>
        public _TextCartesianPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder = null, IPlotDataBuilder plotDataBuilder = null, IEncodingsDefinitionBuilder<ICartesianEncodingsDefinition> encodingsDefinitionBuilder = null)
            : base(layoutDefinition, schema, option, plotViewBuilder ?? new TextPlotViewBuilder(), plotDataBuilder ?? new _CartesianPlotDataBuilder(), encodingsDefinitionBuilder ?? new _TextEncodingsDefinitionBuilder(), new _TextLegendSymbolViewBuilder(), new _CartesianLegendAdopter())
        {
        }

		/// <summary>
		/// The mirrored coordinate system name is chosen whenever _isMirror reports true.
		/// </summary>
		public override string _getCoordinateSystemType()
		{
            if (_isMirror())
                return "MirrorTextCategories";
            return "TextCategories";
		}
	}

	public class _TextCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
	{
		static public readonly _TextCartesianPlotDefinitionPlugin _defaultPlugin = new _TextCartesianPlotDefinitionPlugin();

		public _TextCartesianPlotDefinitionPlugin()
		{
			PluginName = "Text";
			PluginType = "Plot";
			priority = 0;
		}

		/// <summary>
		/// Any other type gives null so that other plot plugins can claim the option; the three
		/// nulls make the definition use its default builders.
		/// </summary>
		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
		{
			if (option.type == "Text")
				return new _TextCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null, null, null);
			return null;
		}

		public string PluginName { get; private set; }
		public string PluginType { get; private set; }
		public double priority { get; private set; }

		/// <summary>
		/// Only the builder and plugin interface names resolve to this instance; any other name
		/// returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlotDefinitionBuilder":
				case "IPlugin":
					return this;
				default:
					return null;
			}
		}
	}

	#endregion

	#region view

	public class _TextCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, ITextCartesianSeriesView>, ITextCartesianGroupView
	{
		public _TextCartesianGroupView(ICartesianPlotView ownerView, ICartesianGroupDataModel dataModel)
			: base(ownerView, dataModel)
		{
		}

		protected override ITextCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
		{
			return new _TextCartesianSeriesView(this, data);
		}

		/// <summary>
		/// Nothing is attached unless the layout's coordinate system view for this definition is a
		/// text-categories view.
		/// </summary>
		public override void _attachCoordinateSystem(List<IAxisOption> axisOptions)
		{
			var coordinateSystemView = _ownerView._getLayoutView()._coordinateSystemView(_ownerView._getDefinition().coordinateSystemDefinition);
			if (coordinateSystemView is ITextCategoriesCoordinateSystemView textCsView)
			{
				var axisOption = _Util.find(axisOptions, a => a.type == AxisType.X);
				// A text plot requires an X axis option, so a missing one throws instead of
				// leaving the axis unattached.
				if (axisOption == null)
					throw new RuntimeError(ErrorCode.UnexpectedNullValue);
				___horizontalAxisView = textCsView._attachAxisView(axisOption, _getCartesianPlotView()._getDefinition());
				// _attachAxisView may return null, in which case no X dimension is applied.
				if (___horizontalAxisView != null)
					___horizontalAxisView._applyDimension(this, _dataModel.X());
			}
		}
	}

	#endregion

	#endregion
}
