/*
 * Draws and drags the yellow square handles that set a rectangle's corner radii in a smart panel.
 * Each handle sits at its corner's origin, moved inward by the current radius, and its radius is
 * read back as the horizontal distance from that origin. A private behavior picks a handle on a
 * left mouse press and moves it on each mouse move while pushing interim roundings to the
 * controller. It commits them when the button is released over the same handle. The controller
 * reports back through two events: recomputed roundings reposition the handles, and per-corner
 * enable changes show or hide them. The all-corners handle owns four single-corner handles and
 * mirrors the dragged X across the rectangle, so opposite sides move together.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	internal abstract class GrabHandleGlyph : Glyph
	{
		public static readonly Color BackgroundColor = Color.Yellow;
		public static readonly Color BorderColor = Color.Black;
		protected readonly SmartPanelBehaviorService _behaviorService;
		protected readonly RectangleRoundingsController _roundingsController;
		private bool _enabled = true;
		private readonly CornerType _cornerType;

		/// <summary>
		/// With a null service or controller the constructor stops early, so the fields keep their
		/// defaults and no controller events are subscribed; the behavior is still created with
		/// whatever controller was passed.
		/// </summary>
		protected GrabHandleGlyph(SmartPanelBehaviorService behaviorService,
			RectangleRoundingsController roundingsController, CornerType cornerType) : base(new GrabHandleBehavior(roundingsController))
		{
			if (behaviorService == null)
				return;
			if (roundingsController == null)
				return;

			_behaviorService = behaviorService;
			_roundingsController = roundingsController;
			_cornerType = cornerType;
			_roundingsController.RoundingUpdatedInternal +=
				RoundingUpdatedInternal;
			_roundingsController.RoundingEnabledChanged +=
				RoundingEnabledChanged;
		}

		public CornerType CornerType
		{
			get { return _cornerType; }
		}

		public bool Enabled
		{
			get { return _enabled; }
		}

		/// <summary>
		/// Ignores changes aimed at other corners; the all-corners subclass overrides this to route
		/// them to its children instead.
		/// </summary>
		protected virtual void EnableGlyphInternal(CornerType cornerType, bool value)
		{
			if (this.CornerType == cornerType)
			{
				_enabled = value;
			}
		}

		public void SetEnabled(bool value)
		{
			EnableGlyphInternal(this.CornerType, value);
		}

		public abstract void UpdateLocation(Point mouseLocation);

		public abstract void CalulateMouseDelta(Point mouseLocation);

		/// <summary>
		/// Raised after the controller recomputes roundings, for example when the adorner window
		/// resizes; subclasses reposition themselves from the new values.
		/// </summary>
		private void RoundingUpdatedInternal(RoundingChangedEventArgs e)
		{
			if (e == null)
				return;
			UpdateLocationInternal(e.RectangleRoundings);

		}

		private void RoundingEnabledChanged(CornerRoundingHandlerEventArgs e)
		{
			if (e == null)
				return;
			EnableGlyphInternal(e.CornerType, e.Enabled);
		}


		public abstract int Radius { get; }

		protected internal abstract void UpdateLocationInternal(RectangleRoundings roundings);

		private sealed class GrabHandleBehavior : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Behavior
		{
			/// <summary>
			/// The handle being dragged; set on a left press over a handle and cleared only when
			/// the button is released over that same handle.
			/// </summary>
			private GrabHandleGlyph _selectedHandle = null;
			private readonly RectangleRoundingsController _roundingsController;

			public GrabHandleBehavior(RectangleRoundingsController roundingsController)
			{
				_roundingsController = roundingsController;
			}

			/// <summary>
			/// A left press on a handle selects it; a press while a handle is still selected from
			/// an earlier drag recomputes that handle's delta instead.
			/// </summary>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLocation)
			{
				var grabHandle = g as GrabHandleGlyph;

				if (grabHandle != null && button == MouseButtons.Left)
					_selectedHandle = grabHandle;
				if (_selectedHandle != null)
				{
					_selectedHandle.CalulateMouseDelta(mouseLocation);
				}

				return true;
			}

			/// <summary>
			/// Each move shifts the selected handle and passes a fresh copy of the roundings to
			/// RaiseRoundingChanging, which stores it as the controller's current value.
			/// </summary>
			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLocation)
			{
				if (_selectedHandle != null)
				{
					_selectedHandle.UpdateLocation(mouseLocation);
					_roundingsController.
						RaiseRoundingChanging(_selectedHandle.CornerType, _selectedHandle.GetUpdatedRoundings());
				}

				return true;
			}

			/// <summary>
			/// Commits only when released over the selected handle; releasing elsewhere leaves it
			/// selected, so later moves keep dragging it.
			/// </summary>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				if (_selectedHandle != null)
				{
					var glyph = g as GrabHandleGlyph;
					if (glyph != null && glyph == _selectedHandle)
					{
						_roundingsController.RaiseRoundingChanged(_selectedHandle.CornerType,
							_selectedHandle.GetUpdatedRoundings());
						_selectedHandle = null;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Roundings is a struct, so this edits a copy; only this corner changes, or all four when
		/// the corner is All, and nothing reaches the controller until one of its Raise methods
		/// receives the result.
		/// </summary>
		protected virtual RectangleRoundings GetUpdatedRoundings()
		{
			RectangleRoundings roundings = _roundingsController.Roundings;
			roundings.SetRounding(this.Radius, this.CornerType);
			return roundings;
		}
	}

	internal sealed class SingleCornerHandleGlyph : GrabHandleGlyph
	{
		private bool _hide;
		private Point _location;
		private bool _isDisposed = false;
		private int _verticalDelta;
		private int _horizontalDelta;
		private int _leftBound;
		private int _rightBound;
		private int _origin;

		public SingleCornerHandleGlyph(SmartPanelBehaviorService behaviorService,
			RectangleRoundingsController roundingsController, CornerType cornerType) : base(behaviorService, roundingsController, cornerType)
		{

		}

		/// <summary>
		/// Places the handle at the corner origin, shifted inward by that corner's radius, and
		/// limits dragging to half the shorter rectangle side; the all-corners value reads the
		/// top-left radius. Example: a 100 by 60 rectangle gives a range of 30, so a left corner
		/// with origin X 10 and radius 12 sits at X 22 and may move within 10..40, while a right
		/// corner with origin X 110 may move within 80..110.
		/// </summary>
		protected internal override void UpdateLocationInternal(RectangleRoundings roundings)
		{
			var grabPointOrigin = RectangleRoundingsEditorUtils.GetGrabHandleOrigin(this._behaviorService, this.CornerType);
			this._origin = grabPointOrigin.X;

			_location = grabPointOrigin;
			var offset = roundings.GetRounding(this.CornerType == CornerType.All ? CornerType.TopLeft : this.CornerType);

			if (this.CornerType == CornerType.All || this.CornerType == CornerType.TopLeft || this.CornerType == CornerType.BottomLeft)
			{
				_location.X += offset;
			}
			else if (this.CornerType == CornerType.TopRight || this.CornerType == CornerType.BottomRight)
			{
				_location.X -= offset;
			}

			var rectangleGlyphBounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(_behaviorService);

			float maxOffset = Math.Min(rectangleGlyphBounds.Width, rectangleGlyphBounds.Height);
			maxOffset = maxOffset / 2;


			if (this.CornerType == CornerType.All || this.CornerType == CornerType.TopLeft || this.CornerType == CornerType.BottomLeft)
			{
				_leftBound = this._origin;
				_rightBound = (int)(_leftBound + maxOffset);
			}
			else
			{
				_leftBound = (int)(this._origin - maxOffset);
				_rightBound = this._origin;
			}
		}


		/// <summary>
		/// Disabled handles are never hit; inside the 8 by 8 bounds the current cursor is returned,
		/// and the all-corners handle treats any non-null result as a hit.
		/// </summary>
		public override Cursor GetHitTest(Point p)
		{
			if (this.Enabled == false)
				return null;

			if (Bounds.Contains(p))
			{
				return Cursor.Current;
			}

			return null;
		}

		public override void Paint(PaintEventArgs pe)
		{
			if (this.Enabled == false)
				return;

			// Fills and then outlines the same path, so the black border is drawn over the yellow
			// face.
			var rectGlyph = RectangleRoundingsEditorUtils.CreateHandleGlyphBorder(this.Bounds);
			using (Brush brush = new SolidBrush(BackgroundColor))
			{
				pe.Graphics.FillPath(brush, rectGlyph);
			}

			using (Pen pen = new Pen(BorderColor))
			{
				pe.Graphics.DrawPath(pen, rectGlyph);
			}
		}

		public override Control ComponentDesigner
		{
			get { return null; }
		}

		public override System.Drawing.Rectangle Bounds
		{
			get
			{
				return new System.Drawing.Rectangle(_location.X, _location.Y, 8, 8);
			}
		}

		/// <summary>
		/// Positions outside the range are dropped rather than clamped, so a fast move past a bound
		/// leaves the handle at its last in-range X; Y never changes.
		/// </summary>
		public override void UpdateLocation(Point mouseLocation)
		{
			int x = mouseLocation.X + _horizontalDelta;
			if (x > _rightBound)
				return;
			if (x < _leftBound)
				return;

			this._location.X = x;

		}

		/// <summary>
		/// Keeps the grab offset so the handle does not jump to the cursor: a handle at X 20
		/// pressed at X 23 gives -3, and a later mouse X of 33 moves it to 30.
		/// </summary>
		public override void CalulateMouseDelta(Point mouseLocation)
		{
			_horizontalDelta = _location.X - mouseLocation.X;
		}

		/// <summary>
		/// The distance is the same on either side: a left origin of 10 with the handle at 25, or a
		/// right origin of 110 with the handle at 95, both give 15.
		/// </summary>
		public override int Radius
		{
			get
			{
				var bounds = this.Bounds.X;
				int offset = Math.Abs(_origin - bounds);
				return offset;
			}
		}

		public override string ToString()
		{
			return string.Format(RectangleSmartPanel.GrabHandleGlyphRadiusBounds, this.CornerType, this.Radius, this.Bounds);
		}
	}

	internal sealed class AllCornersHandleGlyph : GrabHandleGlyph
	{
		/// <summary>
		/// One child per real corner; the keys also drive corner lookup when enabling is routed.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<CornerType, GrabHandleGlyph> _cornerGlyphs = new System.Collections.Generic.Dictionary<CornerType, GrabHandleGlyph>(4);
		private GrabHandleGlyph _hitGlyph;

		public AllCornersHandleGlyph(SmartPanelBehaviorService behaviorService,
			RectangleRoundingsController roundingsController) : base(behaviorService, roundingsController, CornerType.All)
		{
			_cornerGlyphs.Add(CornerType.TopLeft, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.TopLeft));
			_cornerGlyphs.Add(CornerType.TopRight, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.TopRight));
			_cornerGlyphs.Add(CornerType.BottomLeft, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.BottomLeft));
			_cornerGlyphs.Add(CornerType.BottomRight, new SingleCornerHandleGlyph(behaviorService, roundingsController, CornerType.BottomRight));
		}

		/// <summary>
		/// Children are tried in dictionary order, and the first hit is remembered so
		/// GetMappedMouseLocation knows which side is being dragged; a miss clears it.
		/// </summary>
		public override Cursor GetHitTest(Point p)
		{
			_hitGlyph = null;
			foreach (var glyph in this._cornerGlyphs.Values)
			{
				var result = glyph.GetHitTest(p);
				if (result != null)
				{
					this._hitGlyph = glyph;
					return result;
				}
			}
			return null;

		}

		public override System.Drawing.Rectangle Bounds
		{
			// Reported as the top-left child's area only.
			get { return _cornerGlyphs[CornerType.TopLeft].Bounds; }
		}

		/// <summary>
		/// Each child is clipped to its own bounds, grown by one pixel in width and height, so
		/// painting one handle stays within its own area.
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
		    foreach (var handle in _cornerGlyphs.Values)
			{
				var bounds = handle.Bounds;
				bounds.Width += 1;
				bounds.Height += 1;
				pe.Graphics.SetClip(bounds);
				handle.Paint(pe);
				pe.Graphics.ResetClip();
			}
		}

		public override Control ComponentDesigner
		{
			get { return null; }
		}

		/// <summary>
		/// Left-side children take one X and right-side children take its mirror, so opposite
		/// handles move by matching distances. Point(int) takes X from the low 16 bits of the
		/// value, and the children read only X.
		/// </summary>
		public override void UpdateLocation(Point mouseLocation)
		{
			int leftOffset, rightOffset;
			GetMappedMouseLocation(mouseLocation, out rightOffset, out leftOffset);

			this._cornerGlyphs[CornerType.TopLeft].UpdateLocation(new Point(rightOffset));
			this._cornerGlyphs[CornerType.BottomLeft].UpdateLocation(new Point(rightOffset));
			this._cornerGlyphs[CornerType.TopRight].UpdateLocation(new Point(leftOffset));
			this._cornerGlyphs[CornerType.BottomRight].UpdateLocation(new Point(leftOffset));
		}

		/// <summary>
		/// Mirrors the mouse X across the rectangle: with Left 0 and Right 100, a top-left drag at
		/// X 20 gives rightOffset 20 for the left handles and leftOffset 80 for the right handles.
		/// Despite the names, rightOffset feeds the left handles. When no left child was hit,
		/// including when nothing was hit, the mouse X is treated as a right-side position and
		/// mirrored to the left.
		/// </summary>
		private void GetMappedMouseLocation(Point mouseLocation, out int rightOffset, out int leftOffset)
		{
			rightOffset = mouseLocation.X;
			leftOffset = mouseLocation.X;

			var rectangleGlyphBounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(_behaviorService);
			if (this._hitGlyph == this._cornerGlyphs[CornerType.TopLeft]
				|| this._hitGlyph == this._cornerGlyphs[CornerType.BottomLeft])
			{
				var offset = mouseLocation.X - rectangleGlyphBounds.Left;
				leftOffset = rectangleGlyphBounds.Right - offset;
			}
			else
			{
				var offset = rectangleGlyphBounds.Right - mouseLocation.X;
				rightOffset = rectangleGlyphBounds.Left + offset;
			}
		}

		protected internal override void UpdateLocationInternal(RectangleRoundings roundings)
		{
			foreach (var glyph in this._cornerGlyphs.Values)
			{
				glyph.UpdateLocationInternal(roundings);
			}
		}

		public override void CalulateMouseDelta(Point mouseLocation)
		{
			int leftOffset, rightOffset;
			GetMappedMouseLocation(mouseLocation, out rightOffset, out leftOffset);

			this._cornerGlyphs[CornerType.TopLeft].CalulateMouseDelta(new Point(rightOffset));
			this._cornerGlyphs[CornerType.BottomLeft].CalulateMouseDelta(new Point(rightOffset));
			this._cornerGlyphs[CornerType.TopRight].CalulateMouseDelta(new Point(leftOffset));
			this._cornerGlyphs[CornerType.BottomRight].CalulateMouseDelta(new Point(leftOffset));
		}


		public override int Radius
		{
			get
			{
				return this._cornerGlyphs[CornerType.TopLeft].Radius;
			}
		}

		/// <summary>
		/// Routes to the matching child; All has no key, so it enables or disables nothing here.
		/// </summary>
		protected override void EnableGlyphInternal(CornerType cornerType, bool value)
		{
			GrabHandleGlyph handle;
			if (this._cornerGlyphs.TryGetValue(cornerType, out handle))
			{
				handle.SetEnabled(value);
			}
		}

		/// <summary>
		/// Writes each child's radius to its own corner, so a drag reports all four corners.
		/// </summary>
		protected override RectangleRoundings GetUpdatedRoundings()
		{
			RectangleRoundings roundings = _roundingsController.Roundings;
			foreach (var kv in this._cornerGlyphs)
			{
				roundings.SetRounding(kv.Value.Radius, kv.Key);
			}

			return roundings;
		}
	}
}
