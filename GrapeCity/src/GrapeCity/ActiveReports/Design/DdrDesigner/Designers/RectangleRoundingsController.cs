/*
 * Stores the current radii of a rounded shape and relays them between the designer, the handles
 * and the border glyphs. `UpdateRoundings` recomputes the radii from the shape's rounding
 * settings, also on every resize of the adorner window, and then notifies handles to reposition. A
 * drag reports through `RaiseRoundingChanging` while it is in progress and through
 * `RaiseRoundingChanged` when it is released. Both store the new value before notifying, so
 * handlers that read `Roundings` see it. Per-corner enabling is kept as a bit mask and announced
 * to the handles.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class RoundingChangedEventArgs : EventArgs
  {
    private readonly RectangleRoundings _rectangleRoundings;
    private readonly CornerType _cornerType;


    public RoundingChangedEventArgs(CornerType type, RectangleRoundings roundings)
    {
      _rectangleRoundings = roundings;
      _cornerType = type;
    }

    /// <summary>
    /// Event data that carries no single corner is tagged as `All`.
    /// </summary>
    public RoundingChangedEventArgs(RectangleRoundings roundings)
      :this(CornerType.All, roundings)
    {
      _rectangleRoundings = roundings;
    }

    public RectangleRoundings RectangleRoundings
    {
      get { return _rectangleRoundings; }
    }

    public CornerType CornerType
    {
      get { return _cornerType; }
    }
  }

  internal sealed class CornerRoundingHandlerEventArgs : EventArgs
  {
    private readonly CornerType _cornerType;
    private readonly bool _enabled;

    public CornerRoundingHandlerEventArgs(CornerType cornerType, bool enabled)
    {
      _cornerType = cornerType;
      _enabled = enabled;
    }

    public CornerType CornerType
    { get { return _cornerType; } }

    public bool Enabled
    { get { return _enabled; } }
  }
  internal sealed class RectangleRoundingsController
  {
    public delegate void CornerRoundingHandler(CornerRoundingHandlerEventArgs e);

    public delegate void RoundingChangedHandler(RoundingChangedEventArgs e);

    public delegate void RoundingChangedInternalHandler(RoundingChangedEventArgs e);

    public event RoundingChangedHandler RoundingChanging;
    public event RoundingChangedHandler RoundingChanged;

    public event RoundingChangedInternalHandler RoundingUpdatedInternal;
    public event CornerRoundingHandler RoundingEnabledChanged;

    private RectangleRoundings _rectangleRoundings;

    private readonly SmartPanelBehaviorService _behaviorService;
    private readonly ReportItemDesigner _roundedShapeDesigner;

    /// <summary>
    /// Bit mask of corners whose handles are enabled. Every corner starts enabled.
    /// </summary>
    private CornerType _enabledCorners = CornerType.All;

    public RectangleRoundingsController(SmartPanelBehaviorService behaviorService, ReportItemDesigner shape)
    {
      _behaviorService = behaviorService;
      _roundedShapeDesigner = shape;

      // With no behavior service or adorner window, resizes are not watched and roundings are
      // recomputed only on explicit calls.
      if(_behaviorService == null || _behaviorService.AdornerWindowControl == null)
        return;

      _behaviorService.AdornerWindowControl.SizeChanged += AdornerSizeChanged;
    }

    public RectangleRoundings Roundings
    {
      get { return _rectangleRoundings; }
    }

    public void SetRoundingEnabled(CornerType corner, bool enabled)
    {
      OnEnableRounding(corner, enabled);
    }

    private void AdornerSizeChanged(object sender, EventArgs e)
    {
      UpdateRoundings();
    }

    /// <summary>
    /// Each corner uses its own measured radius when its setting evaluates to a valid length, and
    /// otherwise falls back to the radius measured for `All`. The field is updated in place, which
    /// is not possible through the `Roundings` property copy.
    /// </summary>
    public void UpdateRoundings()
    {
      int radius = RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.All);
      var evaluator = _roundedShapeDesigner.Evaluator;
      var roundingRadius = ((IRoundingRadiusHolder)_roundedShapeDesigner).RoundingRadius;
      int topLeft = evaluator.EvaluateAsLength(roundingRadius.TopLeft).IsValid
        ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.TopLeft) : radius;
      int topRight = evaluator.EvaluateAsLength(roundingRadius.TopRight).IsValid
        ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.TopRight) : radius;
      int bottomLeft = evaluator.EvaluateAsLength(roundingRadius.BottomLeft).IsValid
        ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.BottomLeft) : radius;
      int bottomRight = evaluator.EvaluateAsLength(roundingRadius.BottomRight).IsValid
        ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.BottomRight) : radius;

      _rectangleRoundings.SetRounding(topLeft, CornerType.TopLeft);
      _rectangleRoundings.SetRounding(topRight, CornerType.TopRight);
      _rectangleRoundings.SetRounding(bottomLeft, CornerType.BottomLeft);
      _rectangleRoundings.SetRounding(bottomRight, CornerType.BottomRight);

      OnRoundingUpdatedInternal();
    }

    private void OnRoundingUpdatedInternal()
    {
      if(RoundingUpdatedInternal!=null)
        RoundingUpdatedInternal(new RoundingChangedEventArgs(_rectangleRoundings));
    }

    /// <summary>
    /// Enabling sets the corner's bits and disabling clears them. Listeners are told about the
    /// change either way, even when the mask was already in that state.
    /// </summary>
    private void OnEnableRounding(CornerType type, bool enable)
    {
      if(enable)
        _enabledCorners |= type;
      else
        _enabledCorners &= ~type;

      if(RoundingEnabledChanged!=null)
        RoundingEnabledChanged(new CornerRoundingHandlerEventArgs(type, enable));
    }

    public void RaiseRoundingChanging(CornerType type, RectangleRoundings roundings)
    {
      _rectangleRoundings = roundings;

      if(RoundingChanging!=null)
        RoundingChanging(new RoundingChangedEventArgs(type, roundings));
    }

    public void RaiseRoundingChanged(CornerType type, RectangleRoundings roundings)
    {
      _rectangleRoundings = roundings;

      if(RoundingChanged!=null)
        RoundingChanged(new RoundingChangedEventArgs(type, roundings));
    }

    /// <summary>
    /// True only when every bit of `type` is enabled. For example, after TopLeft is disabled,
    /// `IsEnabledRounding(All)` returns false.
    /// </summary>
    public bool IsEnabledRounding(CornerType type)
    {
      return (type & _enabledCorners) == type;
    }
  }
}
