/*
 * Label that, when disabled, draws its text itself in ForeColor instead of using the base Label
 * painting, which would render disabled text.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	partial class ZoomSlider
	{
		[ToolboxItem(false)]
		private class PermanentlyEnabledLabel : Label
		{
			protected override void OnPaint(PaintEventArgs a)
			{
				if (Enabled)
				{
					base.OnPaint(a);
				}
				else
				{
					using Brush brush = new SolidBrush(ForeColor);
					a.Graphics.DrawString(Text, Font, brush, ClientRectangle);
				}
			}
		}
	}
}
