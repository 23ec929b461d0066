/*
 * Bundles what a ToolbarEx renderer needs to draw the toolbar or one of its items: the toolbar,
 * the target Graphics and the bounds. ControlRendering is taken from the toolbar. The item variant
 * adds the item and computes hover and focus state at the moment those properties are read.
 */
using System;
using System.Drawing;

using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ToolbarExRenderArgs
	{
		private readonly ToolbarEx _toolbar;
		private readonly Graphics _graphics;
		private readonly Rectangle _bounds;

		public ToolbarExRenderArgs(ToolbarEx toolbar, Rectangle bounds, Graphics graphics)
		{
			_bounds = bounds;
			_toolbar = toolbar;
			_graphics = graphics;
		}

		public Graphics Graphics
		{
			get { return _graphics; }
		}

		public Rectangle Bounds
		{
			get { return _bounds; }
		}

		public ToolbarEx Toolbar
		{
			get { return _toolbar; }
		}

		public ControlRendering ControlRendering
		{
			get { return this.Toolbar.ControlRendering; }
		}
	}

	internal class ToolbarExItemRenderArgs : ToolbarExRenderArgs
	{
		private readonly ToolbarExItem _item;

		public ToolbarExItemRenderArgs(ToolbarEx toolbar, Rectangle bounds, Graphics graphics, ToolbarExItem item)
			: base(toolbar, bounds, graphics)
		{
			_item = item;
		}

		public ToolbarExItem Item
		{
			get { return _item; }
		}

		public bool IsMouseOver
		{
			get
			{
				// The current cursor position is converted to toolbar client coordinates and
				// tested against the item's bounds on each read.
				return this.Item.Bounds.Contains(
					this.Toolbar.PointToClient(System.Windows.Forms.Cursor.Position));
			}
		}

		public bool Focused
		{
			// A focus cue is shown only when the item reports focus and the toolbar's
			// ShowFocusCues is true.
			get { return this.Item.Focused && this.Toolbar.ShowFocusCues; }
		}
	}
}
