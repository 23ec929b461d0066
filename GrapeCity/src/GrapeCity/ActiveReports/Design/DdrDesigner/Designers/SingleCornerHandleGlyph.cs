/*
 * Implements one 8×8 square drag handle that sits on the shape's edge, moves horizontally, and
 * whose distance from the corner's origin is the corner radius. `UpdateLocationInternal` places
 * the handle from the controller's roundings and sets the range it may slide in.
 * `CalulateMouseDelta` records the grab offset on press. `UpdateLocation` then moves the handle
 * within that range, and `Radius` reads the distance back for publishing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class SingleCornerHandleGlyph : GrabHandleGlyph
  {
    private bool _hide;
    private Point _location;

    private bool _isDisposed;
    private int _verticalDelta;
    private int _horizontalDelta;

    private int _leftBound;
    private int _rightBound;

    /// <summary>
    /// X of the corner's origin, as reported by `GetGrabHandleOrigin`. The radius is the distance
    /// from this X to the handle's left edge.
    /// </summary>
    private int _origin;

    public SingleCornerHandleGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController, CornerType type)
      :base(behaviorService, roundingsController, type)
    {
    }

    /// <summary>
    /// Left corners and `All` place the handle at origin plus radius, and right corners at origin
    /// minus radius. `All` takes its radius from TopLeft. The slide range spans half the shorter
    /// side of the rectangle, inward from the origin. Example: bounds of 200×120 give a limit of
    /// 60. A left corner with origin 100 then ranges over 100..160, and a right corner with origin
    /// 300 over 240..300.
    /// </summary>
    protected internal override void UpdateLocationInternal(RectangleRoundings rectangleRoundings)
    {
      Point pt = RectangleRoundingsEditorUtils.GetGrabHandleOrigin(_behaviorService, this.CornerType);
      _origin = pt.X;

      _location = pt;

      int radius = rectangleRoundings.GetRounding( this.CornerType == CornerType.All ? CornerType.TopLeft : this.CornerType );
      if(this.CornerType == CornerType.All || this.CornerType == CornerType.TopLeft || this.CornerType == CornerType.BottomLeft)
        _location.X += radius;
      else if(this.CornerType==CornerType.TopRight || this.CornerType == CornerType.BottomRight)
        _location.X -= radius;

      Rectangle bounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(_behaviorService);

      float maxRadius = Math.Min(bounds.Width, bounds.Height);
      maxRadius /= 2;

      if (this.CornerType == CornerType.All || this.CornerType == CornerType.TopLeft || this.CornerType == CornerType.BottomLeft)
      {
        _leftBound = _origin;
        _rightBound =(int) (_leftBound + maxRadius);
      }
      else
      {
        _leftBound = (int) (_origin - maxRadius);
        _rightBound = _origin;
      }
    }

    /// <summary>
    /// Returns the current cursor on a hit and null when the handle is disabled or the point lies
    /// outside it.
    /// </summary>
    public override Cursor GetHitTest(Point p)
    {
      if(!Enabled)
        return null;

      if(!Bounds.Contains(p))
        return null;

      return Cursor.Current;
    }

    public override void Paint(PaintEventArgs e)
    {
      if(!Enabled)
        return;

      GraphicsPath borderPath = RectangleRoundingsEditorUtils.CreateHandleGlyphBorder(Bounds);
      using (Brush background = new SolidBrush(GrabHandleGlyph.BackgroundColor))
      {
        e.Graphics.FillPath(background, borderPath);
      }
      using (Pen borderPen = new Pen(GrabHandleGlyph.BorderColor))
      {
        e.Graphics.DrawPath(borderPen, borderPath);
      }
    }

    public override System.Windows.Forms.Control ComponentDesigner
    {
      get { return null; }
    }

    public override Rectangle Bounds
    {
      get
      {
        return new Rectangle(_location, new Size(8, 8));
      }
    }

    /// <summary>
    /// Applies the grab offset so the handle does not jump under the pointer. A position outside
    /// the slide range is ignored, so the handle keeps its last place rather than stopping at the
    /// limit.
    /// </summary>
    public override void UpdateLocation(Point point)
    {
      int x = point.X + _horizontalDelta;

      if(x <= _rightBound && x >= _leftBound)
        _location.X = x;
    }

    /// <summary>
    /// Example: a handle at X=130 pressed at X=133 gives an offset of -3. A later move to X=143
    /// then places the handle at 140.
    /// </summary>
    public override void CalulateMouseDelta(Point point)
    {
      _horizontalDelta = _location.X- point.X;
    }

    /// <summary>
    /// Example: with origin 100 and the handle at X=140, the radius is 40. A right corner with
    /// origin 300 and the handle at 260 also gives 40.
    /// </summary>
    public override int Radius
    {
      get
      {
        int tx = Bounds.X;
        return Math.Abs(_origin-tx);
      }
    }

    public override string ToString()
    {
      return string.Format(RectangleSmartPanel.GrabHandleGlyphRadiusBounds,CornerType, Radius, Bounds);
    }
  }
}
