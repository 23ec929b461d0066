/*
 * Provides the shared base for an axis view that sits inside a coordinate system view. The
 * constructor takes the axis definition and uses it to create the title view, the unit label view
 * and the merged dimension, plus a label layout policy and a grid line display policy built from
 * the definition's plugin options. Subclasses create tick label views, measure the axis and render
 * its line and content; this part resolves hit tests, tick offsets, label angles, scale builders,
 * origin and a cached id.
 */
using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Components;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract partial class _BaseAxisView<TDefinition, TOwnerView> : _BaseView<TOwnerView>, IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder, IShapeModel
    where TDefinition : IAxisDefinition
    where TOwnerView : ICoordinateSystemView
  {
    /// <summary>
    /// Cached identity; it stays null until _id first runs and is then reused.
    /// </summary>
    private string _identiy;
    private IRectangle bounds;
    private readonly IAxisTitleView titleView;
    private readonly IAxisUnitLabelView unitLabelView;
    private readonly List<IGridLineView> majorGridLineList = new List<IGridLineView>();
    private readonly List<IGridLineView> minorGridLineList = new List<IGridLineView>();
    private readonly List<IAxisTickView> majorTickList = new List<IAxisTickView>();
    private readonly List<IAxisTickView> minorTickList = new List<IAxisTickView>();
    private bool expanded;
    /// <summary>
    /// Fallback factor in _getTickHeightBelowAxis, used only when the tick mark is not Outside,
    /// Inside, Cross or None.
    /// </summary>
    private readonly double tickScale = 1;
    /// <summary>
    /// When it holds a value, _getAcutalOrigin returns it instead of _origin().
    /// </summary>
    private double? originOverride;
    private bool? autoEnabled;
    private IMergedDimension mergedDimension;
    protected readonly TDefinition _definition;
    private double? autoAngleValue;
    private TextOverflow? autoOverflowValue;
    private IAxisScaleModel scaleModelValue;
    protected List<ICategoryValueView> ___categoryValueViews;
    protected readonly IAxisLabelLayoutPolicy _axisLabelLayoutPolicy;
    protected readonly IGridLineDisplayPolicy _gridLineDisplayPolicy;

    public _BaseAxisView(TOwnerView coordinateSystemView, TDefinition axisDefinition)
      : base(coordinateSystemView)
    {
      // Bounds start as the read-only rectangle until _updateRectangle replaces them.
      bounds = Rect.ReadOnlyRect;
      autoEnabled = null;
      _autoAngle = null;
      _autoOverflow = null;
      ___categoryValueViews = null;

      // Must be set before the policy builders below, which read _definition._option.plugins and
      // _definition._pluginCollection.
      _definition = axisDefinition;

      titleView = _createTitleView();
      unitLabelView = _createUnitLabelView();

      mergedDimension = _createMergedDimension();

      // Each axis instance gets its own scale model.
      _scaleModel = new _AxisScaleModel();

      // The label layout policy receives this axis as well as the plugins, while the grid line
      // policy below receives only the plugins.
      _axisLabelLayoutPolicy = _BuildInAxisLabelLayoutPolicyBuilderCollection.defaultBuildInAxisLabelLayoutPolicyBuilders()
        ._axisLabelLayoutPolicy(this, _definition._option.plugins, _definition._pluginCollection);
      _gridLineDisplayPolicy = _BuildInGridLineDisplayPolicyBuilderCollection._defaultBuildInGridLineDisplayPolicyBuilders()._gridLineDisplayPolicy(_definition._option.plugins, _definition._pluginCollection);
    }

    /// <summary>
    /// Hooks that concrete axis types implement.
    /// </summary>
    protected abstract IAxisTickLabelView _createAxisTickLabelView(string label, double tick, DataValueType value);
    protected abstract void _renderContentGroup(IRender groupRender, IRenderContext context);
    protected abstract void _renderAxisLine(IRender render, IRenderContext context);
    public abstract IAxisViewMetricsResult _measure(IRender render, ISize suggestedSize);

    public double? _autoAngle
    {
      get
      {
        return autoAngleValue;
      }
      set
      {
        autoAngleValue = value;
      }
    }

    public TextOverflow? _autoOverflow
    {
      get
      {
        return autoOverflowValue;
      }
      set
      {
        autoOverflowValue = value;
      }
    }

    public IAxisScaleModel _scaleModel
    {
      get
      {
        return scaleModelValue;
      }
      set
      {
        scaleModelValue = value;
      }
    }

    public IRectangle _rectangle()
    {
      return bounds;
    }

    protected void _updateRectangle(IRectangle value)
    {
      bounds = value;
    }

    /// <summary>
    /// No-op by default, so subclasses decide whether content is laid out.
    /// </summary>
    protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
    {
    }

    /// <summary>
    /// Returns null unless this axis is on the z level being tested. Otherwise it probes major grid
    /// lines, then minor grid lines, labels, the unit label and the title, returns the first
    /// non-null hit, and falls back to the base view.
    /// </summary>
    public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
    {
      HitTestResult e;
      IAxisUnitLabelView f;
      IAxisTitleView t;
      if (_zLevel != currentZLevel)
        return null;
      e = null;
      foreach (var gridLineView in _majorGridLineViews())
      {
        e = gridLineView._hitTest(point, currentZLevel, prediction);
        if (e != null)
        {
          return e;
        }
      }
      foreach (var gridLineView in _minorGridLineViews())
      {
        e = gridLineView._hitTest(point, currentZLevel, prediction);
        if (e != null)
        {
          return e;
        }
      }
      foreach (var labelView in _labelViews())
      {
        e = (labelView as _BaseAxisLabelView)._hitTest(point, currentZLevel, prediction);
        if (e != null)
          return e;
      }
      f = _unitLabelView();
      if (f != null)
      {
        e = f._hitTest(point, currentZLevel, prediction);
        if (e != null) return e;
      }
      t = _titleView();
      if (t != null)
      {
        e = t._hitTest(point, currentZLevel, prediction);
        if (e != null)
          return e;
      }
      return base._hitTest(point, currentZLevel, prediction);
    }

    protected IMergedDimension _createMergedDimension()
    {
      return new _MergedDimension(
        _getDefinition()._option.plugins,
        _getDefinition()._pluginCollection,
        null
        );
    }

    /// <summary>
    /// Yields the factor 0.5 * (1 + f) * ticksize, where f is 1 for Outside, -1 for Inside and 0
    /// for Cross, and the result is 0 for None. With ticksize 6 that gives Outside 6, Cross 3 and
    /// Inside 0.
    /// </summary>
    protected double _getTickHeightBelowAxis(TickMark tick, double ticksize)
    {
      double tickTop;
      double tickBottom;
      double marginODTicksizePart;
      TickMark orientation;

      tickTop = 0;
      tickBottom = (double)ticksize;
      marginODTicksizePart = this.tickScale;
      orientation = tick;

      if (orientation == TickMark.Outside)
        marginODTicksizePart = 1d;
      else if (orientation == TickMark.Inside)
        marginODTicksizePart = -1d;
      else if (orientation == TickMark.Cross)
        marginODTicksizePart = 0d;
      if (orientation != TickMark.None)
        tickTop += 0.5 * (1d + marginODTicksizePart) * tickBottom;
      return tickTop;
    }

    /// <summary>
    /// An explicit first-label angle wins, then the auto angle, and 0 when neither is set.
    /// </summary>
    public System.Nullable<double> _getCorrectAngle()
    {
      var angle = this.GetFirstLabelAngle();
      if (angle.HasValue)
      {
        return angle;
      }
      else
      {
        if (!this._autoAngle.HasValue)
        {
          return new double?(0);
        }
        else
        {
          return this._autoAngle;
        }
      }
    }

    /// <summary>
    /// Maps a scale type to a shared default builder instance; any other value returns null, which
    /// callers must handle.
    /// </summary>
    private IAxisScaleBuilder CreateScaleBuilder(ValueScaleType a)
    {
      switch (a)
      {
        case ValueScaleType.Ordinal:
          return _OrdinalAxisScaleBuilder.defaultOrdinalAxisScaleBuilder;
        case ValueScaleType.Logarithmic:
          return _LogAxisScaleBuilder.defaultLogAxisScaleBuilder;
        case ValueScaleType.Linear:
          return _LinearAxisScaleBuilder.defaultLinearAxisScaleBuilder;
        case ValueScaleType.Date:
          return _TimeAxisScaleBuilder.defaultTimeAxisScaleBuilder;
        default:
          return null;
      }
    }

    /// <summary>
    /// The override has precedence over the computed origin.
    /// </summary>
    public double? _getAcutalOrigin()
    {
      if (this.originOverride.HasValue)
      {
        return this.originOverride;
      }
      else
      {
        return _origin();
      }
    }

    /// <summary>
    /// Built once from the coordinate system's id plus this axis's suffix, so later id changes
    /// upstream are not picked up.
    /// </summary>
    public string _id()
    {
      if (_identiy == null)
      {
        _identiy = _getCoordinateSystemView()._id() + _createIdentityContent();
      }
      return _identiy;
    }

    /// <summary>
    /// The default suffix is the hash of "axis"; subclasses can override it to change the id.
    /// </summary>
    protected virtual string _createIdentityContent()
    {
      return _Util.HashCode("axis");
    }

    /// <summary>
    /// A new single-element list is built on every read.
    /// </summary>
    public List<IShape> shapes
    {
      get
      {
        return new List<IShape> { _shape() };
      }
    }

    /// <summary>
    /// The tick is turned into an item value, the default label builder formats it using this
    /// axis's dimensions, and the subclass wraps the label, tick and value in a tick label view.
    /// </summary>
    public ITickValueModel _buildTickValue(double tick)
    {
      var itemValue = _itemValue(tick);
      var label = _AxisLabelBuilder.defaultAxisLabelBuilder().buildLabel(itemValue, this, _getDimensions(), null);
      return _createAxisTickLabelView(label, tick, itemValue);
    }

    /// <summary>
    /// A fresh rule runner is created on each call and applies its rules to this axis.
    /// </summary>
    public void applyConditionalFormat()
    {
      new _AxisConditionalFormattingRuleRunner()._apply(this);
    }

    public ElementType ElementKind
    {
      get
      {
        return ElementType.Axis;
      }
    }

    /// <summary>
    /// The parent is the coordinate system's layout view, not the coordinate system view itself.
    /// </summary>
    public IViewModel parent
    {
      get
      {
        return _getCoordinateSystemView()._getLayoutView();
      }
    }
  }
}
