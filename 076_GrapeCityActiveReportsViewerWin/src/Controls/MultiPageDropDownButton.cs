using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    /// <summary>
    /// Represents a ToolStripDropDown that is shown by a Multi Page ToolStrip that is used to change PageLayout.
    /// </summary>
#if NETFRAMEWORK
    internal class MultiPageDropDownButton : ToolStripDropDownButton
#endif
#if NETCOREAPP
    internal class MultiPageDropDownButton : ToolStripDropDownButton
#endif
    {
        private MultiPageDropdown _multiPageDropdown;
        internal static readonly Size DropDownMaximumSizeMouseMode = Internal.DpiHelper.Scale(new Size(150, 140));
        internal static readonly Size DropDownMinimumSizeMouseMode = Internal.DpiHelper.Scale(new Size(90, 40));
        internal static int DropDownCellSizeMouseMode = (int)Math.Round(24 * Internal.DpiHelper.ScalingFactor.Width);
        internal static int DropDownCellSpacingMouseMode = (int)Math.Round(2 * Internal.DpiHelper.ScalingFactor.Height);

        internal static readonly Size DropDownMaximumSizeTouchMode = Internal.DpiHelper.Scale(new Size(300, 275));
        internal static readonly Size DropDownMinimumSizeTouchMode = Internal.DpiHelper.Scale(new Size(90, 40));
        internal static int DropDownCellSizeTouchMode = (int)Math.Round(51 * Internal.DpiHelper.ScalingFactor.Height);
        internal static int DropDownCellSpacingTouchMode = (int)Math.Round(3 * Internal.DpiHelper.ScalingFactor.Height);

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiPageDropDownButton"/> class. 
        /// </summary>
        public MultiPageDropDownButton()
        {
            InitializeComponent();

            _multiPageDropdown.GridSizeSelected += (sender, args) =>
            {
                OnGridSizeSelected(args);
            };
        }

        private void InitializeComponent()
        {
            _multiPageDropdown = new MultiPageDropdown {LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow};
            DropDown = _multiPageDropdown;
        }

        #region Events
        public event EventHandler<GridSizeEventArgs> GridSizeSelected = null;
        /// <summary>
        /// Raises the GridSizeSelected event.
        /// </summary>
        /// <param name="e">A GridSizeEventArgs that contains the event data.</param>
        private void OnGridSizeSelected(GridSizeEventArgs e)
        {
            if (GridSizeSelected != null)
            {
                GridSizeSelected(this, e);
            }
        }
    
        /// <summary>
        /// Calls the OnDropDownShow method of the base class. Raising the DropDownShow event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnDropDownShow(EventArgs e)
        {
            UpdateDropDown();
            base.OnDropDownShow(e);
        }
        #endregion

        private void UpdateDropDown()
        {
            bool isTouch = IsMouseEventFromTouch;
            _multiPageDropdown.MaximumSize = isTouch ? DropDownMaximumSizeTouchMode : DropDownMaximumSizeMouseMode;
            _multiPageDropdown.MinimumSize = isTouch ? DropDownMinimumSizeTouchMode : DropDownMinimumSizeMouseMode;

            _multiPageDropdown.CellSize = isTouch ? DropDownCellSizeTouchMode : DropDownCellSizeMouseMode;
            _multiPageDropdown.CellSpacing = isTouch ? DropDownCellSpacingTouchMode : DropDownCellSpacingMouseMode;
        }

        internal virtual bool IsMouseEventFromTouch => Behaviors.NativeMethods.IsMouseEventFromTouch;
    }
}
