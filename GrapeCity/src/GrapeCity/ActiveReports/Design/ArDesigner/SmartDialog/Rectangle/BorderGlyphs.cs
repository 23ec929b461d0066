/*
 * Draws a rectangle's outline, with rounded corners, as a dashed or a solid designer glyph. The
 * base class listens to the controller's RoundingUpdatedInternal event, which refreshes Bounds
 * from the smart panel's adorner window and then sets the corner radii. The dashed glyph also
 * updates its radii on RoundingChanging, and the solid one on RoundingChanged. Paint turns Bounds
 * and the radii into a closed path and strokes it in black.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Extensibility;

using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	/// <summary>
	/// Shared base holding the bounds and the corner radii that both border glyphs draw from.
	/// </summary>
	internal abstract class BorderGlyph : GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph
	{
		protected readonly SmartPanelBehaviorService _behaviorService;
		protected readonly RectangleRoundingsController _roundingsController;

		/// <summary>
		/// Stays an empty rectangle until SetBounds runs with an adorner window present; otherwise
		/// it keeps its last value.
		/// </summary>
		private System.Drawing.Rectangle _bounds;

		#region Roundings
		/// <summary>
		/// A corner whose rounding the controller reports as disabled holds 0, so CreateBorderPath
		/// skips its arc.
		/// </summary>
		protected int _topLeftRadius;
		protected int _topRightRadius;
		protected int _bottomLeftRadius;
		protected int _bottomRightRadius;
		#endregion
		protected BorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController) :
			base(new TransparentBehavior())
		{
			_behaviorService = behaviorService;
			_roundingsController = roundingsController;
			_roundingsController.RoundingUpdatedInternal += RoundingUpdatedInternal;
		}

		public SmartPanelBehaviorService BehaviorService => _behaviorService;

		private void SetBounds()
		{
			if (BehaviorService != null)
			{
				if (BehaviorService.AdornerWindowControl != null)
				{
					_bounds = RectangleRoundingsEditorUtils.GetRectangleGlyphBounds(BehaviorService);
				}
			}
		}

		private void RoundingUpdatedInternal(RoundingChangedEventArgs args)
		{
			// Bounds are refreshed even when args is null, so a null update still moves the glyph
			// to the current rectangle.
			SetBounds();
			if (args != null)
			{
				SetRoundings(args.RectangleRoundings);
			}
		}

		/// <summary>
		/// Each corner takes its value from rectangleRoundings only if the controller has it
		/// enabled, and 0 otherwise; for example, TopLeft disabled with a rounding of 12 gives
		/// _topLeftRadius 0.
		/// </summary>
		protected void SetRoundings(RectangleRoundings rectangleRoundings)
		{
			_topLeftRadius = _roundingsController.IsEnabledRounding(CornerType.TopLeft) ? rectangleRoundings.GetRounding(CornerType.TopLeft) : 0;
			_topRightRadius = _roundingsController.IsEnabledRounding(CornerType.TopRight) ? rectangleRoundings.GetRounding(CornerType.TopRight) : 0;
			_bottomLeftRadius = _roundingsController.IsEnabledRounding(CornerType.BottomLeft) ? rectangleRoundings.GetRounding(CornerType.BottomLeft) : 0;
			_bottomRightRadius = _roundingsController.IsEnabledRounding(CornerType.BottomRight) ? rectangleRoundings.GetRounding(CornerType.BottomRight) : 0;
		}

		public override System.Drawing.Rectangle Bounds => _bounds;

		/// <summary>
		/// Traces the outline clockwise from the top-left. Each arc sits in a square whose side is
		/// twice the radius, and GraphicsPath links consecutive segments, so a zero radius leaves a
		/// square corner. For Bounds (0,0,100,50) and radius 10 everywhere: top edge (10,0)-(90,0),
		/// arc in (80,0,20,20), right edge x=100 from y=10 to 40, arc in (80,30,20,20), bottom edge
		/// y=50 from x=90 to 10, arc in (0,30,20,20), then left edge x=0 up to y=10.
		/// </summary>
		protected System.Drawing.Drawing2D.GraphicsPath CreateBorderPath()
		{
			var path = new System.Drawing.Drawing2D.GraphicsPath();

			int leftx = Bounds.X + _topLeftRadius;
			int lefty = Bounds.Y + _topLeftRadius;
			int rightx = Bounds.X + Bounds.Width - _topRightRadius;
			int righty = Bounds.Y + _topRightRadius;
			int bottomleftx = Bounds.X + _bottomLeftRadius;
			int bottomlefty = Bounds.Y + Bounds.Height - _bottomLeftRadius;
			int bottomrightx = Bounds.X + Bounds.Width - _bottomRightRadius;
			int bottomrighty = Bounds.Y + Bounds.Height - _bottomRightRadius;

			int topleftradiuswidth = _topLeftRadius * 2;
			int toprightradiuswidth = _topRightRadius * 2;
			int bottomleftradiuswidth = _bottomLeftRadius * 2;
			int bottomrightradiuswidth = _bottomRightRadius * 2;

			path.StartFigure();

			if (topleftradiuswidth != 0)
			{
				path.AddArc(Bounds.X, Bounds.Y, topleftradiuswidth, topleftradiuswidth, 180.0f, 90.0f);
			}

			path.AddLine(leftx, Bounds.Y, rightx, Bounds.Y);
			if (toprightradiuswidth != 0)
			{
				path.AddArc(rightx - _topRightRadius, Bounds.Y, toprightradiuswidth, toprightradiuswidth, 270.0f, 90.0f);
			}

			// rightx + _topRightRadius always equals Bounds.Right, and bottomrighty +
			// _bottomRightRadius always equals Bounds.Bottom, so the right and bottom edges lie on
			// the rectangle's outer sides.
			path.AddLine(rightx + _topRightRadius, righty, rightx + _topRightRadius, bottomrighty);
			if (bottomrightradiuswidth != 0)
			{
				path.AddArc(bottomrightx - _bottomRightRadius, bottomrighty - _bottomRightRadius, bottomrightradiuswidth, bottomrightradiuswidth, 0.0f, 90.0f);
			}

			path.AddLine(bottomrightx, bottomrighty + _bottomRightRadius, bottomleftx, bottomrighty + _bottomRightRadius);
			if (bottomleftradiuswidth != 0)
			{
				path.AddArc(Bounds.X, bottomlefty - _bottomLeftRadius, bottomleftradiuswidth, bottomleftradiuswidth, 90f, 90.0f);
			}

			path.AddLine(Bounds.X, bottomlefty, Bounds.X, lefty);
			path.CloseFigure();
			return path;
		}

		/// <summary>
		/// Reports no cursor for any point.
		/// </summary>
		public override System.Windows.Forms.Cursor GetHitTest(Point point)
		{
			return null;
		}

		public override Control ComponentDesigner => null;
	}
	/// <summary>
	/// Also takes radii from RoundingChanging, an event the solid glyph does not listen to.
	/// </summary>
	internal sealed class RectangleDashedBorderGlyph : BorderGlyph
	{
		public RectangleDashedBorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController)
			: base(behaviorService, roundingsController)
		{
			roundingsController.RoundingChanging += RoundingChanging;
		}

		private void RoundingChanging(RoundingChangedEventArgs args)
		{
			if (args != null)
			{
				SetRoundings(args.RectangleRoundings);
			}
		}

		public override void Paint(PaintEventArgs e)
		{
			var path = CreateBorderPath();
			using (Pen p = new Pen(Color.Black))
			{
				p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				// Dash and gap lengths are multiples of the pen width; with this 1-wide pen each
				// is 5 units long.
				p.DashPattern = new float[] { 5.0F, 5.0F };
				e.Graphics.DrawPath(p, path);
			}
		}
	}
	/// <summary>
	/// Takes new radii from RoundingChanged, in addition to the shared update event handled by the
	/// base.
	/// </summary>
	internal sealed class RectangleSolidBorderGlyph : BorderGlyph
	{
		public RectangleSolidBorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController) :
			base(behaviorService, roundingsController)
		{
			roundingsController.RoundingChanged += RoundingChanged;
		}

		private void RoundingChanged(RoundingChangedEventArgs args)
		{
			if (args != null)
			{
				SetRoundings(args.RectangleRoundings);
			}
		}

		public override void Paint(PaintEventArgs e)
		{
			var path = CreateBorderPath();
			using (var p = new Pen(Color.Black))
			{
				e.Graphics.DrawPath(p, path);
			}
		}
	}
}
