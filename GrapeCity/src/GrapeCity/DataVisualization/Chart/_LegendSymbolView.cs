/*
 * Draws the symbol shown beside a legend item. _bindLegendItem must run first. It stores the item
 * and copies its shape and size. It merges the global and plot selection styles and builds the
 * point style from the global stroke settings plus the plot's style. render then gets a style from
 * the style builder and picks a symbol definition from the plot's providers, using the item's
 * value and several candidate shapes. It draws the symbol in a square centred in the given
 * rectangle. _measureSymbolSize scales a requested size by the effective symbol size.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System;
namespace GrapeCity.DataVisualization.Chart
{
  public class _LegendSymbolView : ILegendSymbolView
  {
    private IDataPointStyleOption _dataPointStyleOption;
    private IPlotDefinition _plotDefinition;
    private ILegendItemView __legendItemView;
    private ISelectionStyleOption _selectedStyle;
    private ISelectionStyleOption _unselectedStyle;
    protected readonly ILegendSymbolStyleBuilder _styleBuilder;
    private ILegendSymbolColorBuilder __colorBuilder;
    protected string _shape;
    protected double? _size;
    public ILegendSymbolColorBuilder _colorBuilder
    {
      get
      {
        return this.__colorBuilder;
      }
      private set
      {
        this.__colorBuilder = value;
      }
    }
    /// <summary>
    /// If a builder is not supplied, the default color or style builder instance is used instead.
    /// </summary>
    public _LegendSymbolView(ILegendSymbolColorBuilder colorBuilder = null, ILegendSymbolStyleBuilder styleBuilder = null)
    {
      this._colorBuilder = colorBuilder ?? _DefaultLegendSymbolColorBuilder._defaultLegendSymbolColorBuilder();
      this._styleBuilder = styleBuilder ?? _DefaultLegendSymbolStyleBuilder._defaultLegendSymbolStyleBuilder();
    }
    public virtual bool _showSymbol()
    {
      return true;
    }
    public ILegendItemView _legendItemView()
    {
      return this.__legendItemView;
    }
    public IPlotDefinition _getPlotDefinition()
    {
      return this._plotDefinition;
    }
    public void _setPlotDefinition(IPlotDefinition value)
    {
      this._plotDefinition = value;
    }
    /// <summary>
    /// Call this before render, _measureSymbolSize or _getDefaultShape, because they reach the item
    /// through __legendItemView. Each selection style starts empty and has the global
    /// configuration's style merged into it, then the plot's.
    /// </summary>
    public void _bindLegendItem(ILegendItemView item)
    {
      this.__legendItemView = item;
      this._shape = item._data._shape;
      this._size = item._data._size;
      var temp1 = _DataPointSelectionStyleOptionModel._buildEmptySelectionStyleOption();
      _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(temp1, item._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.selectedStyle);
      _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(temp1, item._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.selectedStyle);
      this._setSelectedStyle(temp1);
      var temp2 = _DataPointSelectionStyleOptionModel._buildEmptySelectionStyleOption();
      _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(temp2, item._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.unselectedStyle);
      _DataPointStyleOptionExtension._mergeToInternalSelectionStyleOption(temp2, item._legendView()._data()._getDefinition()._plotDefinition._plotConfigOption.unselectedStyle);
      this._setUnselectedStyle(temp2);
      // The point style is stored only after both selection styles are set. _applyOther then lets
      // subclasses adjust once all shared state exists.
      this._setDataPointStyleOption(this._createDataPointStyleOption());
      this._applyOther();
    }
    /// <summary>
    /// The scale starts at 10. The point style's symbolSize replaces it, and the related point
    /// views' symbolSize replaces that in turn if they define one. Example: size 1 with scale 8
    /// gives a length of 8 and a width of max(9.6, 16) = 16. Size 2 with scale 10 gives a length of
    /// 20 and a width of 24.
    /// </summary>
    public virtual ISize _measureSymbolSize(IRender render, double size)
    {
      double scale = 10;
      // A new style is built on every call rather than reading _dataPointStyleOption.
      IDataPointStyleOption style = this._createDataPointStyleOption();
      if (style != null && style.symbolSize.HasValue)
      {
        scale = style.symbolSize.Value;
      }
      IDataPointStyleOption relatedStyle = _LegendUtility._getRelatedPointViewsStyle(this._legendItemView()._data._getSymbol());
      if (relatedStyle != null && relatedStyle.symbolSize.HasValue)
      {
        scale = relatedStyle.symbolSize.Value;
      }
      var length = size * scale;
      return new Size(TypeScript.Math.Max(length * 1.2, 16), length);
    }
    public IDataPointStyleOption _getDataPointStyleOption()
    {
      return this._dataPointStyleOption;
    }
    private void _setDataPointStyleOption(IDataPointStyleOption value)
    {
      this._dataPointStyleOption = value;
    }
    public ISelectionStyleOption _getSelectedStyle()
    {
      return this._selectedStyle;
    }
    private void _setSelectedStyle(ISelectionStyleOption value)
    {
      this._selectedStyle = value;
    }
    public ISelectionStyleOption _getUnselectedStyle()
    {
      return this._unselectedStyle;
    }
    private void _setUnselectedStyle(ISelectionStyleOption value)
    {
      this._unselectedStyle = value;
    }
    protected virtual void _applyOther()
    {
    }
    /// <summary>
    /// Fields still unset in the freshly built buffer take the global stroke, stroke width and dash
    /// array. A global stroke width of w becomes a stroke width whose four values are all w. The
    /// plot's style is merged into the buffer only when a plot definition is set.
    /// </summary>
    private IDataPointStyleOption _createDataPointStyleOption()
    {
      var buffer = _DataPointStyleOptionModel._buildEmptyDataPointStyleOption();
      var globalStyle = this._legendItemView()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.style;
      if (buffer._getStroke() == null)
      {
        buffer._setStroke(globalStyle.stroke);
      }
      if (buffer._getStrokeWidth() == null)
      {
        if (globalStyle.strokeWidth != null)
        {
          var temp3 = (double)globalStyle.strokeWidth.Value;
          buffer._setStrokeWidth(_StrokeWidthUtility._buildStrokeWidth(temp3, temp3, temp3, temp3));
        }
      }
      if (buffer._getStrokeDasharray() == null)
      {
        buffer._setStrokeDasharray(globalStyle.strokeDasharray);
      }
      if (this._getPlotDefinition() != null)
      {
        var temp1 = _getPlotDefinition()._plotConfigOption.style;
        _DataPointStyleOptionExtension._mergeDataPointStyleOption(buffer, temp1);
      }
      return buffer;
    }
    /// <summary>
    /// The item's value is passed on only when its data is an IValueLegendItemDataModel; otherwise
    /// type stays null. A plot definition must be set, because its provider list is read directly.
    /// If the policy finds no definition, nothing is drawn.
    /// </summary>
    public virtual void render(IRender render, IRectangle rectangle, IRenderContext context)
    {
      var style = this._styleBuilder._buildLegendSymbolStyle(this, context, true);
      var itemData = this._legendItemView()._data;
      DataValueType type = null;
      if (itemData is IValueLegendItemDataModel)
      {
        type = ((IValueLegendItemDataModel)itemData).value;
      }
      var shape = this._getStyleSymbolShape();
      var defaultShape = this._shape;
      var defaultShape2 = this._getDefaultShape(this._getPlotDefinition());

      // Three candidate shapes go to the policy: the style's symbolShape, the shape copied at
      // binding, and the plot's default point shape.
      var definition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(this._getPlotDefinition()._getSymbolDefinitionProviderList(), type, shape, defaultShape, defaultShape2);
      if (definition != null)
      {
        var symbolRectangle2 = this._getSymbolRectangle(rectangle);
        definition.createSymbol(symbolRectangle2, style).render(render, context);
      }
    }
    protected string _getStyleSymbolShape()
    {
      return this._getDataPointStyleOption() != null ? this._getDataPointStyleOption().symbolShape : null;
    }
    /// <summary>
    /// Looks for the plot view whose definition is the given one. It returns the defaultShape of
    /// that view's first point view if that point view is an ISymbolPointView. With no match, no
    /// point views, or a non-symbol first point, the result is "Dot".
    /// </summary>
    protected string _getDefaultShape(IPlotDefinition plotDefinition)
    {
      foreach (IPlotView plotView in this._legendItemView()._legendView()._getPlotAreaView()._getPlotViews())
      {
        if (plotView._getDefinition() == plotDefinition)
        {
          var pointViews = plotView._getPointViews();
          if (pointViews != null)
          {
            if (pointViews.Count > 0)
            {
              var pointView = ArrayExtension.get(pointViews, 0);
              if (pointView is ISymbolPointView)
              {
                return ((ISymbolPointView)pointView).defaultShape;
              }
            }
          }
        }
      }
      return "Dot";
    }
    /// <summary>
    /// Returns a square whose side is the shorter side, centred along the longer side. Example: a
    /// 30×10 rectangle at left 0 gives a 10×10 square at left 10. For a square input, the position
    /// stays the same.
    /// </summary>
    protected IRectangle _getSymbolRectangle(IRectangle rectangle)
    {
      var result = rectangle.clone();
      double length = rectangle.width < rectangle.height ? rectangle.width : rectangle.height;
      if (rectangle.width > rectangle.height)
      {
        result.left = rectangle.left + (rectangle.width - rectangle.height) / 2;
      }
      else if (rectangle.height > rectangle.width)
      {
        result.top = rectangle.top + (rectangle.height - rectangle.width) / 2;
      }
      result.height = length;
      result.width = length;
      return result;
    }
  }
}
