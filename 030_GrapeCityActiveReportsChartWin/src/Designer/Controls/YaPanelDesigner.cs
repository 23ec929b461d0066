/*
 * Design-time support for YaPanel: new child controls are placed at the panel's DisplayRectangle
 * origin, which lies below the title bar and inside borders and padding, and the grid covers only
 * that area.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// Designer for YaPanel.
	/// </summary>
	internal sealed class YaPanelDesigner : ParentControlDesigner
	{
		protected override Point DefaultControlLocation
		{
			get
			{
				return Control.DisplayRectangle.Location;
			}
		}

		protected override void OnPaintAdornments(PaintEventArgs pe)
		{
			if (this.DrawGrid)
			{
				Control control = this.Control;
				Rectangle rc = control.DisplayRectangle;
				// Widening by one pixel lets the grid dots reach the right and bottom edges.
				rc.Width += 1;
				rc.Height += 1;
				ControlPaint.DrawGrid(pe.Graphics, rc, this.GridSize, control.BackColor);
			}
		}
	}
}
