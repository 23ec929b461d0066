/*
 * Defines the legend symbol contract and a default symbol view that is bound to one legend item,
 * then measured and drawn. Binding stores the item, copies its shape and size, and builds the
 * selected and unselected styles by merging chart-level then plot-level options into empty models.
 * It also caches a data-point style built from the chart's style with the plot's style merged on
 * top. Rendering asks a symbol policy for a definition and draws it in a square cut from the given
 * rectangle. Binding has to happen before measuring or rendering, since both read the bound item,
 * and render also dereferences the plot definition, so that must be set first.
 */
using GrapeCity.DataVisualization.Options;
using System;
using GrapeCity.DataVisualization.Chart.Models;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public interface ILegendSymbolView
	{
		void render(IRender render, IRectangle rectangle, IRenderContext context);

		bool _showSymbol();
		ILegendItemView _legendItemView();
		IPlotDefinition _getPlotDefinition();
		void _setPlotDefinition(IPlotDefinition value);
		void _bindLegendItem(ILegendItemView item);
		ISize _measureSymbolSize(IRender render, double size);
		IDataPointStyleOption _getDataPointStyleOption();
		ISelectionStyleOption _getSelectedStyle();
		ISelectionStyleOption _getUnselectedStyle();
	}

	public class _LegendSymbolView : ILegendSymbolView
	{
		private IDataPointStyleOption _dataPointStyleOption;
		private IPlotDefinition _plotDefinitionValue;
		private ILegendItemView _legendItemViewValue;
		private ISelectionStyleOption _selectedStyleValue;
		private ISelectionStyleOption _unselectedStyleValue;
		private ILegendSymbolColorBuilder _colorBuilderValue;

		/// <summary>
		/// A null builder is replaced with the default builder returned by that builder type's
		/// factory, so both builders hold a value after construction.
		/// </summary>
		public _LegendSymbolView(ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null)
		{ 
			_colorBuilder = colorBuilder != null ? colorBuilder : _DefaultLegendSymbolColorBuilder._defaultLegendSymbolColorBuilder();
			_styleBuilder = styleBuilder != null ? styleBuilder : _DefaultLegendSymbolStyleBuilder._defaultLegendSymbolStyleBuilder();
		}
		public virtual bool _showSymbol()
		{
			return true;
		}
		public ILegendItemView _legendItemView()
		{
			return _legendItemViewValue;
		}
		public IPlotDefinition _getPlotDefinition()
		{
			return _plotDefinitionValue;
		}
		public void _setPlotDefinition(IPlotDefinition value)
		{
			_plotDefinitionValue = value;
		}
		/// <summary>
		/// The item is stored before the styles are built because the data-point style lookup reads
		/// the plot area through _legendItemView().
		/// </summary>
		public void _bindLegendItem(ILegendItemView item)
		{
			// set default properties
			this._legendItemViewValue = item;
			this._shape = item._data._shape;
			this._size = item._data._size;

			// build the selectedStyle and unselectedStyle
			var selectedStyleModel = _DataPointSelectionStyleOptionModel._buildEmptySelectionStyleOption();
			_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(selectedStyleModel,
				item._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.selectedStyle);
			_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(selectedStyleModel,
				item._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.selectedStyle);
			_selectedStyleValue = selectedStyleModel;

			// This builds the unselected style in the same way as the selected style above, with
			// chart options merged first and plot options after.
			var selectedLegendStyleModel = _DataPointSelectionStyleOptionModel._buildEmptySelectionStyleOption();
			_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(selectedLegendStyleModel,
				item._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.unselectedStyle);
			_DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(selectedLegendStyleModel,
				item._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.unselectedStyle);
			_unselectedStyleValue = selectedLegendStyleModel;

			_dataPointStyleOption = _getLegendSymbolDataPointStyleOption();

			// This hook runs last so subclasses see every bound value already set.
			_applyOther();
		}
		/// <summary>
		/// The scale defaults to 10, the legend symbol style's symbolSize replaces it, and the
		/// related point views' symbolSize replaces that. Width is at least 16: for size 1 and
		/// scale 10 the value is 10, giving 16 by 10, and for size 2 it gives 24 by 20.
		/// </summary>
		public virtual ISize _measureSymbolSize(IRender render, double size)
		{
			double scale = 10;

			// The style is recomputed here rather than taken from the cached
			// _dataPointStyleOption.
			var legendSymbolStyle = _getLegendSymbolDataPointStyleOption();
			if (legendSymbolStyle != null && legendSymbolStyle.symbolSize != null)
				scale = legendSymbolStyle.symbolSize.Value;

			var dataPointStyleOption = _LegendUtility._getRelatedPointViewsStyle(_legendItemView()._data._getSymbol());

			if (dataPointStyleOption != null && dataPointStyleOption.symbolSize != null)
				scale = dataPointStyleOption.symbolSize.Value;

			var value = size * scale;
			return new Size(GrapeCity.DataVisualization.TypeScript.Math.max(value * 1.2, 16), value);
		}
		public IDataPointStyleOption _getDataPointStyleOption()
		{
			return _dataPointStyleOption;
		}
		private void _setDataPointStyleOption(IDataPointStyleOption a)
		{
			_dataPointStyleOption = a;
		}
		public ISelectionStyleOption _getSelectedStyle()
		{
			return _selectedStyleValue;
		}
		private void _setSelectedStyleValue(ISelectionStyleOption a)
		{
			_selectedStyleValue = a;
		}
		public ISelectionStyleOption _getUnselectedStyle()
		{
			return _unselectedStyleValue;
		}
		private void _setUnselectedStyleValue(ISelectionStyleOption a)
		{
			_unselectedStyleValue = a;
		}
		protected virtual void _applyOther()
		{
		}

		/// <summary>
		/// The style starts from an empty model, takes stroke, dash array and width from the
		/// chart-level style wherever it has none, then merges the plot's own style on top when a
		/// plot definition is set.
		/// </summary>
		private IDataPointStyleOption _getLegendSymbolDataPointStyleOption()
		{
			//copy current style
			var style = _DataPointStyleOptionModel._buildEmptyDataPointStyleOption();
			var stylePolicyList = _legendItemView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.style;

			//stroke
			if (style._getStroke() == null)
			{
				style._setStroke(stylePolicyList.stroke);
			}
			//stroke-dasharray
			if (style._getStrokeDasharray() == null)
			{
				style._setStrokeDasharray(stylePolicyList.strokeDasharray);
			}
			//stroke-width
			if (style._getStrokeWidth() == null)
			{
				var strokeWidth = stylePolicyList.strokeWidth;
				if (strokeWidth != null)
					style._setStrokeWidth(_StrokeWidthUtility._buildStrokeWidth(strokeWidth.Value, strokeWidth.Value, strokeWidth.Value, strokeWidth.Value));
			}

			//merge the style of the plot
			if (this._getPlotDefinition() != null)
			{
				var plotStyle = this._getPlotDefinition()._plotConfigOption.style;
				_DataPointStyleOptionExtension._mergeDataPointStyleOption(style, plotStyle);
			}
			return style;
		}

		/// <summary>
		/// The style comes from the style builder. The symbol definition is chosen by the policy
		/// from the plot's providers, the item's value (only for value legend items), the style's
		/// symbolShape, the bound shape and the plot's default shape.
		/// </summary>
		public virtual void render(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var style = _styleBuilder._buildLegendSymbolStyle(this, context, true);

			var itemData = this._legendItemView()._data;
			ISymbolDefinition symbolDefinition;
			
			DataValueType dataValue;
			if (itemData is IValueLegendItemDataModel)
				dataValue = (itemData as IValueLegendItemDataModel).value;
			else
				dataValue = null;
			string styleSymbolShape = this._getStyleSymbolShape();
			string shape = this._shape;
			string defaultShape = _getDefaultShape(this._getPlotDefinition());

			symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy()
				.getSymbolDefinition(this._getPlotDefinition()._getSymbolDefinitionProviderList(), dataValue, styleSymbolShape, shape, defaultShape);

			// With no matching definition nothing is drawn.
			if (symbolDefinition == null)
				return;

			var symbolRect = this._getSymbolRectangle(rectangle);
			symbolDefinition.createSymbol(symbolRect, style).render(render, context);
		}

		protected string _getStyleSymbolShape()
		{
			if (this._getDataPointStyleOption() != null)
				return this._getDataPointStyleOption().symbolShape;

			return null;
		}

		/// <summary>
		/// This takes the default shape of the first point view of the first plot view whose
		/// definition is the same reference and whose first point is a symbol point view. Plot
		/// views with no points are skipped, and "Dot" is returned when none qualifies.
		/// </summary>
		protected string _getDefaultShape(IPlotDefinition plotDefinition)
		{
			string defaultShape;

			// find the shape in the plot views with the same plotDefinition.
			foreach (var plotView in this._legendItemView()._legendView()._getPlotAreaView()._getPlotViews())
			{
				if (plotView._getDefinition() != plotDefinition)
					continue;
				var pointViews = plotView._getPointViews();
				if (pointViews == null) continue;

				if (pointViews.Count <= 0) continue;

				var pv = pointViews[0];

				if (!(pv is ISymbolPointView)) continue;

				defaultShape = (pv as ISymbolPointView).defaultShape;
				return defaultShape;
			}

			return "Dot"; //default
		}

		/// <summary>
		/// The result is the largest square centred in the rectangle. For left 0, top 0, width 30,
		/// height 10, the size is 10 and left moves by (30-10)/2 to 10, giving a 10 by 10 square.
		/// </summary>
		protected IRectangle _getSymbolRectangle(IRectangle rectangle)
		{
			var symbolRect = rectangle.clone();

			double size = symbolRect.width < symbolRect.height ? symbolRect.width : symbolRect.height;
			if (symbolRect.width > symbolRect.height)
			{
				symbolRect.left = symbolRect.left + (symbolRect.width - symbolRect.height) / 2;
			}
			else if (symbolRect.height > symbolRect.width)
			{
				symbolRect.top = symbolRect.top + (symbolRect.height - symbolRect.width) / 2;
			}
			symbolRect.height = size;
			symbolRect.width = size;
			return symbolRect;
		}

		protected readonly ILegendSymbolStyleBuilder _styleBuilder;
		public ILegendSymbolColorBuilder _colorBuilder
		{
			get
			{
				return this._colorBuilderValue;
			}
			private set
			{
				this._colorBuilderValue = value;
			}
		}
		/// <summary>
		/// This holds the item's shape, copied at bind, which render passes to the symbol policy
		/// along with the style shape and the default shape.
		/// </summary>
		protected string _shape;
		protected double? _size;
	}
}
