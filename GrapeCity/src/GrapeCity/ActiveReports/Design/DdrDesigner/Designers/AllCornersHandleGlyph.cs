/*
 * Manages the "all corners" rounding mode by driving four single-corner handles as one mirrored
 * set. A hit test records which child handle was grabbed. During a drag, each mouse X is mapped so
 * that the left pair and the right pair move as mirror images about the rectangle's centre. The
 * mapped positions go to the children through the same `CalulateMouseDelta` and `UpdateLocation`
 * calls the base behavior makes. Painting, repositioning, enabling and reading radii all go
 * through the children, with the top-left child standing for the whole set.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class AllCornersHandleGlyph : GrabHandleGlyph
  {
    /// <summary>
    /// Child handle found by the latest `GetHitTest`, or null when no child was hit.
    /// `GetMappedMouseLocation` reads it to decide which side the pointer is driving.
    /// </summary>
    private GrabHandleGlyph _hitGlyph;

    /// <summary>
    /// Holds one `SingleCornerHandleGlyph` per physical corner, keyed by its `CornerType`. It is
    /// filled once in the constructor and never changes afterwards.
    /// </summary>
    private readonly Dictionary<CornerType, GrabHandleGlyph> _cornerGlyphs = new Dictionary<CornerType, GrabHandleGlyph>(4);

    public AllCornersHandleGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
      : base(behaviorService, roundingsController, CornerType.All)
    {
      _cornerGlyphs.Add(CornerType.TopLeft, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.TopLeft));
      _cornerGlyphs.Add(CornerType.TopRight, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.TopRight));
      _cornerGlyphs.Add(CornerType.BottomLeft, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.BottomLeft));
      _cornerGlyphs.Add(CornerType.BottomRight, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.BottomRight));
    }

    /// <summary>
    /// Returns the cursor of the first child whose own test succeeds and remembers that child. A
    /// miss clears `_hitGlyph` and returns null.
    /// </summary>
    public override Cursor GetHitTest(Point p)
    {
      _hitGlyph = null;
      foreach (GrabHandleGlyph handle in _cornerGlyphs.Values)
      {
        Cursor cursor = handle.GetHitTest(p);
        if (cursor != null)
        {
          _hitGlyph = handle;
          return cursor;
        }
      }
      return null;
    }

    /// <summary>
    /// The top-left child's box stands for the whole glyph.
    /// </summary>
    public override Rectangle Bounds
    {
      get
      {
        return _cornerGlyphs[CornerType.TopLeft].Bounds;
      }
    }

    /// <summary>
    /// Each child is drawn under a clip of its own bounds, widened by one pixel so an outline along
    /// the right and bottom edges is not cut off. The clip is reset after each child so it does not
    /// carry over into the next draw.
    /// </summary>
    public override void Paint(PaintEventArgs e)
    {
      foreach (GrabHandleGlyph glyph in _cornerGlyphs.Values)
      {
        Rectangle r = glyph.Bounds;
        r.Width += 1;
        r.Height += 1;
        e.Graphics.SetClip(r);
        glyph.Paint(e);
        e.Graphics.ResetClip();
      }
    }

    public override System.Windows.Forms.Control ComponentDesigner
    {
      get { return null; }
    }

    /// <summary>
    /// The single-int `Point` constructor takes X from the low 16 bits, so Y is 0 for these values.
    /// Only X is read by the corner handles.
    /// </summary>
    public override void UpdateLocation(Point point)
    {
      int right, left;
      GetMappedMouseLocation(point, out right, out left);

      _cornerGlyphs[CornerType.TopLeft].UpdateLocation(new Point(left));
      _cornerGlyphs[CornerType.BottomLeft].UpdateLocation(new Point(left));

      _cornerGlyphs[CornerType.TopRight].UpdateLocation(new Point(right));
      _cornerGlyphs[CornerType.BottomRight].UpdateLocation(new Point(right));
    }

    /// <summary>
    /// Produces a left and a right X that are mirror images about the rectangle's horizontal
    /// centre. If a left handle was hit, left is the pointer X and right is mirrored. Example with
    /// bounds 100..300 and X=120: `hDelta` is 20, so right=280. Otherwise, including when nothing
    /// was hit, right is the pointer X and left is mirrored. Example with X=270: `hDelta` is 30, so
    /// left=130.
    /// </summary>
    private void GetMappedMouseLocation(Point point, out int right, out int left)
    {
      right = point.X;
      left = point.X;

      Rectangle bounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(_behaviorService);
      if(_hitGlyph ==_cornerGlyphs[CornerType.TopLeft] || _hitGlyph ==_cornerGlyphs[CornerType.BottomLeft])
      {
        int hDelta = point.X - bounds.Left;
        int xr = bounds.Right - hDelta;
        right = xr;
      }
      else
      {
        int hDelta = bounds.Right - point.X; 
        int xl = bounds.Left + hDelta;
        left = xl;
      }
    }

    protected internal override void UpdateLocationInternal(RectangleRoundings rectangleRoundings)
    {
      foreach (GrabHandleGlyph glyph in _cornerGlyphs.Values)
      {
        glyph.UpdateLocationInternal(rectangleRoundings);
      }
    }

    /// <summary>
    /// Uses the same mirroring as `UpdateLocation`, so each child's grab offset is measured against
    /// the position it will later receive.
    /// </summary>
    public override void CalulateMouseDelta(Point point)
    {
      int right, left;
      GetMappedMouseLocation(point, out right, out left);

      _cornerGlyphs[CornerType.TopLeft].CalulateMouseDelta(new Point(left));
      _cornerGlyphs[CornerType.BottomLeft].CalulateMouseDelta(new Point(left));

      _cornerGlyphs[CornerType.TopRight].CalulateMouseDelta(new Point(right));
      _cornerGlyphs[CornerType.BottomRight].CalulateMouseDelta(new Point(right));
    }

    /// <summary>
    /// The four children are moved symmetrically, so the top-left radius is reported for the set.
    /// </summary>
    public override int Radius
    {
      get
      {
        return _cornerGlyphs[CornerType.TopLeft].Radius;
      }
    }

    /// <summary>
    /// Overrides the base rule and forwards the flag to the child keyed by `type`. This glyph's own
    /// `_enabled` is not touched. A type with no child, such as `All`, does nothing.
    /// </summary>
    protected override void EnableGlyphInternal(CornerType type, bool enable)
    {
      GrabHandleGlyph glyph;
      if(_cornerGlyphs.TryGetValue(type, out glyph))
      {
        glyph.SetEnabled(enable);
      }
    }

    /// <summary>
    /// `Roundings` returns a struct copy, so writing the four child radii into it changes nothing
    /// in the controller. The values are stored only when the behavior passes this copy to
    /// `RaiseRoundingChanging` or `RaiseRoundingChanged`.
    /// </summary>
    protected override RectangleRoundings GetUpdatedRoundings()
    {
      RectangleRoundings rectangleRoundings = _roundingsController.Roundings;

      foreach (KeyValuePair<CornerType, GrabHandleGlyph> grabHandleGlyph in _cornerGlyphs)
      {
        rectangleRoundings.SetRounding(grabHandleGlyph.Value.Radius, grabHandleGlyph.Key);
      }

      return rectangleRoundings;
    }
  }
}
