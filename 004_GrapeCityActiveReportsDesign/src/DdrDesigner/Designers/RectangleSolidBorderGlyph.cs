/*
 * Draws a rectangle's border as a black outline along the path built by the base class's
 * CreateBorderPath. It also redraws when the roundings controller reports a change: the handler
 * passes the new roundings to the base class and then invalidates the behavior service.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class RectangleSolidBorderGlyph : BorderGlyph
	{
		/// <param name="behaviorService">The behavior service.</param>
		/// <param name="roundingsController">The rounding controller.</param>
		public RectangleSolidBorderGlyph(SmartPanelBehaviorService behaviorService, RectangleRoundingsController roundingsController) : base(behaviorService, roundingsController)
		{
			// Subscribing here lets roundings set on the controller after construction reach this
			// glyph.
			roundingsController.RoundingChanged += RoundingChanged;
		}

		private void RoundingChanged(RoundingChangedEventArgs args)
		{
			if (args != null)
				SetRoundings(args.RectangleRoundings);

			// This runs even when args is null, so a null notification still repaints using the
			// previous roundings.
			BehaviorService.Invalidate();
		}

		/// <summary>
		/// Paints the glyph.
		/// </summary>
		/// <param name="pe"><see cref="PaintEventArgs"/> of the paint operation.</param>
		public override void Paint(PaintEventArgs pe)
		{
			GraphicsPath path = CreateBorderPath();
			using (Pen sysPen = new Pen(Color.Black))
			{
				pe.Graphics.DrawPath(sysPen, path);
			}
		}
	}
}
