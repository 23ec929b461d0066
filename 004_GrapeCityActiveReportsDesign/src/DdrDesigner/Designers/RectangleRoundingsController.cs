/*
 * Keeps the corner rounding radii and the set of rounding-enabled corners for one report item
 * designer, and reports changes to subscribers through events. The constructor hooks the adorner
 * window's SizeChanged, so each resize runs UpdateRoundings. UpdateRoundings recomputes all four
 * radii into the roundings object stored by the latest RaiseRoundingChanging or
 * RaiseRoundingChanged call, then raises RoundingUpdatedInternal. SetRoundingEnabled and
 * IsEnabledRounding share the enabled-corner bit mask.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class RectangleRoundingsController
	{
		public delegate void CornerRoundingHandler(CornerRoundingHandlerEventArgs sender);

		public delegate void RoundingChangedHandler(RoundingChangedEventArgs sender);

		public delegate void RoundingChangedInternalHandler(RoundingChangedEventArgs sender);

		private RectangleRoundings _rectangleRoundings;

		private readonly SmartPanelBehaviorService _behaviorService;

		private readonly ReportItemDesigner _roundedShapeDesigner;

		/// <summary>
		/// Bit mask of enabled corners; it starts as All, so each corner counts as enabled until
		/// SetRoundingEnabled clears it.
		/// </summary>
		private CornerType _enabledCorners = CornerType.All;

		public event RoundingChangedHandler RoundingChanging;

		public event RoundingChangedHandler RoundingChanged;

		public event RoundingChangedInternalHandler RoundingUpdatedInternal;

		public event CornerRoundingHandler RoundingEnabledChanged;

		public RectangleRoundings Roundings => _rectangleRoundings;

		public RectangleRoundingsController(SmartPanelBehaviorService behaviorService, ReportItemDesigner roundedShapeDesigner)
		{
			_behaviorService = behaviorService;
			_roundedShapeDesigner = roundedShapeDesigner;
			// Without a behavior service or adorner control there is no resize hook, and radii
			// change only when UpdateRoundings is called directly.
			if (_behaviorService != null && _behaviorService.AdornerWindowControl != null)
			{
				_behaviorService.AdornerWindowControl.SizeChanged += AdornerSizeChanged;
			}
		}

		public void SetRoundingEnabled(CornerType cornerType, bool enabled)
		{
			OnEnableRounding(cornerType, enabled);
		}

		private void AdornerSizeChanged(object sender, EventArgs e)
		{
			UpdateRoundings();
		}

		public void UpdateRoundings()
		{
			// Shared radius, used for any corner whose own length expression does not evaluate to
			// a valid length.
			int commonRadius = RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.All);
			ExpressionEvaluatorHelper evaluator = _roundedShapeDesigner.Evaluator;
			DesignRoundingRadius roundingRadius = ((IReportItemDesignerHost)_roundedShapeDesigner).RoundingRadius;
			// Per corner, a valid TopLeft length gives that corner its own radius; otherwise it
			// falls back to commonRadius. The next three lines do the same for the other corners.
			int integerRoundingValue = evaluator.EvaluateAsLength(roundingRadius.TopLeft).IsValid ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.TopLeft) : commonRadius;
			int integerRoundingValue2 = evaluator.EvaluateAsLength(roundingRadius.TopRight).IsValid ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.TopRight) : commonRadius;
			int integerRoundingValue3 = evaluator.EvaluateAsLength(roundingRadius.BottomLeft).IsValid ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.BottomLeft) : commonRadius;
			int integerRoundingValue4 = evaluator.EvaluateAsLength(roundingRadius.BottomRight).IsValid ? RectangleRoundingsEditorUtils.GetCornerRadius(_behaviorService, _roundedShapeDesigner, CornerType.BottomRight) : commonRadius;
			// Writes into the stored roundings instance rather than replacing it.
			_rectangleRoundings.SetRounding(integerRoundingValue, CornerType.TopLeft);
			_rectangleRoundings.SetRounding(integerRoundingValue2, CornerType.TopRight);
			_rectangleRoundings.SetRounding(integerRoundingValue3, CornerType.BottomLeft);
			_rectangleRoundings.SetRounding(integerRoundingValue4, CornerType.BottomRight);
			OnRoundingUpdatedInternal();
		}

		private void OnRoundingUpdatedInternal()
		{
			// The one-argument constructor tags this event with CornerType.All.
			this.RoundingUpdatedInternal?.Invoke(new RoundingChangedEventArgs(_rectangleRoundings));
		}

		private void OnEnableRounding(CornerType cornerType, bool enabled)
		{
			if (enabled)
			{
				// Setting only adds bits: enabling TopLeft when it is already enabled leaves the
				// mask unchanged, but the event below still fires.
				_enabledCorners |= cornerType;
			}
			else
			{
				// Clears only the given bits, e.g. All & ~TopLeft leaves the other corners
				// enabled.
				_enabledCorners &= ~cornerType;
			}
			this.RoundingEnabledChanged?.Invoke(new CornerRoundingHandlerEventArgs(cornerType, enabled));
		}

		public void RaiseRoundingChanging(CornerType cornerType, RectangleRoundings roundings)
		{
			// Stored before the event fires, so handlers reading Roundings see the new instance.
			_rectangleRoundings = roundings;
			this.RoundingChanging?.Invoke(new RoundingChangedEventArgs(cornerType, roundings));
		}

		public void RaiseRoundingChanged(CornerType cornerType, RectangleRoundings roundings)
		{
			_rectangleRoundings = roundings;
			this.RoundingChanged?.Invoke(new RoundingChangedEventArgs(cornerType, roundings));
		}

		public bool IsEnabledRounding(CornerType cornerType)
		{
			// True only if every bit of cornerType is enabled: after TopLeft is disabled, asking
			// for All returns false while TopRight returns true.
			return (cornerType & _enabledCorners) == cornerType;
		}
	}
	/// <summary>
	/// Carries the roundings and the corner mask that a rounding event refers to.
	/// </summary>
	internal sealed class RoundingChangedEventArgs : EventArgs
	{
		private readonly RectangleRoundings _rectangleRoundings;

		private readonly CornerType _cornerType;

		public RectangleRoundings RectangleRoundings => _rectangleRoundings;

		public CornerType CornerType => _cornerType;

		public RoundingChangedEventArgs(CornerType cornerType, RectangleRoundings rectangleRoundings)
		{
			_rectangleRoundings = rectangleRoundings;
			_cornerType = cornerType;
		}

		/// <summary>
		/// Used for updates that affect every corner.
		/// </summary>
		public RoundingChangedEventArgs(RectangleRoundings rectangleRoundings)
			: this(CornerType.All, rectangleRoundings)
		{
		}
	}
	/// <summary>
	/// Carries the corner mask and its new enabled state for RoundingEnabledChanged.
	/// </summary>
	internal sealed class CornerRoundingHandlerEventArgs : EventArgs
	{
		private readonly CornerType _cornerType;

		private readonly bool _enabled;

		public CornerType CornerType => _cornerType;

		public bool Enabled => _enabled;

		public CornerRoundingHandlerEventArgs(CornerType cornerType, bool enabled)
		{
			_cornerType = cornerType;
			_enabled = enabled;
		}
	}
}
