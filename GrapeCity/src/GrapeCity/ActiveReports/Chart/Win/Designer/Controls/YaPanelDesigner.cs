/*
 * Design-time support that lets the panel host child controls. New controls are dropped at the
 * top-left of the panel's DisplayRectangle, below the title and inside the border.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// YaPanel designer.
	/// </summary>
	sealed internal class YaPanelDesigner : ParentControlDesigner
	{
		protected override Point DefaultControlLocation
		{
			get
			{
				return Control.DisplayRectangle.Location;
			}
		}

		/// <summary>
		/// Paints the grid over the panel's display area.
		/// </summary>
		protected override void OnPaintAdornments(System.Windows.Forms.PaintEventArgs pe)
		{
			// The design grid covers only the area that holds child controls, not the title or
			// border.
			if (DrawGrid)
			{
				Rectangle rect = Control.DisplayRectangle;
				rect.Width += 1;
				rect.Height += 1;
				ControlPaint.DrawGrid(pe.Graphics, rect, GridSize, Control.BackColor);
			}
		}

	}
}
