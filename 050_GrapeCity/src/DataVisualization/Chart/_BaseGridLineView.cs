/*
 * Represents one gridline of an axis at a given tick value. The constructor records the tick and
 * whether the line is major, and takes the line width from the axis option's major or minor grid
 * style, falling back to the default line style when no width is set. Subclasses supply the drawn
 * shape, the hit-test shape and the unvisualize step, and this class turns those into the shape
 * list and hit-test results.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
  public abstract class _BaseGridLineView:_BaseView<IAxisView>,IGridLineView
  {
    protected const double _GridlineHittestSpace = 5;

    protected readonly double _width;

    public abstract void _unvisualizeGridline(List<double> otherAxisLinePositions);

    protected abstract IShape _shape();

    protected abstract _BaseShape _hitTestShape();

    public _BaseGridLineView(IAxisView axisView, double tick, bool isMajor = true) :base(axisView)
    {
      this._tick = tick;
      this.isMajor = isMajor;
      if (isMajor)
      {
        // Major and minor lines read separate option styles, but both fall back to the same
        // default line style.
        _width = _majorGridStyle().strokeWidth != null ? (double)_majorGridStyle().strokeWidth :(double)_defaultMajorGridStyle().strokeWidth;
      }
      else
      {
        _width = _minorGridStyle().strokeWidth != null ? (double)_minorGridStyle().strokeWidth : (double)_defaultMinorGridStyle().strokeWidth;
      }
    }

    public Options.ElementType type { get { return Options.ElementType.GridLine; } }

    public IViewModel parent { get { return _axisView();  } }

    public List<IShape> shapes {get {
        // Builds a new one-element list from the subclass shape on every read.
        return new List<IShape>() { _shape() };
      }
    }

    public Orientation orientation
    {
      get
      {
        // Gridlines run across their axis: a horizontal axis gives vertical lines, and any other
        // orientation gives horizontal ones.
        if (_axisView()._getDefinition()._orientation == Orientation.Horizontal)
        {
          return Orientation.Vertical;
        }
        else
        {
          return Orientation.Horizontal;
        }
      }
    }

    public bool isMajor { get; private set; }

    public override IQueryInterface queryInterface(string name)
    {
      switch (name)
      {
        // Both names return this object; any other name is passed to the base view.
        case "IGridLineModel":
        case "IShapeModel":
          return this;
      }

      return base.queryInterface(name);
    }

    public double _tick { get; private set; }

    public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
    {
      // Only reports hits on its own z-level, so gridlines on other layers are ignored for this
      // pass.
      if (_zLevel != currentZLevel)
      {
        return null;
      }

      var shape = _hitTestShape();
      if (shape != null && _ShapeUtil._shapeContainsPoint(shape, point))
      {
        var hitTestResult = new HitTestResult(point, this, this, Options.ElementType.GridLine, null);
        if (prediction == null || prediction.predicate(hitTestResult))
          return hitTestResult;

        // A hit that the prediction rejects returns null rather than falling through to the base
        // test.
        return null;
      }

      return base._hitTest(point, currentZLevel, prediction);
    }

    protected IAxisView _axisView()
    {
      return _ownerView;
    }

    protected Options.ILineStyleOption _minorGridStyle()
    {
      return _axisView()._getDefinition()._option.minorGridStyle;
    }

    protected IStyle _defaultMinorGridStyle()
    {
      return _ViewUtility._defaultLineStyle();
    }

    protected Options.ILineStyleOption _majorGridStyle()
    {
      return _axisView()._getDefinition()._option.majorGridStyle;
    }

    protected IStyle _defaultMajorGridStyle()
    {
      return _ViewUtility._defaultLineStyle();
    }
  }
}
