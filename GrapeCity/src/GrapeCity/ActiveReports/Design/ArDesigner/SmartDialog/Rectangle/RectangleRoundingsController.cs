/*
 * Holds the four corner radii the rounding editor works with and relays changes between the
 * designed control and the handle glyphs. UpdateRoundings reads radii from the designer, falling
 * back to the shared all-corners radius for any corner without its own value. It announces the
 * result through RoundingUpdatedInternal and reruns whenever the adorner window changes size.
 * During a drag, RaiseRoundingChanging and RaiseRoundingChanged replace the stored roundings
 * before notifying listeners, and a flag mask tracks which corners may be edited.
 */
using System;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	/// <summary>
	/// As a value type, copies taken from the controller can be changed without touching its stored
	/// roundings.
	/// </summary>
	internal struct RectangleRoundings
	{
		private int _topLeft;
		private int _topRight;
		private int _bottomLeft;
		private int _bottomRight;

		public RectangleRoundings(int topLeft, int topRight, int bottomLeft, int bottomRight)
		{
			_topLeft = topLeft;
			_topRight = topRight;
			_bottomLeft = bottomLeft;
			_bottomRight = bottomRight;
		}

		/// <summary>
		/// Any value other than a single corner, All included, reads as 0.
		/// </summary>
		public int GetRounding(CornerType cornerType)
		{
			if (cornerType == CornerType.TopLeft)
				return _topLeft;
			if (cornerType == CornerType.TopRight)
				return _topRight;
			if (cornerType == CornerType.BottomLeft)
				return _bottomLeft;
			if (cornerType == CornerType.BottomRight)
				return _bottomRight;
			return 0;
		}

		/// <summary>
		/// All writes all four corners; a value that matches no branch leaves the struct unchanged.
		/// </summary>
		public void SetRounding(int value, CornerType cornerType)
		{
			if (cornerType == CornerType.TopLeft)
				_topLeft = value;
			if (cornerType == CornerType.TopRight)
				_topRight = value;
			if (cornerType == CornerType.BottomLeft)
				_bottomLeft = value;
			if (cornerType == CornerType.BottomRight)
				_bottomRight = value;
			if (cornerType == CornerType.All)
				_topLeft = _topRight = _bottomLeft = _bottomRight = value;
		}
	}

	internal sealed class RectangleRoundingsController
	{
		private RectangleRoundings _rectangleRoundings;
		/// <summary>
		/// Bit mask of editable corners; it starts with every corner editable.
		/// </summary>
		private CornerType _enabledCorners = CornerType.All;
		private readonly System.IServiceProvider _serviceProvider;
		private readonly SmartPanelBehaviorService _behaviorService;
		private readonly ReportControlDesigner _roundedShapeDesigner;
		public event RoundingChangedHandler RoundingChanging;
		public event RoundingChangedHandler RoundingChanged;
		public event RoundingChangedInternalHandler RoundingUpdatedInternal;

		public event CornerRoundingHandler RoundingEnabledChanged;

		public delegate void RoundingChangedHandler(RoundingChangedEventArgs e);
		public delegate void RoundingChangedInternalHandler(RoundingChangedEventArgs e);
		public delegate void CornerRoundingHandler(CornerRoundingHandlerEventArgs e);

		/// <summary>
		/// Radii are not read here, so Roundings stays all zero until UpdateRoundings or a Raise
		/// method runs; the resize subscription is made only when both the service and its window
		/// exist.
		/// </summary>
		public RectangleRoundingsController(System.IServiceProvider serviceProvider,
			SmartPanelBehaviorService behaviorService, ReportControlDesigner roundedShapeDesigner)
		{
			_serviceProvider = serviceProvider;
			_behaviorService = behaviorService;
			_roundedShapeDesigner = roundedShapeDesigner;
			if (_behaviorService != null && _behaviorService.AdornerWindowControl != null)
			{
				_behaviorService.AdornerWindowControl.SizeChanged += AdornerSizeChanged;
			}
		}

		public RectangleRoundings Roundings
		{
			get { return _rectangleRoundings; }
		}

		public void SetRoundingEnabled(CornerType cornerType, bool value)
		{
			OnEnableRounding(cornerType, value);
		}

		private void AdornerSizeChanged(object sender, EventArgs e)
		{
			UpdateRoundings();
		}

		public void UpdateRoundings()
		{
			// The all-corners radius is the fallback: a corner whose own value on the designer is
			// unset takes it, and otherwise that corner's own radius is fetched.
			var offset = RectangleRoundingsEditorUtils.GetCornerRadius(this._serviceProvider, this._behaviorService, this._roundedShapeDesigner, CornerType.All);
			var cornersRadius = RectangleRoundingsEditorUtils.GetCornersRadius(_roundedShapeDesigner);
			var topLeft = !cornersRadius.TopLeft.HasValue ?
				offset : RectangleRoundingsEditorUtils.GetCornerRadius(this._serviceProvider, this._behaviorService, this._roundedShapeDesigner, CornerType.TopLeft);
			var topRight = !cornersRadius.TopRight.HasValue ?
				offset : RectangleRoundingsEditorUtils.GetCornerRadius(this._serviceProvider, this._behaviorService, this._roundedShapeDesigner, CornerType.TopRight);
			var bottomLeft = !cornersRadius.BottomLeft.HasValue ?
				offset : RectangleRoundingsEditorUtils.GetCornerRadius(this._serviceProvider, this._behaviorService, this._roundedShapeDesigner, CornerType.BottomLeft);
			var bottomRight = !cornersRadius.BottomRight.HasValue ?
				offset : RectangleRoundingsEditorUtils.GetCornerRadius(this._serviceProvider, this._behaviorService, this._roundedShapeDesigner, CornerType.BottomRight);
			_rectangleRoundings.SetRounding(topLeft, CornerType.TopLeft);
			_rectangleRoundings.SetRounding(topRight, CornerType.TopRight);
			_rectangleRoundings.SetRounding(bottomLeft, CornerType.BottomLeft);
			_rectangleRoundings.SetRounding(bottomRight, CornerType.BottomRight);

			// Fires only after all four corners are stored, so listeners see a complete set.
			OnRoundingUpdatedInternal();
		}

		private void OnRoundingUpdatedInternal()
		{
			if (this.RoundingUpdatedInternal != null)
				this.RoundingUpdatedInternal.Invoke(new RoundingChangedEventArgs(this.Roundings));
		}

		/// <summary>
		/// Sets or clears the corner's bits, then notifies with the value as given, even when the
		/// mask did not change.
		/// </summary>
		private void OnEnableRounding(CornerType cornerType, bool value)
		{
			if (value)
				this._enabledCorners = this._enabledCorners | cornerType;
			else
				this._enabledCorners = this._enabledCorners & ~cornerType;
			if (this.RoundingEnabledChanged != null)
				this.RoundingEnabledChanged.Invoke(new CornerRoundingHandlerEventArgs(cornerType, value));
		}

		/// <summary>
		/// The roundings are stored first, so a handler that reads Roundings sees the values it is
		/// being told about.
		/// </summary>
		public void RaiseRoundingChanging(CornerType cornerType, RectangleRoundings roundings)
		{
			this._rectangleRoundings = roundings;
			if (this.RoundingChanging != null)
				this.RoundingChanging.Invoke(new RoundingChangedEventArgs(cornerType, roundings));
		}

		public void RaiseRoundingChanged(CornerType cornerType, RectangleRoundings roundings)
		{
			this._rectangleRoundings = roundings;
			if (this.RoundingChanged != null)
				this.RoundingChanged.Invoke(new RoundingChangedEventArgs(cornerType, roundings));
		}

		/// <summary>
		/// True only when every bit of the given value is enabled, so a combined value needs all of
		/// its corners enabled.
		/// </summary>
		public bool IsEnabledRounding(CornerType cornerType)
		{
			return (cornerType & _enabledCorners) == cornerType;
		}
	}

	internal sealed class RoundingChangedEventArgs : EventArgs
	{
		private readonly RectangleRoundings _rectangleRoundings;
		private readonly CornerType _cornerType;

		public RoundingChangedEventArgs(CornerType cornerType, RectangleRoundings roundings)
		{
			_rectangleRoundings = roundings;
			_cornerType = cornerType;
		}

		/// <summary>
		/// Roundings from a recompute are tagged with All rather than with one corner.
		/// </summary>
		public RoundingChangedEventArgs(RectangleRoundings roundings) : this(CornerType.All, roundings)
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
}
