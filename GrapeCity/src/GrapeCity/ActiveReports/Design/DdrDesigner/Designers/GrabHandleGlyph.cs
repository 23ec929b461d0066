/*
 * Provides the common base for the draggable corner-radius handles and the mouse behavior that
 * drives them. Each handle gets its own `GrabHandleBehavior`. A left-button press selects the
 * handle and records its grab offset. Each move repositions the handle and publishes the
 * in-progress roundings through `RaiseRoundingChanging`. Releasing the button over the same handle
 * publishes the final roundings through `RaiseRoundingChanged` and drops the selection. Handles
 * also listen to the controller: a recomputed set of roundings repositions them, and an enable or
 * disable request turns them on or off.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal abstract class GrabHandleGlyph : Behavior.Glyph
  {
    /// <summary>
    /// Tracks the handle being dragged between mouse down, move and up for the glyph that owns it.
    /// </summary>
    private sealed class GrabHandleBehavior : Behavior.Behavior
    {
      private GrabHandleGlyph _selectedHandle;
      private readonly SmartPanelBehaviorService _behaviourService;
      private readonly RectangleRoundingsController _roundingsController;

      public GrabHandleBehavior(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
      {
        _behaviourService = behaviorService;
        _roundingsController = roundingsController;
      }

      /// <summary>
      /// A press with any button other than the left one keeps any earlier selection. The grab
      /// offset is then taken again for whatever handle is selected.
      /// </summary>
      public override bool OnMouseDown(Behavior.Glyph g, MouseButtons button, Point loc)
      {
        var gh = g as GrabHandleGlyph;
        if (gh != null && button == MouseButtons.Left)
          _selectedHandle = (GrabHandleGlyph) g;
        if (_selectedHandle != null)
          _selectedHandle.CalulateMouseDelta(loc);

        return true;
      }

      /// <summary>
      /// Moves with no active selection are consumed without any effect.
      /// </summary>
      public override bool OnMouseMove(Behavior.Glyph g, MouseButtons button, Point loc)
      {
        if (_selectedHandle != null)
        {
          _selectedHandle.UpdateLocation(loc);
          _roundingsController.RaiseRoundingChanging(_selectedHandle.CornerType, _selectedHandle.GetUpdatedRoundings());
        }

        return true;
      }

      /// <summary>
      /// The release commits and clears the selection only when it lands on the selected handle. A
      /// release elsewhere keeps the drag state.
      /// </summary>
      public override bool OnMouseUp(Behavior.Glyph g, MouseButtons button)
      {
        if (_selectedHandle != null)
          if((object)_selectedHandle == g)
          {
            _roundingsController.RaiseRoundingChanged(_selectedHandle.CornerType, _selectedHandle.GetUpdatedRoundings());
            _selectedHandle = null;
          }

        return true;
      }
    }


    public static readonly Color BackgroundColor = Color.Yellow;
    public static readonly Color BorderColor = Color.Black;

    protected readonly SmartPanelBehaviorService _behaviorService;
    protected readonly RectangleRoundingsController _roundingsController;

    private bool _enabled = true;

    /// <summary>
    /// Set once in the constructor. It decides which rounding value this handle reads and writes.
    /// </summary>
    private readonly CornerType _cornerType;
    public abstract void UpdateLocation(Point point);
    public abstract void CalulateMouseDelta(Point point);

    public abstract int Radius { get; }

    /// <summary>
    /// When either argument is null, the constructor stores nothing and subscribes to nothing. The
    /// behavior is created regardless.
    /// </summary>
    protected GrabHandleGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController, CornerType type)
      : base(new GrabHandleBehavior(behaviorService, roundingsController))
    {
      if(behaviorService == null)
        return;
      if(roundingsController == null)
        return;
      _behaviorService = behaviorService;
      _roundingsController = roundingsController;
      _cornerType = type;
      _roundingsController.RoundingUpdatedInternal += RoundingUpdatedInternal;
      _roundingsController.RoundingEnabledChanged += RoundingEnabledChanged;
    }

    public CornerType CornerType
    {
      get { return _cornerType; }
    }

    public bool Enabled
    {
      get { return _enabled; }
    }

    protected internal abstract void UpdateLocationInternal(RectangleRoundings rectangleRoundings);

    /// <summary>
    /// By default a handle reacts only to its own exact corner type. `AllCornersHandleGlyph`
    /// overrides this to reach its children.
    /// </summary>
    protected virtual void EnableGlyphInternal(CornerType type, bool enable)
    {
      if(this.CornerType == type)
        _enabled = enable;
    }

    public void SetEnabled(bool enable)
    {
      EnableGlyphInternal(this.CornerType, enable);
    }

    /// <summary>
    /// Recomputed roundings from the controller reposition the handle through the subclass's
    /// `UpdateLocationInternal`.
    /// </summary>
    private void RoundingUpdatedInternal(RoundingChangedEventArgs e)
    {
      if(e == null)
        return;

      UpdateLocationInternal(e.RectangleRoundings);
    }

    private void RoundingEnabledChanged(CornerRoundingHandlerEventArgs e)
    {
      if(e==null)
        return;

      EnableGlyphInternal(e.CornerType, e.Enabled);
    }

    /// <summary>
    /// Writes this handle's current `Radius` into a struct copy of the controller's roundings and
    /// returns it. The controller's stored value changes only when the copy is raised back.
    /// </summary>
    protected virtual RectangleRoundings GetUpdatedRoundings()
    {
      RectangleRoundings rectangleRoundings = _roundingsController.Roundings;

      rectangleRoundings.SetRounding(Radius, this.CornerType);
      return rectangleRoundings;
    }

  }
}
