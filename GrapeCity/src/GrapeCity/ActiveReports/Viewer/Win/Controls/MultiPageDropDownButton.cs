/*
 * A toolstrip button whose drop-down holds a grid-size picker. Each time the drop-down opens, the
 * button sets the picker's size limits, cell size and cell spacing to the touch or mouse values,
 * depending on whether the click came from touch. When a grid size is picked, the button raises
 * the selection again as its own event, with itself as sender.
 */
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
 
using System;
using System.Drawing;
using System.Windows.Forms;
 
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class MultiPageDropDownButton : ToolStripDropDownButton
	{
		private MultiPageDropdown _multiPageDropdown;
		/// <summary>
		/// These sizes are scaled from the DPI factor once, when the type is first initialized, so
		/// a later change in DPI does not update them.
		/// </summary>
		internal static readonly Size DropDownMaximumSizeMouseMode = DpiScaling.ScaleToCurrentDpi(new Size(150, 140));
		internal static readonly Size DropDownMinimumSizeMouseMode = DpiScaling.ScaleToCurrentDpi(new Size(90, 40));
		/// <summary>
		/// The cell size is the vertical scaling factor times 24, rounded; at a factor of 1.5 that
		/// gives 36 pixels.
		/// </summary>
		internal static int DropDownCellSizeMouseMode = (int)Math.Round(24f * DpiScaling.ScalingFactor.Height);
		internal static int DropDownCellSpacingMouseMode = (int)Math.Round(2f * DpiScaling.ScalingFactor.Height);
		internal static readonly Size DropDownMaximumSizeTouchMode = DpiScaling.ScaleToCurrentDpi(new Size(300, 275));
		internal static readonly Size DropDownMinimumSizeTouchMode = DpiScaling.ScaleToCurrentDpi(new Size(90, 40));
		internal static int DropDownCellSizeTouchMode = (int)Math.Round(51f * DpiScaling.ScalingFactor.Height);
		internal static int DropDownCellSpacingTouchMode = (int)Math.Round(3f * DpiScaling.ScalingFactor.Height);
 
		public event EventHandler<GridSizeEventArgs> GridSizeSelected;
 
		public MultiPageDropDownButton()
		{
			InitializeComponent();
 
			// The drop-down's selection is passed on with the button, not the drop-down, as
			// sender.
			_multiPageDropdown.GridSizeSelected += (a, b) => OnGridSizeSelected(b);
		}
 
		private void InitializeComponent()
		{
			_multiPageDropdown = new MultiPageDropdown
			{
				LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow
			};
 
			DropDown = _multiPageDropdown;
		}
 
		private void OnGridSizeSelected(GridSizeEventArgs e)
		{
			if (GridSizeSelected != null)
				GridSizeSelected(this, e);
		}
 
		protected override void OnDropDownShow(System.EventArgs e)
		{
			// The sizes are applied before base.OnDropDownShow so they are in place when the
			// drop-down is displayed.
			UpdateDropDown();
 
			base.OnDropDownShow(e);
		}
 
		private void UpdateDropDown()
		{
			// The touch check is read once, so all four settings use the same mode.
			bool mouseEventFromTouch = IsMouseEventFromTouch;
 
			_multiPageDropdown.MaximumSize = mouseEventFromTouch ? DropDownMaximumSizeTouchMode : DropDownMaximumSizeMouseMode;
 
			_multiPageDropdown.MinimumSize = mouseEventFromTouch ? DropDownMinimumSizeTouchMode : DropDownMinimumSizeMouseMode;
 
			_multiPageDropdown.CellSize = mouseEventFromTouch ? DropDownCellSizeTouchMode : DropDownCellSizeMouseMode;
 
			_multiPageDropdown.CellSpacing = mouseEventFromTouch ? DropDownCellSpacingTouchMode : DropDownCellSpacingMouseMode;
		}
 
		/// <summary>
		/// This is virtual so a derived class can replace the touch check that UpdateDropDown uses.
		/// </summary>
		internal virtual bool IsMouseEventFromTouch
		{
			get { return NativeMethods.IsMouseEventFromTouch; }
		}
	}
}
