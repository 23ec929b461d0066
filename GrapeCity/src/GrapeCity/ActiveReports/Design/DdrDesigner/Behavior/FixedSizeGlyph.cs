using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// Represents a glyph of fixed size knob
	/// </summary>
	public sealed class FixedSizeGlyph : Glyph
	{
		#region Private Fields

		/// <summary>
		/// Reference to a BehaviorService
		/// </summary>
		private readonly BehaviorService _behaviorService;

		/// <summary>
		/// Reference to a IComponentChangeService
		/// </summary>
		private readonly IComponentChangeService _componentChangeService = null;

		/// <summary>
		/// Reference to a ReportItemDesigner
		/// </summary>
		readonly ReportItemDesigner _designer;

		/// <summary>
		/// Kind of the fixed size glyph behavior
		/// </summary>
		private readonly FixedSizeGlyphBehavior _behavior;

		/// <summary>
		/// Backing field for fixed handles transform
		/// </summary>
		readonly FixedSizeGlyphHandles _fixedSizeHandles;

		/// <summary>
		/// Fixed frame size during working with handles
		/// </summary>
		private static readonly Size GrabHandleSize = new Size(8, 8);

		/// <summary>
		/// Reference to a PropertyDescriptor for FixedSize property
		/// </summary>
		private PropertyDescriptor _fixedSizeProperty;

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets a size of the frame width + handles
		/// </summary>
		public static Size FixedSizeFrameSize
		{
			get
			{
				return GrabHandleSize;
			}
		} //FixedSizeFrameSize

		#endregion

		#region Constructor

		/// <summary>Constructor</summary>
		/// <param name="behaviorService">A behavior service</param>
		/// <param name="designer">A reference to a ReportItemDesigner</param>
		/// <param name="behavior">A behaviour</param>
		public FixedSizeGlyph(BehaviorService behaviorService, ReportItemDesigner designer, FixedSizeGlyphBehavior behavior)
			: base(new FixedSizeGlyphBehavior2())
		{
			_behaviorService = behaviorService;
			_designer = designer;
			_behavior = behavior;
			_fixedSizeHandles = new FixedSizeGlyphHandles(this, designer,
				behavior == FixedSizeGlyphBehavior.AdjustOnlyHeight ? FixedSizeGlyphHandles.GrabHandles.Bottom : FixedSizeGlyphHandles.GrabHandles.All, _behaviorService.ConversionService);
			_componentChangeService = designer.Component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
		}//constructor

		#endregion

		#region Main Glyph Synchronization

		/// <summary>
		/// Gets a value indicating whether the designed report is a fixed page layout report
		/// </summary>
		private bool IsFPL
		{
			get
			{
				return _designer != null && ReportDesignHelpers.IsFplReport(_designer.Component);
			}
		} //IsFPL

		/// <summary>
		/// Updates the rendered fixed size while the main glyph is being resized
		/// </summary>
		/// <param name="widthDelta">A width change of the main glyph</param>
		/// <param name="heightDelta">A height change of the main glyph</param>
		internal void MainGlyphResizing(Length widthDelta, Length heightDelta)
		{
			if (!IsFPL)
				return;

			// Zero deltas mean the main glyph has not changed size yet, so the rendered fixed size
			// is left as it is rather than replaced by the stored value.
			if (ReportDesignHelpers.ApproxEquals(widthDelta, Length.Zero) && ReportDesignHelpers.ApproxEquals(heightDelta, Length.Zero))
				return;

			var fixedSize = FixedSize;
			// The rendered size runs against the main glyph: growing the item by 1in shrinks a 3in
			// fixed width to 2in. With the Left behavior the width is always zero, because only
			// the bottom handle exists.
			RenderingFixedSize = new DesignSize(
				_behavior == FixedSizeGlyphBehavior.AdjustOnlyHeight ? Length.Zero : fixedSize.Width - widthDelta,
				fixedSize.Height - heightDelta);
		} //MainGlyphResizing

		/// <summary>
		/// Adjusts the fixed size before the main glyph is resized
		/// </summary>
		/// <param name="widthDelta">A width change of the main glyph</param>
		/// <param name="heightDelta">A height change of the main glyph</param>
		internal void MainGlyphUpdateBeforeResize(Length widthDelta, Length heightDelta)
		{
			if (!IsFPL)
				return;

			// The stored size is normalized against the item's current size first, so any
			// dimension that no longer exceeds the item counts as zero and is not shifted below.
			var fixedSize = UpdateFixedSize(FixedSize, Length.Zero, Length.Zero);
			// A dimension that is zero (or less) stays zero; only a real fixed dimension is
			// shifted by the opposite of the delta. Example: fixed height 4in, item grows by 1in,
			// giving 3in.
			var newSize = new DesignSize(
				_behavior == FixedSizeGlyphBehavior.AdjustOnlyHeight || ReportDesignHelpers.ApproxLessOrEquals(fixedSize.Width, Length.Zero)
					? Length.Zero
					: fixedSize.Width - widthDelta,
				ReportDesignHelpers.ApproxLessOrEquals(fixedSize.Height, Length.Zero)
					? Length.Zero
					: fixedSize.Height - heightDelta);

			// A width or height counts as shrunk only when the new value is below the normalized
			// one. Equal or grown values leave the stored property alone.
			bool widthShrunk = ReportDesignHelpers.ApproxLess(newSize.Width, fixedSize.Width);
			bool heightShrunk = ReportDesignHelpers.ApproxLess(newSize.Height, fixedSize.Height);

			if (widthShrunk && heightShrunk)
			{
				// Each branch passes the deltas only for the dimensions that shrank, so
				// UpdateFixedSize compares each one against the item size it will have after the
				// resize.
				newSize = UpdateFixedSize(newSize, widthDelta, heightDelta);
			}
			else if (widthShrunk)
			{
				// Only the width changes here; the height keeps its normalized value and is
				// checked with a zero delta.
				newSize = UpdateFixedSize(new DesignSize(newSize.Width, fixedSize.Height), widthDelta, Length.Zero);
			}
			else if (heightShrunk)
			{
				newSize = UpdateFixedSize(new DesignSize(fixedSize.Width, newSize.Height), Length.Zero, heightDelta);
			}
			else
			{
				// Nothing shrank, so the property is not written and no change notification is
				// raised. Only the preview picks up the normalized size.
				RenderingFixedSize = fixedSize;
				return;
			}

			// The property is written before the item resize is committed, so a fixed size that
			// would fall inside the new item size is already cleared to zero.
			MainGlyphUpdateImpl(newSize);
			RenderingFixedSize = newSize;
		} //MainGlyphUpdateBeforeResize

		/// <summary>
		/// Commits the fixed size after the main glyph has been resized
		/// </summary>
		/// <param name="widthDelta">A width change of the main glyph</param>
		/// <param name="heightDelta">A height change of the main glyph</param>
		internal void MainGlyphUpdate(Length widthDelta, Length heightDelta)
		{
			if (!IsFPL)
				return;

			// This requires a rendered size from an earlier MainGlyphResizing or
			// MainGlyphUpdateBeforeResize call; if none exists, .Value throws. The preview is
			// cleared before the commit so later painting reads the stored property.
			var renderingSize = RenderingFixedSize.Value;
			RenderingFixedSize = null;

			var newSize = new DesignSize(
				_behavior == FixedSizeGlyphBehavior.AdjustOnlyHeight || ReportDesignHelpers.ApproxLessOrEquals(renderingSize.Width, Length.Zero)
					? Length.Zero
					: renderingSize.Width,
				ReportDesignHelpers.ApproxLessOrEquals(renderingSize.Height, Length.Zero)
					? Length.Zero
					: renderingSize.Height);

			// When the item got smaller (negative delta), the fixed width grows back by the same
			// amount. Example: a 2in preview with widthDelta of -0.5in commits as 2.5in. A zero
			// width is never restored this way.
			if (ReportDesignHelpers.ApproxGreater(newSize.Width, Length.Zero) && ReportDesignHelpers.ApproxLess(widthDelta, Length.Zero))
				newSize = new DesignSize(newSize.Width - widthDelta, newSize.Height);

			if (ReportDesignHelpers.ApproxGreater(newSize.Height, Length.Zero) && ReportDesignHelpers.ApproxLess(heightDelta, Length.Zero))
				newSize = new DesignSize(newSize.Width, newSize.Height - heightDelta);

			// The final normalization zeroes any dimension the resized item now covers, so the
			// stored fixed size only keeps dimensions larger than the item.
			MainGlyphUpdateImpl(UpdateFixedSize(newSize, Length.Zero, Length.Zero));
		} //MainGlyphUpdate

		/// <summary>
		/// Sets a new value of FixedSize property with undo/redo support
		/// </summary>
		/// <param name="newSize">A new fixed size</param>
		private void MainGlyphUpdateImpl(DesignSize newSize)
		{
			// If the designer has no FixedSize shadow property, nothing is written and no change
			// is reported.
			if (FixedSizeProperty == null)
				return;

			var oldSize = FixedSize;
			// The old value is read before SetValue so the change notification carries the correct
			// before/after pair for undo.
			FixedSizeProperty.SetValue(_designer, newSize);
			if (_componentChangeService != null)
				_componentChangeService.OnComponentChanged(_designer.Component, FixedSizeProperty, oldSize, newSize);
		} //MainGlyphUpdateImpl

		/// <summary>
		/// Resets the dimensions of the fixed size that do not exceed the component size
		/// </summary>
		/// <param name="size">A fixed size</param>
		/// <param name="widthDelta">A width change of the component</param>
		/// <param name="heightDelta">A height change of the component</param>
		/// <returns>Updated fixed size</returns>
		private DesignSize UpdateFixedSize(DesignSize size, Length widthDelta, Length heightDelta)
		{
			// Comparisons use the item size minus the pending delta, i.e. the size the item will
			// have. A fixed dimension that is not larger than that size is reset to zero, which
			// means "no fixed size in this direction".
			if (ReportDesignHelpers.ApproxGreaterOrEquals(_designer.ComponentWidth - widthDelta, size.Width))
				size = new DesignSize(_designer.DesignerCultureService.ZeroLength, size.Height);

			if (ReportDesignHelpers.ApproxGreaterOrEquals(_designer.ComponentHeight - heightDelta, size.Height))
				size = new DesignSize(size.Width, _designer.DesignerCultureService.ZeroLength);

			return size;
		} //UpdateFixedSize

		/// <summary>
		/// Discards the rendered fixed size
		/// </summary>
		internal void MainGlyphReset()
		{
			if (!IsFPL)
				return;

			RenderingFixedSize = null;
		} //MainGlyphReset

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets a glyph bounding rectangle
		/// </summary>
		public override Rectangle Bounds
		{
			get
			{
				var baseGlyphBounds = ControlBounds;

				if (!IsFPL)
					return baseGlyphBounds;

				Size frameSize = GetFixedSize();
				Size controlGlyphSize = ControlBodyGlyph.GrabHandleSize;

				// The bounds must cover whichever is larger, the fixed frame or the item plus its
				// own grab handles, plus room for this glyph's 8x8 handles, which sit one handle
				// size beyond the frame. Otherwise handles outside the area would be neither
				// hit-tested nor repainted.
				if (frameSize.Height > baseGlyphBounds.Height + controlGlyphSize.Height)
					frameSize.Height += GrabHandleSize.Height;
				else
					frameSize.Height = baseGlyphBounds.Height + controlGlyphSize.Height + GrabHandleSize.Height;

				if (frameSize.Width > baseGlyphBounds.Width + controlGlyphSize.Width)
					frameSize.Width += GrabHandleSize.Width;
				else
					frameSize.Width = baseGlyphBounds.Width + controlGlyphSize.Width + GrabHandleSize.Width;

				return new Rectangle(baseGlyphBounds.Location, frameSize + GrabHandleSize);
			}
		} //Bounds

		/// <summary>
		/// Gets a control bounding rectangle
		/// </summary>
		protected internal override Rectangle ControlBounds
		{
			get
			{
				// An item with no parent has no position on the surface, so the result is an empty
				// rectangle.
				if (_designer == null || _designer.Parent == null)
					return new Rectangle();

				// Without a behavior service the designer's own bounds are returned, not
				// adorner-window coordinates.
				if (_behaviorService == null)
					return _designer.Bounds;

				return _behaviorService.ControlRectInAdornerWindow(_designer);
			}
		} //ControlBounds
		
		private PropertyDescriptor FixedSizeProperty
		{
			// The descriptor is looked up once and cached. A null lookup is retried on the next
			// access.
			get { return _fixedSizeProperty ?? (_fixedSizeProperty = _designer.ShadowProperties["FixedSize"]); }
		} //FixedSizeProperty

		internal DesignSize FixedSize
		{
			get
			{
				if (FixedSizeProperty != null)
				{
					// If the property holds null, Empty is returned, so callers never see null.
					var value = FixedSizeProperty.GetValue(_designer);
					if (value != null)
						return (DesignSize) value;
				}

				return DesignSize.Empty;
			}
		} //FixedSize

		/// <summary>
		/// Gets or sets a back field of the fixed size that represents the current size of object during resizing
		/// </summary>
		private DesignSize? RenderingFixedSize { get; set; }

		/// <summary>
		/// Renders fixed size frame
		/// </summary>
		public void RenderFixedSizeFrame(Graphics graphics)
		{
			if (!IsFPL || !ReportDesignHelpers.IsFixedSizeApplicable(this.Component as ReportItem))
				return;
			
			ReportDesignHelpers.RenderFixedSizeFrame(graphics, ControlBounds, GetFixedSizeBounds(),
				ReportComponentDesigner.ComponentBorders.DefaultColor);
		} //RenderFixedSizeFrame

		/// <summary>
		/// Gets a size to which object should be resized in control bounds 
		/// </summary>
		/// <returns>Size to which object should be resized in control bounds in device points</returns>
		public Rectangle GetFixedSizeBounds()
		{
			if (!IsFPL || !ReportDesignHelpers.IsFixedSizeApplicable(this.Component as ReportItem))
				return ControlBounds;

			// While a drag or item resize is in progress the preview size wins over the stored
			// property, so the frame follows the mouse.
			return ReportDesignHelpers.GetFixedSizeBounds(RenderingFixedSize ?? FixedSize, ControlBounds, _designer.ConversionService);
		} //GetFixedSizeBounds

		/// <summary>
		/// Gets a fixed size that is set to FixedSize property
		/// </summary>
		/// <returns></returns>
		private Size GetFixedSize()
		{
			return GetFixedSizeBounds().Size;
		} //GetFixedSize

		/// <summary>
		/// Gets a fixed size bounds as twips recrangle
		/// </summary>
		/// <returns>A fixed size bounds as twips recrangle</returns>
		private RectangleF GetFixedSizeBoundsAsTwips()
		{
			if (_designer == null)
				return new RectangleF();

			SizeF offset = _designer.GetReportOffset();
			// During a handle drag, the size captured at mouse down is used, so snapping and the
			// moving points are measured from the drag's starting frame rather than the live
			// preview.
			var fixedSize = Behavior.FixedSize ?? FixedSize;

			// The fixed size's top left corner is the item's top left corner plus the report
			// offset, in twips. Only the size comes from the fixed size.
			return new RectangleF(
				_designer.ComponentLeft.ToTwips() + offset.Width, 
				_designer.ComponentTop.ToTwips() + offset.Height, 
				((Length)fixedSize.Width).ToTwips(), 
				((Length)fixedSize.Height).ToTwips());
		} //GetFixedSizeBoundsAsTwips

		#endregion

		#region Overrides

		/// <summary>
		/// Paints a glyph
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
			if (!IsFPL)
				return;

			_fixedSizeHandles.Draw(pe.Graphics);
		} //Paint

		/// <summary>
		/// Gets a reference to the ReportComponentDesigner
		/// </summary>
		public override Control ComponentDesigner
		{
			get
			{
				return _designer;
			}
		} //ComponentDesigner

		/// <summary>
		/// Gets a reference to a report component
		/// </summary>
		public override IComponent Component
		{
			get
			{
				if (_designer == null)
					return null;
				return _designer.Component;
			}
		} //Component



		/// <summary>
		/// Gets the cursor for the appropriate hit testing location.
		/// </summary>
		/// <param name="point">A point in device coordinates</param>
		/// <returns>Cursor</returns>
		public override Cursor GetHitTest(Point point)
		{
			if (!IsFPL)
				return null;

			Cursor retValue = null;
			if (_designer.IsComponentSelected)
			{
				//  multiple selection: resizing of a multiple selection is possible, but it is not effecting the children
				if (_designer.SelectionService.SelectionCount == 1)
				{
					switch (_fixedSizeHandles.HitTest(point))
					{
						case FixedSizeGlyphHandles.HitResult.GrabHandleBottom:
							retValue = Cursors.SizeNS;
							break;
						case FixedSizeGlyphHandles.HitResult.GrabHandleRight:
							retValue = Cursors.SizeWE;
							break;
						case FixedSizeGlyphHandles.HitResult.GrabHandleBottomRight:
							retValue = Cursors.SizeNWSE;
							break;
					}
				}
			}

			return retValue;
		} //GetHitTest

		/// <summary>
		/// Identifies the location on the fixed size glyph where the click occurred.
		/// </summary>
		/// <param name="point">A point which is used to identify the hit test location.</param>
		/// <returns>A value that represents the location on the glyph where the click occurred.</returns>
		internal override HitTestPoints GetHitTestPoints(Point point)
		{
			if (!IsFPL)
				return HitTestPoints.HitNull;

			switch (_fixedSizeHandles.HitTest(point))
			{
				case FixedSizeGlyphHandles.HitResult.GrabHandleRight:
					return HitTestPoints.HitRight;
				case FixedSizeGlyphHandles.HitResult.GrabHandleBottom:
					return HitTestPoints.HitBottom;
				case FixedSizeGlyphHandles.HitResult.GrabHandleBottomRight:
					return HitTestPoints.HitLowerRight;
			}
			return HitTestPoints.HitNull;
		} //GetHitTestPoints

		/// <summary>
		/// Gets a reference of the BehaviorService for the ActiveReports Designer
		/// </summary>
		private BehaviorService BehaviorService
		{
			get
			{
				return _behaviorService;
			}
		} //BehaviorService

		/// <summary>
		/// Gets a reference to the FixedSizeGlyphBehavior2 of a glyph.
		/// </summary>
		private new FixedSizeGlyphBehavior2 Behavior
		{
			get
			{
				return base.Behavior as FixedSizeGlyphBehavior2;
			}
		} //Behavior

		private IComponentChangeService ComponentChangeService
		{
			get
			{
				return _componentChangeService;
			}
		} //ComponentChangeService

		/// <summary>
		/// Returns the points that correspond to a single glyph edge during a drag 
		/// CAUTION: Points are generated in that order to full working (there are indexes in method that are used in code)
		/// </summary>
		/// <param name="hitTestPoint">Provides Point where a click occured</param>
		/// <returns>Enumeration of points in twips</returns>
		internal override IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hitTestPoint)
		{
			return GetMovingPoints(hitTestPoint, GetFixedSizeBoundsAsTwips());
		} //GetMovingPoints

		/// <summary>
		/// Gets the fixed lines points
		/// </summary>
		/// <returns>Enumerable of points in twips</returns>
		internal override IEnumerable<SnapPoint2> GetFixedPoints()
		{
			return GetFixedPoints(GetFixedSizeBoundsAsTwips());
		} //GetFixedPoints

		/// <summary>
		/// Gets the initial position where user clocks on a dimention helper corresponding to the edge in twips
		/// </summary>
		/// <param name="hitTestPoint">Provides Point where a click occured</param>
		/// <returns>Point in twips</returns>
		internal override PointF GetMovingPoint(HitTestPoints hitTestPoint)
		{
			var rectangle = GetFixedSizeBoundsAsTwips();
			var retValue = rectangle.Location;
			switch (hitTestPoint)
			{
				case HitTestPoints.HitRight:
					retValue.X += rectangle.Width;
					break;
				case HitTestPoints.HitBottom:
					retValue.Y += rectangle.Height;
					break;
				case HitTestPoints.HitLowerRight:
					retValue.X += rectangle.Width;
					retValue.Y += rectangle.Height;
					break;
				default:
					// Only the right, bottom and lower-right edges can be dragged; any other hit
					// point is invalid here.
					throw new InvalidEnumArgumentException("hitTestPoints");
			}
			return retValue;
		} //GetMovingPoint

		#endregion

		#region Embedded Classes

		/// <summary>
		/// Helper class for fixed handles transform
		/// </summary>
		class FixedSizeGlyphHandles
		{
			#region Public Enums

			/// <summary>
			/// The Grab Handles Enumberator
			/// </summary>
			[Flags]
			public enum GrabHandles
			{
				Right = 1 << 0,
				Bottom = 1 << 1,
				BottomRight = 1 << 2,
				All = Right | Bottom | BottomRight,
			}

			/// <summary>
			/// The Resize HitResult Type
			/// </summary>
			public enum HitResult
			{
				Nothing,
				GrabHandleRight,
				GrabHandleBottom,
				GrabHandleBottomRight
			}

			#endregion

			#region Private Fields

			/// <summary>
			/// Reference to a fixed size glyph that is parent for this glyph
			/// </summary>
			private readonly FixedSizeGlyph _fixedSizeGlyph;

			/// <summary>
			/// Reference to a ReportItemDesigner
			/// </summary>
			private readonly ReportItemDesigner _designer;

			/// <summary>
			/// Fixed size grab handle of the frame
			/// </summary>
			private readonly GrabHandles _grabHandles;

			/// <summary>
			/// Reference to a ConversionService
			/// </summary>
			private readonly ConversionService _conversionService;

			/// <summary>
			/// Result of a hit test for a right side
			/// </summary>
			private Rectangle? _grabRight;

			/// <summary>
			/// Result of a hit test for a bottom side
			/// </summary>
			private Rectangle? _grabBottom;

			/// <summary>
			/// Result of a hit test for a bottom right corner
			/// </summary>
			private Rectangle? _grabBottomRight;

			#endregion

			#region Constructors

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="fixedSizeGlyph">A FixedSizeGlyph</param>
			/// <param name="designer">A ReoprtItemDesigner</param>
			/// <param name="grabHandles">A fixed size grab handle</param>
			/// <param name="conversionService">A Conversion sevice</param>
			public FixedSizeGlyphHandles(FixedSizeGlyph fixedSizeGlyph, ReportItemDesigner designer, GrabHandles grabHandles, ConversionService conversionService)
			{
				_fixedSizeGlyph = fixedSizeGlyph;
				_designer = designer;
				_grabHandles = grabHandles;
				_conversionService = conversionService;
			}

			#endregion

			#region Public Methods

			/// <summary>
			///  Draws the handles for  Fixed Size Knob
			/// </summary>
			/// <param name="graphics">A Graphics</param>
			public void Draw(Graphics graphics)
			{
				if (!_fixedSizeGlyph.IsFPL)
					return;

				// Handles are hidden for an item the control behavior cannot move, and for items
				// where a fixed size does not apply.
				if (ControlIsBound || !ReportDesignHelpers.IsFixedSizeApplicable(_designer.ReportItem))
					return;

				CalculateGeometry();

				if (_grabRight != null)
				{
					DrawGrabHandle(graphics, _grabRight.Value);
				}
				if (_grabBottomRight != null)
				{
					DrawGrabHandle(graphics, _grabBottomRight.Value);
				}
				if (_grabBottom != null)
				{
					DrawGrabHandle(graphics, _grabBottom.Value);
				}
			} //Draw

			/// <summary>
			/// Draws a fixed size grab handle
			/// </summary>
			/// <param name="graphics">A Graphics</param>
			/// <param name="rect">A grab handle to draw</param>
			private static void DrawGrabHandle(Graphics graphics, Rectangle rect)
			{
				// The ellipse is shrunk by one pixel so its outline stays inside the handle
				// rectangle that is used for hit testing.
				rect.Width -= 1;
				rect.Height -= 1;
				graphics.FillEllipse(Brushes.Gray, rect);
				graphics.DrawEllipse(Pens.Black, rect);
			}//DrawGrabHandle

			/// <summary>
			/// Calculates the handles  geometry
			/// </summary>
			private void CalculateGeometry()
			{
				if (ControlIsBound)
					return;

				Size frameSize = _fixedSizeGlyph.GetFixedSize();
				// During a drag or item resize the handles follow the preview size, converted to
				// display units, not the stored size.
				if (_fixedSizeGlyph.RenderingFixedSize.HasValue)
				{
					var size = _fixedSizeGlyph.RenderingFixedSize.Value;
					frameSize = new Size(_conversionService.ToDisplayWidth(size.Width), _conversionService.ToDisplayHeight(size.Height));
				}

				var rect = _fixedSizeGlyph.ClipBounds;
				// The handle positions are measured from the frame extended by one handle size.
				// Right handles sit at rect.Right and bottom handles at rect.Bottom, just outside
				// the frame.
				rect.Size = frameSize + GrabHandleSize;

				if ((_grabHandles & GrabHandles.Right) == GrabHandles.Right)
				{
					_grabRight = new Rectangle(
						rect.Right, 
						rect.Top + (frameSize.Height - FixedSizeGlyph.GrabHandleSize.Height) / 2,
						FixedSizeGlyph.GrabHandleSize.Width,
						FixedSizeGlyph.GrabHandleSize.Height);
				}

				if ((_grabHandles & GrabHandles.Bottom) == GrabHandles.Bottom)
				{
					_grabBottom = new Rectangle(rect.Left + (frameSize.Width - FixedSizeGlyph.GrabHandleSize.Width) / 2,
						rect.Bottom,
						FixedSizeGlyph.GrabHandleSize.Width,
						FixedSizeGlyph.GrabHandleSize.Height);
				}

				if ((_grabHandles & GrabHandles.BottomRight) == GrabHandles.BottomRight)
				{
					_grabBottomRight = new Rectangle(rect.Right, rect.Bottom,
						FixedSizeGlyph.GrabHandleSize.Width,
						FixedSizeGlyph.GrabHandleSize.Height);
				}
			}//CalculateGeometry

			/// <summary>
			/// Hit testing for a fixed size glyph handle
			/// </summary>
			/// <param name="point">A point to check in device coordinates</param>
			/// <returns>Result of a hit test</returns>
			public HitResult HitTest(Point point)
			{
				if (!_fixedSizeGlyph.IsFPL)
					return HitResult.Nothing;

				if (ControlIsBound || !ReportDesignHelpers.IsFixedSizeApplicable(_designer.ReportItem))
					return HitResult.Nothing;

				CalculateGeometry();

				// The checks run right, bottom, then corner, and the first match wins. If
				// rectangles overlap, the edge handles take priority over the corner.
				if (_grabRight != null)
				{
					if (_grabRight.Value.Contains(point))
						return HitResult.GrabHandleRight;
				}
				if (_grabBottom != null)
				{
					if (_grabBottom.Value.Contains(point))
						return HitResult.GrabHandleBottom;
				}
				if (_grabBottomRight != null)
				{
					if (_grabBottomRight.Value.Contains(point))
						return HitResult.GrabHandleBottomRight;
				}

				return HitResult.Nothing;
			}//HitTest

			#endregion

			#region Private Properties

			/// <summary>
			/// Gets a control is bound state
			/// </summary>
			private bool ControlIsBound
			{
				get
				{
					// With no control glyph or behavior the item is treated as bound, so no
					// handles are drawn or hit.
					Glyph controlGlyph = _designer.ControlGlyph;
					if (controlGlyph != null)
						if (controlGlyph.Behavior != null)
							return !controlGlyph.Behavior.CanMoveGlyph(controlGlyph);
					return true;
				}
			} //ControlIsBound

			#endregion

		} //FixedSizeGlyphHandles

		/// <summary>
		/// Provides methods to manage fixed size behavior.
		/// </summary>
		class FixedSizeGlyphBehavior2 : DefaultControlBehavior
		{
			#region Private Fields

			private Size _fixedSize;
			private HitTestPoints _hitTestPoints;
			internal DesignSize? FixedSize;

			#endregion

			#region DefaultControlBehavior Methods

			/// <summary>
			/// Called when a mouse button is pressed down.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior.</param>
			/// <param name="button">Which mouse button was pressed (left, right, middle).</param>
			/// <param name="pt">The current mouse location.</param>
			/// <returns>A value indicating whether to continue processing this message (false), 
			/// or if no other processing should occur (true).</returns>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point pt)
			{
				var glyph = g as FixedSizeGlyph;
				if (glyph == null || glyph.ComponentDesigner == null)
					return false;

				if (!glyph.IsFPL)
					return false;

				_hitTestPoints = glyph.GetHitTestPoints(pt);
				// Only a left-button press on a handle starts a drag. It records the stored size
				// as the starting frame and the display size as the baseline for deltas. Returning
				// true stops other behaviors from handling any press on this glyph.
				if (button == MouseButtons.Left && _hitTestPoints != HitTestPoints.HitNull)
				{
					AddDimensionHelperForFixedSize(glyph);
					FixedSize = glyph.FixedSize;
					_fixedSize = glyph.GetFixedSize();
				}

				return true;
			} //OnMouseDown

			/// <summary>
			/// Called when the mouse button is released.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior.</param>
			/// <param name="button">Button being released (left, right, middle).</param>
			/// <returns>A value indicating whether to continue processing this message (false), 
			/// or if no other processing should occur (true).</returns>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				var fixedSizeGlyph = g as FixedSizeGlyph;
				if (fixedSizeGlyph == null || fixedSizeGlyph.ComponentDesigner == null)
					return false;

				if (!fixedSizeGlyph.IsFPL)
					return false;

				if (TrackingInfo.TrackSize)
				{
					// The dragged shadows are cleared before committing or reverting, so no stale
					// outline stays on screen.
					ClearDraggedGlyphs(fixedSizeGlyph);
					if (button == MouseButtons.Left)
						ResizeComponentFixedSize(fixedSizeGlyph);
					else
						RevertComponentDesignerFixedSize(fixedSizeGlyph);
				}

				// The drag's starting size is cleared on every release, so
				// GetFixedSizeBoundsAsTwips falls back to the stored property.
				FixedSize = null;
				TrackingInfo = new MouseTrackingInfo();
				return false; // Continue processing message
			} //OnMouseUp

			/// <summary>
			/// Called when a mouse is moved.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior.</param>
			/// <param name="button">Buttons pressed during the move, if any.</param>
			/// <param name="pt">Point in CLIENT coordinates where the mouse is located.</param>
			/// <returns>A value indicating whether to continue processing this message (false), 
			/// or if no other processing should occur (true).</returns>
			public override bool OnMouseMove(Glyph g, MouseButtons button, Point pt)
			{
				var glyph = g as FixedSizeGlyph;
				if (glyph == null || glyph.ComponentDesigner == null)
					return false;

				if (!glyph.IsFPL)
					return false;

				// Moves with no change in position are ignored, so the constrained delta is not
				// applied again for the same point.
				if (TrackingInfo.TrackSize && TrackingInfo.LastLocation != pt)
				{
					ClearShadows(glyph.Component, false);

					var returnVal = ResizeComponentDesignerFixedSize(glyph);
			
					// The shadow is drawn after the preview update, so it matches the new rendered
					// size.
					TrackingInfo.LastLocation = pt;
					glyph.DrawShadow(glyph.GetFixedSizeBounds());

					return returnVal;
				}

				return false; // Continue processing message
			} //OnMouseMove

			/// <summary>
			/// Handles the MouseCapture event
			/// </summary>
			/// <param name="g">The glyph associated with the behavior.</param>
			/// <param name="tracker">Size and move event arguments.</param>
			internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs tracker)
			{
				var glyph = g as FixedSizeGlyph;
				if (glyph != null)
				{
					if (!glyph.IsFPL)
						return;
				}

				// Tracking is recorded for any glyph except a FixedSizeGlyph on a non-FPL report.
				TrackingInfo = new MouseTrackingInfo(g, tracker);
			} //OnMouseSizeCapture

			/// <summary>
			/// Called when control loses mouse capture.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior.</param>
			/// <param name="e">Event arguments for capture change.</param>
			public override void OnLoseCapture(Glyph g, EventArgs e)
			{
				var glyph = g as FixedSizeGlyph;
				if (glyph != null)
				{
					if (!glyph.IsFPL)
						return;
				}

				// Losing capture during a drag always discards the preview; nothing is committed.
				if (TrackingInfo.TrackSize)
				{
					RevertComponentDesignerFixedSize(g as FixedSizeGlyph);
				}
				FixedSize = null;
				TrackingInfo = new MouseTrackingInfo();
			} //OnLoseCapture

			/// <summary>
			/// Called when a drag and drop operation is entering the bounds of the control.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="e">Event arguments</param>
			public override void OnDragEnter(Glyph g, DragEventArgs e)
			{
				// Continue processing message					
			} //OnDragEnter

			/// <summary>
			/// Called when a drag and drop operation is moving over the control.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="e">Event arguments</param>
			public override void OnDragOver(Glyph g, DragEventArgs e)
			{
				// Drops onto the fixed size glyph are refused.
				if (e != null)
					e.Effect = DragDropEffects.None;
				// Continue processing message
			} //OnDragOver

			/// <summary>
			/// Called when a drag and drop operation is leaving the bounds of the control.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="e">An empty EventArgs object</param>
			public override void OnDragLeave(Glyph g, EventArgs e)
			{
				// Continue processing message
			} //OnDragLeave

			/// <summary>
			/// Called when a drag and drop operation results in a drop on the control.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="e">Event arguments</param>
			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				//Continue processing message
			} //OnDragDrop

			/// <summary>
			/// Called when a drag and drop operation requires visual feedback from the source.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="e">GiveFeedbackEventArgs</param>
			public override void OnGiveFeedback(Glyph g, GiveFeedbackEventArgs e)
			{
			} //OnGiveFeedback

			/// <summary>
			/// Called when a drop message comes in.
			/// </summary>
			/// <param name="g">The glyph associated with the behavior</param>
			/// <param name="drgEvent">Event arguments</param>
			/// <returns>true</returns>
			public override bool OnFieldSelected(Glyph g, IDataObject drgEvent)
			{
				return true; // Processing has been passed to us, so stop
			} //OnFieldSelected

			#endregion

			#region Private Methods

			/// <summary>
			/// Resizes designer and control
			/// </summary>
			/// <param name="fixedSizeGlyph">A FixedSizeGlyph</param>
			private bool ResizeComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return false;

				if (!fixedSizeGlyph.IsFPL)
					return false;

				if (!TrackingInfo.TrackSize)
					return false;

				ClearDecorationLayer(fixedSizeGlyph.Component);

				var designer = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
				if (designer == null)
					return false;

				var conversionService = ReportDesignHelpers.GetService<ConversionService>(fixedSizeGlyph.Component.Site, "Unable to retrieve ConversionService");
				var geometryLayer = ReportDesignHelpers.GetService<DesignSurfaceConstraintsService>(fixedSizeGlyph.Component.Site, "Unable to retrieve SizeMoveLayer");
				// The delta comes from the constraint service, so snapping and surface limits
				// apply. It is added to the size captured at mouse down, not to the last preview.
				Size locationdelta = conversionService.ToDisplaySize(geometryLayer.ConstrainedDelta);
				var size = _fixedSize + locationdelta;
				if (_fixedSize != size)
				{
					// The previous frame is read before the preview changes, so the repaint area
					// covers both the old and the new frame.
					var beforeSize = fixedSizeGlyph.RenderingFixedSize ?? fixedSizeGlyph.FixedSize;

					var sizeF = conversionService.ToDesignTwips(size);
					var realSize = new DesignSize(Length.FromTwips(sizeF.Width, conversionService.DefaultLengthUnit),
						Length.FromTwips(sizeF.Height, conversionService.DefaultLengthUnit));

					// The preview is kept within the designer's minimum and maximum size.
					fixedSizeGlyph.RenderingFixedSize = designer.RestrictToMinMaxSize(realSize);

					//Redraw
					var rect = fixedSizeGlyph.ClipBounds;

					rect = Rectangle.Union(rect, new Rectangle(rect.Location,
						conversionService.ToDisplaySize(beforeSize.Width, beforeSize.Height)));

					// Two handle sizes are added, enough to cover the frame's handles and the
					// handles the item draws at the frame's edge.
					rect = new Rectangle(rect.Location, rect.Size + FixedSizeGlyph.GrabHandleSize +
						FixedSizeGlyph.GrabHandleSize);

					fixedSizeGlyph.BehaviorService.Invalidate(rect);
				}

				AddDimensionHelperForFixedSize(fixedSizeGlyph);

				// True only when the pointer actually changed the size, so a move that does not
				// resize lets other behaviors process the message.
				return _fixedSize != size;
			} //ResizeComponentDesignerFixedSize

			/// <summary>
			/// Resets designer size
			/// </summary>
			/// <param name="fixedSizeGlyph">A FixedSizeGlyph</param>
			private void RevertComponentDesignerFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;

				if (!fixedSizeGlyph.IsFPL)
					return;

				var designer = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;

				if (designer != null && fixedSizeGlyph.RenderingFixedSize != null)
				{
					fixedSizeGlyph.RenderingFixedSize = null;
					fixedSizeGlyph.BehaviorService.Invalidate();
				}
			} //RevertComponentDesignerFixedSize

			/// <summary>
			/// Resizes designer 
			/// </summary>
			/// <param name="fixedSizeGlyph">A FixedSizeGlyph</param>
			private void ResizeComponentFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;

				if (!fixedSizeGlyph.IsFPL)
					return;

				var designer = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
				// A commit needs both a preview and a size captured at mouse down; without them
				// only the preview is cleared.
				if (designer != null && fixedSizeGlyph.RenderingFixedSize != null && FixedSize != null && fixedSizeGlyph.FixedSizeProperty != null)
				{
					var rsize = fixedSizeGlyph.RenderingFixedSize.Value;
					var conversionService = ReportDesignHelpers.GetService<ConversionService>(fixedSizeGlyph.Component.Site,
						"Unable to retrieve ConversionService"); 
					var conversion = conversionService;

					// The preview is rounded to whole display pixels in each dimension's original
					// unit before it is stored, so the value saved matches what was shown.
					var length = conversion.XToRoundedDesignLength(conversion.ToDisplayWidth(rsize.Width), rsize.Width.OriginalUnit);
					var width = conversion.YToRoundedDesignLength(conversion.ToDisplayHeight(rsize.Height), rsize.Height.OriginalUnit);
					var newValue = new DesignSize(length, width);
					
					//Set property fore undo/redo functionality support
					var oldValue = FixedSize;
					fixedSizeGlyph.FixedSizeProperty.SetValue(designer, newValue);
					if (fixedSizeGlyph.ComponentChangeService != null)
						fixedSizeGlyph.ComponentChangeService.OnComponentChanged(designer.Component, fixedSizeGlyph.FixedSizeProperty, oldValue, newValue);
				}
				// The preview is always cleared, even when nothing was committed.
				fixedSizeGlyph.RenderingFixedSize = null;
			} //ResizeComponentFixedSize

			/// <summary>
			/// Adds a dimension helper for fixed size edges
			/// </summary>
			/// <param name="fixedSizeGlyph">A fixed size glyph</param>
			private void AddDimensionHelperForFixedSize(FixedSizeGlyph fixedSizeGlyph)
			{
				if (fixedSizeGlyph == null || fixedSizeGlyph.Component == null || fixedSizeGlyph.Component.Site == null)
					return;

				// The controller is made sure to exist first, so AddDimensionHelper has a target
				// on the first drag.
				EnsureDimensionLinesController(fixedSizeGlyph);

				var reportItem = fixedSizeGlyph.Component as ReportItem;
				var reportItemDesigner = fixedSizeGlyph.ComponentDesigner as ReportItemDesigner;
				if (reportItem != null && reportItemDesigner != null)
				{
					DimensionLinesController.AddDimensionHelper(reportItem, fixedSizeGlyph.GetFixedSizeBounds(), Point.Empty, _hitTestPoints, false);
				}
			} //AddDimensionHelperForFixedSize

			#endregion

		} //FixedSizeGlyphBehavior2

		#endregion

	}//FixedSizeGlyph
}
