using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
partial class ShortCutBar
{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			// 
			// ShortCutBar
			// 
			this.Size = new System.Drawing.Size(144, 376);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShortCutBar_MouseDown);
		}

		private void ShortCutBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (buttons == null)
				return;

			int n = buttons.Count;
			for (int i = 0; i < n; ++i)
			{
				if (((ShortCutButton)buttons[i]).rect.Contains(e.X, e.Y))
				{
					selectedIndex = i;
					Invalidate(false);
					if (SelectionChanged != null)
						SelectionChanged(this, EventArgs.Empty);
					return;
				}
			}
		}
	}
}
