/*
 * Draws the outline of a shape, with optional rounded corners, in the designer's adorner layer.
 * Each time the roundings controller raises RoundingUpdatedInternal, the glyph recomputes its
 * bounds from the behavior service and copies the four corner radii. Derived classes call
 * CreateBorderPath to turn those bounds and radii into a closed GraphicsPath. The glyph uses a
 * TransparentBehavior and reports no hits.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Represents a border glyph for shape.
	/// </summary>
	internal abstract class BorderGlyph : Glyph
	{
		protected readonly SmartPanelBehaviorService _behaviorService;
		protected readonly RectangleRoundingsController _roundingsController;
		private Rectangle _bounds;

		/// <summary>
		/// Corner radii in pixels; a radius is 0 when rounding for that corner is disabled, which
		/// gives a square corner in CreateBorderPath.
		/// </summary>
		protected int _topLeftRadius;
		protected int _topRightRadius;
		protected int _bottomLeftRadius;
		protected int _bottomRightRadius;

		protected BorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
			: base(new TransparentBehavior())
		{
			_behaviorService = behaviorService;
			_roundingsController = roundingsController;

			// Bounds and radii change only through this event, so the glyph has empty bounds until
			// the controller first raises it.
			_roundingsController.RoundingUpdatedInternal += RoundingUpdatedInternal;
		}

		/// <summary>
		/// Gets behavior service.
		/// </summary>
		public SmartPanelBehaviorService BehaviorService => _behaviorService;

		private void SetBounds()
		{
			// Keeps the previous bounds when there is no behavior service or adorner window.
			if (BehaviorService?.AdornerWindowControl != null)
				_bounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(BehaviorService);
		}

		private void RoundingUpdatedInternal(RoundingChangedEventArgs obj)
		{
			SetBounds();

			// A null argument refreshes the bounds but keeps the old radii.
			if (obj != null)
				SetRoundings(obj.RectangleRoundings);
		}

		protected void SetRoundings(RectangleRoundings roundings)
		{
			_topLeftRadius = _roundingsController.IsEnabledRounding(CornerType.TopLeft) ? roundings.GetRounding(CornerType.TopLeft) : 0;
			_topRightRadius = _roundingsController.IsEnabledRounding(CornerType.TopRight) ? roundings.GetRounding(CornerType.TopRight) : 0;
			_bottomLeftRadius = _roundingsController.IsEnabledRounding(CornerType.BottomLeft) ? roundings.GetRounding(CornerType.BottomLeft) : 0;
			_bottomRightRadius = _roundingsController.IsEnabledRounding(CornerType.BottomRight) ? roundings.GetRounding(CornerType.BottomRight) : 0;
		}


		public override Rectangle Bounds => _bounds;

		/// <summary>
		/// Creates border path according to border roundings for shape outline.
		/// </summary>
		protected GraphicsPath CreateBorderPath()
		{
			// Trace with Bounds (0,0,100,50) and every radius 10: arc in (0,0,20,20) from 180°,
			// top line to x=90, arc at (80,0) from 270°, right line x=100 from y=10 to 40, arc at
			// (80,30) from 0°, bottom line to x=10, arc at (0,30) from 90°, left line x=0 back to
			// y=10.
			var path = new GraphicsPath();

			var topLeftX = Bounds.X + _topLeftRadius;
			var topLeftY = Bounds.Y + _topLeftRadius;
			var topRightX = Bounds.X + Bounds.Width - _topRightRadius;
			var topRightY = Bounds.Y + _topRightRadius;

			var bottomLeftX = Bounds.X + _bottomLeftRadius;
			var bottomLeftY = Bounds.Y + Bounds.Height - _bottomLeftRadius;
			var bottomRightX = Bounds.X + Bounds.Width - _bottomRightRadius;
			var bottomRightY = Bounds.Y + Bounds.Height - _bottomRightRadius;

			var topLeftSide = _topLeftRadius * 2;
			var topRigthSide = _topRightRadius * 2;
			var bottomLeftSide = _bottomLeftRadius * 2;
			var bottomRigthSide = _bottomRightRadius * 2;

			path.StartFigure();

			// For a zero radius no arc is added, and the two neighbouring lines meet at that
			// corner of the bounds.
			if (topLeftSide != 0)
				path.AddArc(Bounds.X, Bounds.Y, topLeftSide, topLeftSide, 180, 90);

			path.AddLine(topLeftX, Bounds.Y, topRightX, Bounds.Y);

			if (topRigthSide != 0)
				path.AddArc(topRightX - _topRightRadius, Bounds.Y, topRigthSide, topRigthSide, 270, 90);

			path.AddLine(topRightX + _topRightRadius, topRightY, topRightX + _topRightRadius, bottomRightY);

			if (bottomRigthSide != 0)
				path.AddArc(bottomRightX - _bottomRightRadius, bottomRightY - _bottomRightRadius, bottomRigthSide, bottomRigthSide, 0, 90);

			path.AddLine(bottomRightX, bottomRightY + _bottomRightRadius, bottomLeftX, bottomRightY + _bottomRightRadius);

			if (bottomLeftSide != 0)
				path.AddArc(Bounds.X, bottomLeftY - _bottomLeftRadius, bottomLeftSide, bottomLeftSide, 90, 90);

			path.AddLine(Bounds.X, bottomLeftY, Bounds.X, topLeftY);
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// A null cursor reports no hit at any point, so the outline is for display only.
		/// </summary>
		public override Cursor GetHitTest(Point p) => null;

		public override Control ComponentDesigner => null;
	}
}
