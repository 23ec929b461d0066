// Written for the build: part of the command bars of Teltavik.Slp.UI.CommandBars, with the
// members its callers in the SLP programs use.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teltavik.Slp.UI.CommandBars
{
	/// <summary>
	/// A button of a ToolBarEx: a System.Windows.Forms.ToolBarButton. A click runs ClickHandler,
	/// or raises Click when no ClickHandler is set.
	/// </summary>
	public class ToolBarItem : ToolBarButton
	{
		private EventHandler clickHandler;
		private ToolBarEx toolBar;
		private Image image;
		private ComboBox comboBox;
		private bool bDropped;
		private int nIndex;
		private Keys shortcut = Keys.None;

		public event EventHandler Click;

		/// <summary>
		/// What a click runs.
		/// </summary>
		public EventHandler ClickHandler
		{
			get { return clickHandler; }
			set { clickHandler = value; }
		}

		public bool Checked
		{
			get { return Pushed; }
			set { Pushed = value; }
		}

		public ComboBox ComboBox
		{
			get { return comboBox; }
			set { comboBox = value; }
		}

		public bool Dropped
		{
			get { return bDropped; }
			set { bDropped = value; }
		}

		/// <summary>
		/// Image of the button. It is added to the image list of the toolbar, which is created
		/// when the toolbar has none, and the button shows it from there.
		/// </summary>
		public Image Image
		{
			get { return image; }
			set
			{
				image = value;
				ToolBar bar = Parent != null ? Parent : toolBar;
				if (value == null || bar == null)
					return;
				if (bar.ImageList == null)
					bar.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = value.Size };
				bar.ImageList.Images.Add(value);
				ImageIndex = bar.ImageList.Images.Count - 1;
			}
		}

		public int ImageListIndex
		{
			get { return ImageIndex; }
			set { ImageIndex = value; }
		}

		/// <summary>
		/// Position of the item as the designer numbers it.
		/// </summary>
		public int Index
		{
			get { return nIndex; }
			set { nIndex = value; }
		}

		public Keys Shortcut
		{
			get { return shortcut; }
			set { shortcut = value; }
		}

		public new ToolBarItemStyle Style
		{
			get { return base.Style == ToolBarButtonStyle.Separator ? ToolBarItemStyle.Separator : ToolBarItemStyle.PushButton; }
			set { base.Style = value == ToolBarItemStyle.Separator ? ToolBarButtonStyle.Separator : ToolBarButtonStyle.PushButton; }
		}

		/// <summary>
		/// The toolbar the item belongs to.
		/// </summary>
		public ToolBarEx ToolBar
		{
			get { return toolBar; }
			set { toolBar = value; }
		}

		public string ToolTip
		{
			get { return ToolTipText; }
			set { ToolTipText = value; }
		}

		/// <summary>
		/// Runs the click of the item, as a click on its button does.
		/// </summary>
		public void PerformClick()
		{
			if (clickHandler != null)
				clickHandler(this, EventArgs.Empty);
			else if (Click != null)
				Click(this, EventArgs.Empty);
		}
	}
}
