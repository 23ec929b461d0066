using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Base class of annotation overlay
  /// </summary>
  public abstract class _BaseAnnotationOverlayView<TPlotView, TDefinition, TItemView> : _BaseOverlayView<TPlotView, TDefinition>, IAnnotationOverlayView
    where TPlotView : IPlotView
    where TDefinition : IAnnotationOverlayDefinition
    where TItemView : IAnnotationOverlayItemView
  {
    readonly _OverlayShader _overlayShader;

    /// <summary>
    /// Construct a annotation overlay with a plotview and overlay definition
    /// </summary>
    /// <param name="plotView">the plotview relative with</param>
    /// <param name="definition">definition object of the overlay</param>
    public _BaseAnnotationOverlayView(TPlotView plotView, TDefinition definition)
      : base(plotView, definition)
    {
      // The shader is created before any style call, since _initializeStyle and _annotationStyle
      // both read it.
      _overlayShader = new _OverlayShader(this);
    }

    /// <summary>
    /// Get type of the annotation overlay
    /// </summary>
    public string _type()
    {
      return _definition._getAnnotationOverlayOption().type;
    }

    /// <summary>
    /// Should the overlay apply the color from the palette
    /// </summary>
    protected bool _shouldApplyColorFromPalette()
    {
      var builder = new _AnnotationOverlayItemViewColorBuilder(this);
      return builder._shouldApplyColorFromPalette();
    }

    /// <summary>
    ///Initialize the overlay style
    /// </summary>
    public override void _initializeStyle()
    {
      // Palette color is applied only when the color builder says so; otherwise the shader's base
      // color stays as it is.
      if (_shouldApplyColorFromPalette())
      {
        _overlayShader._applyPaletteColor();
      }
    }
    /// <summary>
    /// Create default overlay style
    /// </summary>
    protected override IStyle _createDefaultStyle()
    {
      // Default style is a stroke of width 1, other settings left null.
      return _StyleUtility._buildStrokeStyle(null, null, 1, null);
    }
    /// <summary>
    /// Layout the view content
    /// </summary>
    /// <param name="render">the render target</param>
    /// <param name="context">the render context</param>
    protected override void _layoutContent(IRender render, IRenderContext context)
    {
      // Items are laid out inside one transform scope, restored afterwards so later views see the
      // original transform.
      render.beginTransform();
      foreach (var itemView in _getAnnotationOverlayItemViews())
      {
        itemView._layout(render, context);
      }
      render.restoreTransform();
    }

    /// <summary>
    /// Render the view content
    /// </summary>
    /// <param name="render">the render target</param>
    /// <param name="context">the render context</param>
    protected override void _drawView(IRender render, IRenderContext context)
    {
      // Drawing uses the same begin/restore pairing as layout; an item that throws leaves the
      // transform unrestored.
      render.beginTransform();
      foreach (var itemView in _getAnnotationOverlayItemViews())
      {
        itemView._render(render, context);
      }
      render.restoreTransform();
    }

    IStyle _cachedAnnotationStyle;

    /// <summary>
    /// Get annotation style
    /// </summary>
    public IStyle _annotationStyle()
    {
      // Built once and cached, so later changes to the palette color or the style option do not
      // reach it.
      if (_cachedAnnotationStyle == null)
      {
        // Cloned so that fill, stroke and option edits do not change the shared default style.
        var style = _StyleCloneMaker._styleCloneMaker._cloneOf(_getDefaultStyle());
        _StyleUtility._applyFill(style, _overlayShader._baseColor);
        _StyleUtility._applyStroke(style, _overlayShader._baseColor);

        // Option style is applied last, so its values override the palette fill and stroke.
        _OptionUtility._applyOverlayStyleOption(style, _definition._getAnnotationOverlayOption().style);

        _cachedAnnotationStyle = style;
      }

      return _cachedAnnotationStyle;
    }

    IAnnotationLegendItemsGenerater _getCreator()
    {
      // Legend entries are generated only for annotations that have a label; unlabeled ones yield
      // no creator.
      if (_definition._getAnnotationOverlayOption().label != null)
      {
        var builder = new _AnnotationOverlayLegendItemGeneratorBuilder();
        return builder._bulid(this);
      }

      return null;
    }

    /// <summary>
    /// Generate legend items by plot data model
    /// </summary>
    /// <param name="legend">the legend relative with</param>
    public List<_ItemizedLegendItemDataModel> _generateLegendItems(_ItemizedLegendDataModel legend)
    {
      var creator = _getCreator();
      if (creator != null)
      {
        return creator._generate(legend);
      }
      // Null, not an empty list, means this overlay adds no legend items.
      return null;
    }

    /// <summary>
    /// Abstract interface of _getAnnotationOverlayItemViews
    /// </summary>
    public abstract List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews();

    /// <summary>
    /// Get definition object of the overlay
    /// </summary>
    public IAnnotationOverlayDefinition _getAnnotationOverlayDefinition()
    {
      return _definition;
    }
  }
}
