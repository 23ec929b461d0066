/*
 * Immutable path commands for chart drawing: an arc in two forms (canvas-style center and angles,
 * or SVG-style endpoint and flags), a close command and a curve-to command with two control points
 * and an endpoint. Each class stores its constructor arguments in readonly fields and exposes them
 * through getters, so an instance never changes after construction. Each class offers clone, which
 * builds a new instance from the same values, and equalsWith, which compares by exact field values
 * after a reference and runtime-type check.
 */
namespace GrapeCity.DataVisualization.Chart
{
  /// <summary>
  /// Shared base for both arc forms, holding the radii and rotation; subclasses add their own
  /// fields and supply clone and equalsWith.
  /// </summary>
  public abstract class _ArcPathCommand: IArcPathCommand
  {
    private readonly PathCommandType _type;
    private readonly double _rx;
    private readonly double _ry;
    private readonly double _rotation;
    public abstract IPathCommand clone();
    public abstract bool equalsWith(IPathCommand other);
    /// <summary>
    /// Type is set to Arc whatever the subclass, so Type alone cannot tell a canvas arc from an SVG
    /// arc; callers need the runtime type for that.
    /// </summary>
    public _ArcPathCommand(double rx, double ry, double rotation)
    {
      this._type = PathCommandType.Arc;
      this._rx = rx;
      this._ry = ry;
      this._rotation = rotation;
    }
    public PathCommandType Type
    {
      get
      {
        return this._type;
      }
    }
    public double rx
    {
      get
      {
        return this._rx;
      }
    }
    public double ry
    {
      get
      {
        return this._ry;
      }
    }
    public double rotation
    {
      get
      {
        return this._rotation;
      }
    }
  }
  /// <summary>
  /// Canvas-style arc described by a center point, a start angle, a sweep angle and an integer
  /// direction flag, on top of the base radii and rotation.
  /// </summary>
  public class _CanvasArcPathCommand: _ArcPathCommand, ICanvasArcPathCommand
  {
    private readonly double _cx;
    private readonly double _cy;
    private readonly double _startAngle;
    private readonly double _sweepAngle;
    private readonly int _counterclockwise;
    public double cx
    {
      get
      {
        return this._cx;
      }
    }
    public double cy
    {
      get
      {
        return this._cy;
      }
    }
    public double startAngle
    {
      get
      {
        return this._startAngle;
      }
    }
    public double sweepAngle
    {
      get
      {
        return this._sweepAngle;
      }
    }
    public int counterclockwise
    {
      get
      {
        return this._counterclockwise;
      }
    }
    /// <summary>
    /// The x and y arguments are stored as the center cx and cy; no value is range-checked, and
    /// counterclockwise is kept as the integer given.
    /// </summary>
    public _CanvasArcPathCommand(double rx, double ry, double rotation, double x, double y, double startAngle, double sweepAngle, int counterclockwise): base(rx, ry, rotation)
    {
      this._cx = x;
      this._cy = y;
      this._startAngle = startAngle;
      this._sweepAngle = sweepAngle;
      this._counterclockwise = counterclockwise;
    }
    /// <summary>
    /// Since every field is readonly, the copy holds the same values, and equalsWith on it returns
    /// true unless some field is NaN.
    /// </summary>
    public override IPathCommand clone()
    {
      return new _CanvasArcPathCommand(this.rx, this.ry, this.rotation, this.cx, this.cy, this.startAngle, this.sweepAngle, this.counterclockwise);
    }
    /// <summary>
    /// Checks null, then reference identity, then runtime type, then each field with exact double
    /// equality. A command whose startAngle is NaN equals only itself, caught by the reference
    /// check, because NaN != NaN.
    /// </summary>
    public override bool equalsWith(IPathCommand other)
    {
      if (other == null)
        return false;
      if (this == other)
        return true;
      // An SVG arc fails here even though its Type is also Arc, so the two arc forms never compare
      // equal.
      if (!(other is _CanvasArcPathCommand))
        return false;
      if (this.rx != (other as _CanvasArcPathCommand).rx)
        return false;
      if (this.ry != (other as _CanvasArcPathCommand).ry)
        return false;
      if (this.rotation != (other as _CanvasArcPathCommand).rotation)
        return false;
      if (this.cx != (other as _CanvasArcPathCommand).cx)
        return false;
      if (this.cy != (other as _CanvasArcPathCommand).cy)
        return false;
      if (this.startAngle != (other as _CanvasArcPathCommand).startAngle)
        return false;
      if (this.sweepAngle != (other as _CanvasArcPathCommand).sweepAngle)
        return false;
      return this.counterclockwise == (other as _CanvasArcPathCommand).counterclockwise;
    }
  }
  /// <summary>
  /// SVG-style arc described by its end point x, y and two integer flags, on top of the base radii
  /// and rotation; it holds no start point.
  /// </summary>
  public class _SvgArcPathCommand: _ArcPathCommand, ISvgArcPathCommand
  {
    private readonly int _largeArcFlag;
    private readonly int _sweepFlag;
    private readonly double _x;
    private readonly double _y;
    public int largeArcFlag
    {
      get
      {
        return this._largeArcFlag;
      }
    }
    public int sweepFlag
    {
      get
      {
        return this._sweepFlag;
      }
    }
    public double x
    {
      get
      {
        return this._x;
      }
    }
    public double y
    {
      get
      {
        return this._y;
      }
    }
    /// <summary>
    /// ex and ey become the x and y properties; the flags are stored as given without limiting them
    /// to 0 or 1, so equality treats 1 and 2 as different flags.
    /// </summary>
    public _SvgArcPathCommand(double rx, double ry, double rotation, int largeArcFlag, int sweepFlag, double ex, double ey): base(rx, ry, rotation)
    {
      this._largeArcFlag = largeArcFlag;
      this._sweepFlag = sweepFlag;
      this._x = ex;
      this._y = ey;
    }
    public override IPathCommand clone()
    {
      return new _SvgArcPathCommand(this.rx, this.ry, this.rotation, this.largeArcFlag, this.sweepFlag, this.x, this.y);
    }
    /// <summary>
    /// Same check order as the canvas arc: null, reference, runtime type, then exact comparison of
    /// the base fields followed by the flags and the end point.
    /// </summary>
    public override bool equalsWith(IPathCommand other)
    {
      if (other == null)
        return false;
      if (this == other)
        return true;
      if (!(other is _SvgArcPathCommand))
        return false;
      if (this.rx != (other as _SvgArcPathCommand).rx)
        return false;
      if (this.ry != (other as _SvgArcPathCommand).ry)
        return false;
      if (this.rotation != (other as _SvgArcPathCommand).rotation)
        return false;
      if (this.largeArcFlag != (other as _SvgArcPathCommand).largeArcFlag)
        return false;
      if (this.sweepFlag != (other as _SvgArcPathCommand).sweepFlag)
        return false;
      if (this.x != (other as _SvgArcPathCommand).x)
        return false;
      return this.y == (other as _SvgArcPathCommand).y;
    }
  }
  /// <summary>
  /// Close command carrying no data beyond its Type.
  /// </summary>
  public class _ClosePathCommand: IClosePathCommand
  {
    private readonly PathCommandType _type;
    public PathCommandType Type
    {
      get
      {
        return this._type;
      }
    }
    public _ClosePathCommand()
    {
      this._type = PathCommandType.Close;
    }
    public IPathCommand clone()
    {
      return new _ClosePathCommand();
    }
    /// <summary>
    /// Every close instance equals every other, because there are no fields to compare once the
    /// type check passes.
    /// </summary>
    public bool equalsWith(IPathCommand other)
    {
      if (other == null)
        return false;
      if (this == other)
        return true;
      if (!(other is _ClosePathCommand))
        return false;
      return true;
    }
  }
  /// <summary>
  /// Curve-to command storing two control points and an end point.
  /// </summary>
  public class _CurveToPathCommand: ICurveToPathCommand
  {
    private readonly PathCommandType _type;
    private readonly double _cpx1;
    private readonly double _cpy1;
    private readonly double _cpx2;
    private readonly double _cpy2;
    private readonly double _x;
    private readonly double _y;
    public PathCommandType Type
    {
      get
      {
        return this._type;
      }
    }
    public double cpx1
    {
      get
      {
        return this._cpx1;
      }
    }
    public double cpy1
    {
      get
      {
        return this._cpy1;
      }
    }
    public double cpx2
    {
      get
      {
        return this._cpx2;
      }
    }
    public double cpy2
    {
      get
      {
        return this._cpy2;
      }
    }
    public double x
    {
      get
      {
        return this._x;
      }
    }
    public double y
    {
      get
      {
        return this._y;
      }
    }
    /// <summary>
    /// Argument order is first control point, second control point, end point; clone relies on this
    /// same order.
    /// </summary>
    public _CurveToPathCommand(double cpx1, double cpy1, double cpx2, double cpy2, double x, double y)
    {
      this._type = PathCommandType.CurveTo;
      this._cpx1 = cpx1;
      this._cpy1 = cpy1;
      this._cpx2 = cpx2;
      this._cpy2 = cpy2;
      this._x = x;
      this._y = y;
    }
    public IPathCommand clone()
    {
      return new _CurveToPathCommand(this.cpx1, this.cpy1, this.cpx2, this.cpy2, this.x, this.y);
    }
    /// <summary>
    /// Coordinates are compared with exact ==, so a tiny rounding difference makes two curves
    /// unequal, while 0.0 and -0.0 compare equal.
    /// </summary>
    public bool equalsWith(IPathCommand other)
    {
      if (other == null)
        return false;
      if (this == other)
        return true;
      if (!(other is _CurveToPathCommand))
        return false;
      if (this.cpx1 != (other as _CurveToPathCommand).cpx1)
        return false;
      if (this.cpy1 != (other as _CurveToPathCommand).cpy1)
        return false;
      if (this.cpx2 != (other as _CurveToPathCommand).cpx2)
        return false;
      if (this.cpy2 != (other as _CurveToPathCommand).cpy2)
        return false;
      if (this.x != (other as _CurveToPathCommand).x)
        return false;
      return this.y == (other as _CurveToPathCommand).y;
    }
  }
}
