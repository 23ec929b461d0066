/*
 * A borderless list box, capped at 130×150 scaled for display DPI, hands item painting and picking
 * to an IDrawableItem. A click or the Return key reports the pick to that object and closes the
 * ToolStripDropDown hosting the list, if any.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
	class DropDownListBox : ListBox
	{
		IDrawableItem listDraw;

		public DropDownListBox(IDrawableItem listDraw)
		{
			this.listDraw = listDraw;
			this.BorderStyle = BorderStyle.None;
			this.MaximumSize = Dpi.DpiHelper.ScaleSizeToDevice(new System.Drawing.Size(130, 150));
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new ListBox.ObjectCollection Items
		{
			get
			{
				return base.Items;
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Index -1 comes with no item to paint, for example when the list is empty, so nothing
			// is drawn.
			if (-1 == e.Index)
				return;
			if (listDraw != null)
			{
				listDraw.DrawItem(e.Graphics, e.Bounds, e.Index, (e.State & DrawItemState.Selected) != 0);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Return goes through OnClick, so keyboard and mouse picks share one path into
			// OnPicked.
			if (e.KeyCode == Keys.Return)
				this.OnClick(EventArgs.Empty);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			this.OnPicked(e);
		}

		protected virtual void OnPicked(EventArgs e)
		{
			if (listDraw != null)
				listDraw.Picked();
			// The list only closes itself when its direct parent is a ToolStripDropDown.
			if (this.Parent is ToolStripDropDown)
				((ToolStripDropDown)this.Parent).Close();
		}
	}
}
