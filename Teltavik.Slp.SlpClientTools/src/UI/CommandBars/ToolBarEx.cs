// Written for the build: part of the command bars of Teltavik.Slp.UI.CommandBars, with the
// members its callers in the SLP programs use.
using System.Windows.Forms;

namespace Teltavik.Slp.UI.CommandBars
{
	/// <summary>
	/// A System.Windows.Forms.ToolBar holding ToolBarItems; a click on a button runs the click of
	/// its item, and each item shows its ToolTip.
	/// </summary>
	public class ToolBarEx : ToolBar
	{
		private BarType barType = BarType.ToolBar;
		private readonly ToolBarItemCollection items;

		public ToolBarEx()
		{
			items = new ToolBarItemCollection(this);
			ShowToolTips = true;
		}

		public BarType BarType
		{
			get { return barType; }
			set { barType = value; }
		}

		public ToolBarItemCollection Items
		{
			get { return items; }
		}

		protected override void OnButtonClick(ToolBarButtonClickEventArgs e)
		{
			base.OnButtonClick(e);
			ToolBarItem item = e.Button as ToolBarItem;
			if (item != null && item.Enabled)
				item.PerformClick();
		}
	}
}
