/*
 * A drop-down that hosts an AlphaLevelPicker and also paints a toolbar button face through
 * IPainter, showing the current alpha as a red square over a checkerboard. AlphaLevel forwards to
 * the picker, so the drop-down and the button face always show the same value.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	using Graphics = System.Drawing.Graphics;
	internal class AlphaToolBtn : ToolStripDropDown, IPainter
	{
		AlphaLevelPicker control = new AlphaLevelPicker();

		public AlphaToolBtn()
			: base()
		{
			// 255 makes the sample fully opaque.
			AlphaLevel = 255;
			// The host item is added hidden and is first made visible when Draw runs.
			Items.Add( new ToolStripControlHost( control){Visible=false} );
		}


		public byte AlphaLevel
		{
			get{ return control.AlphaLevel; }
			set{ control.AlphaLevel = value; }
		}

		#region IPainter Members

		void IPainter.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
		{
			Items[0].Visible = true;
			// For bounds of 40x22 at the origin, this gives (6,4,16,14), leaving 18 pixels free on
			// the right; the later inflate by (-4,-3) gives a red square of (10,7,8,8).
			Rectangle smpRect = new Rectangle( 
				bounds.X + 6, 
				bounds.Y + 4, 
				bounds.Width - 24, 
				bounds.Height - 8 
				);
			using( Brush bkBrush = new HatchBrush(HatchStyle.LargeCheckerBoard, Color.White, Color.DarkGray))
			{
				g.FillRectangle(bkBrush, smpRect);
				g.DrawRectangle(SystemPens.ControlText, smpRect);
			}

			using( Brush colorBrush = new SolidBrush(Color.FromArgb(AlphaLevel, Color.Red)))
			{
				smpRect.Inflate(-smpRect.Width/4, -smpRect.Height/4 );
				g.FillRectangle(colorBrush, smpRect);
			}
			// The disabled hatch is painted over the whole button, including the sample.
			if( !enabled )
				HatchPainter.FillHatchBackground( g, bounds );
		}


		#endregion
	}
}
