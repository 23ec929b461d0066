/*
 * Rendered view of a single data point that takes on the hover, selection, conditional formatting,
 * bounds and animation roles. It links back to its plot view, point layout list view and model
 * proxy. It carries the point's data (item, style options, x and y lists, data slices, data index)
 * alongside computed visuals such as shape, color, legend values, data label and tooltip content.
 * Drawing goes through _layout and _calculateStyle with a render context.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointView : IView, IViewModel, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView
	{
		IPlotView _getPlotView();
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);

		IColor _legendColor { get; set; }
		bool _legendFiltered { get; set; }

		bool _isFiltered();
		IDataLabelOption _getTextOption();

		bool _floated { get; set; }
		double _scale { get; set; }

		List<double> _getXs();
		/// <summary>
		/// Coordinates are read and written as whole lists, with a getter and setter for each axis.
		/// </summary>
		void _setXs(List<double> xs);
		List<double> _getYs();
		void _setYs(List<double> ys);
		IStyle _externalStyle { get; set; }

		void cloneId(IPointView source);
		IModelProxy _modelProxy();
		AttachmentAgentManager _getAttachmentAgentManager();
		IDataLabelContent _dataLabel();
		IDataLabelView _dataLabelView(IDataLabelView instance = null);
		IShape _backgroundShape();
		IDataPointStyleOption _internalStyle();
		IDataPointStyleOption _internalSelectedStyle();
		IDataPointStyleOption _internalUnselectedStyle();

		ITooltipContent _tooltipContent();
		string _createTooltipHtmlContent(IPlotConfigTooltipOption option);
		/// <summary>
		/// Returns the tooltip model related to position x, y; IQueryShowTooltipModel declares the
		/// same signature.
		/// </summary>
		IShowTooltipModel queryRelatedTooltipViewModel(double x, double y);
		bool contains(IPoint point);
		IPointLayoutListView _pointLayoutListView();
		IShape _shape();

		IDataLabelView _createDataLabelView(IPlotConfigTextOption option);
		double _getStyleSymbolSize();
		string _getStyleSymbolShape();
		/// <summary>
		/// Background color and stroke width each have three getters, for the normal, selected and
		/// unselected style, in line with _internalStyle, _internalSelectedStyle and
		/// _internalUnselectedStyle.
		/// </summary>
		IColorOption _getStyleBackgroundColor();
		IColorOption _getSelectedStyleBackgroundColor();
		IColorOption _getUnselectedStyleBackgroundColor();
		IStrokeWidthOption _getStyleStrokeWidth();
		IStrokeWidthOption _getSelectedStyleStrokeWidth();
		IStrokeWidthOption _getUnselectedStyleStrokeWidth();
		IColor _getPointColor();
		List<string> _toLines(string str);
		string _toHtml(string str);

		IColor backgroundColor { get; set; }
		double? lightness { get; set; }

		IStyle _calculateStyle(IRenderContext context);


		Dictionary<string, DataValueType> item { get; }
		IDataPointStyleOption style { get; }
		ISelectionStyleOption selectedStyle { get; }
		ISelectionStyleOption unselectedStyle { get; }
		IDataLabelOption text { get; }
		IPlotConfigTooltipOption tooltip { get; }

		IColor color { get; set; }
		string additionalKind { get; set; }

		/// <summary>
		/// Each update method sets one legend property; the size and lightness methods accept null.
		/// </summary>
		void _updateLegendColor(IColor color);
		void _updateLegendShape(string shape);
		void _updateLegendSize(double? size);
		void _updateLegendBackgroundColor(IColor color);
		void _updateLegendLightness(double? lightness);

		bool _isEmptyModel();
		/// <summary>
		/// Both the aggregate kind and the limit are nullable, and the limit may be left out.
		/// </summary>
		DataValueType _getAggregateValue( IDataField dataField, Aggregate? aggregate, int? limit = null);
		IDataSlices _dataSlices { get; }

		double _dataIndex { get; }
		IRectangle _rectangle();
		void _updateRectangle(IRectangle value);
	}
}
