/*
 * A toolstrip button that paints a fixed 5-by-4 miniature grid on its face, highlighting the cells
 * inside GridLayout, and opens a grid-size drop-down for picking a row and column count.
 * ShowDropDown toggles: a call while a drop-down is open disposes it; otherwise it builds one at
 * the button's screen rectangle, wires its events, resets GridLayout and copies the sizes and
 * colors into it. Each drop-down event sets GridLayout, which clamps, refreshes the tooltip and
 * invalidates the parent, and is then re-raised with this button as sender. On close, the
 * drop-down's final GridSize is copied back and the reference is cleared.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class GridLayoutToolBtn : System.Windows.Forms.ToolStripButton, IButtonPainter
    {
        private Size gridLayout = new Size(2, 2);
        /// <summary>
        /// Number of cells painted on the button face; Draw highlights a cell only when its column
        /// is below gridLayout.Width and its row below gridLayout.Height, so a 7x6 layout paints
        /// all 5x4 cells highlighted.
        /// </summary>
        private Size maxButtonGrid = new Size(5, 4);	// num of buttons in the grid (fixed)
        /// <summary>
        /// These four sizes are only passed to the drop-down in ShowDropDown; they do not affect
        /// the button face.
        /// </summary>
        private int cellSpacing = 4;
        private int displayCellSize = 20;
        private Size initialDisplaySize = new Size(5, 4);
        private Size maxGridSize = new Size(10, 10);

        private Color textColor = SystemColors.WindowText;
        private Color selectedRectColor = SystemColors.Highlight;
        private Color outlineRectColor = SystemColors.WindowText;

        ///////////////////////////////////////////////////////////////////////////
        // PUBLIC PROPERTIES
        ///////////////////////////////////////////////////////////////////////////        
        public System.Drawing.Size GridLayout
        {
            get
            {
                return gridLayout;
            }
            set
            {
                // Each dimension is clamped to 1..MAX_SIZE, so (0, 12) is stored as (1, 10); the
                // tooltip and repaint below use the clamped value.
                gridLayout = value;
                gridLayout.Width = Math.Min(Math.Max(gridLayout.Width, 1), MAX_SIZE);
                gridLayout.Height = Math.Min(Math.Max(gridLayout.Height, 1), MAX_SIZE);
                updateTooltipText();
                // Invalidate for redraw.
                if (Parent != null)
                    Parent.Invalidate(this.Bounds);
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // PRIVATE METHODS
        ///////////////////////////////////////////////////////////////////////////		
        void IButtonPainter.Draw(System.Drawing.Graphics g, System.Drawing.Rectangle bounds,
            bool enabled, bool pressed, bool hot)
        {
            // The cell side is the smaller of width/5 and height/4, less one pixel; for 22x22
            // bounds that is min(4, 5) - 1 = 3, giving a 15x12 grid offset by (3, 5) to centre it.
            int buttonWidth = Math.Min(bounds.Width / maxButtonGrid.Width, bounds.Height / maxButtonGrid.Height) - 1;
            int x = bounds.X + (bounds.Width - buttonWidth * maxButtonGrid.Width) / 2;
            int y = bounds.Y + (bounds.Height - buttonWidth * maxButtonGrid.Height) / 2;
            // Bounds too small for a one-pixel cell draw nothing at all, not even the disabled
            // hatch.
            if (buttonWidth <= 0)
                return;
            using (Brush brushSelected = new SolidBrush(selectedRectColor))
            {
                using (Brush brushNormal = new SolidBrush(FlatColors.NormalStartColor))
                {
                    using (Pen pen = new Pen(outlineRectColor, 1.0f))
                    {
                        for (int i = 0; i < maxButtonGrid.Width; i++)
                        {
                            for (int j = 0; j < maxButtonGrid.Height; j++)
                            {
                                // Cells are laid out from (0,0) in column i and row j, then
                                // shifted to the centred origin.
                                Rectangle rectangle = new Rectangle(i * buttonWidth, j * buttonWidth, buttonWidth, buttonWidth);
                                rectangle.Offset(x, y);
                                g.FillRectangle((i < gridLayout.Width && j < gridLayout.Height) ? brushSelected : brushNormal, rectangle);
                                g.DrawRectangle(pen, rectangle);
                            }
                        }
                    }
                }
            }
            // Disabled state is a 50% hatch over the whole button, inset one pixel.
            if (enabled == false)
            {	// show button is disabled
                using (Brush hatchBrush = new HatchBrush(HatchStyle.Percent50, SystemColors.ControlLight, Color.Transparent))
                {
                    g.FillRectangle(hatchBrush, Rectangle.Inflate(bounds, -1, -1));
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////////
        // PUBLIC METHODS
        ///////////////////////////////////////////////////////////////////////////
        public GridLayoutToolBtn()
        {
        }

        /// <summary>
        /// Requires Parent to be set, since the button's bounds are converted to screen coordinates
        /// through it.
        /// </summary>
        public void ShowDropDown()
        {
            if (GridSizeDropDown != null)
            {
                GridSizeDropDown.Dispose();
                GridSizeDropDown = null;
                return;
            }
            Rectangle rect = Parent.RectangleToScreen(Bounds);
            GridSizeDropDown = new Internal2.GridSizeDropDown(rect);
            GridSizeDropDown.Closed += new EventHandler(gridSizeDropDown_Closed);
            GridSizeDropDown.GridSizeChanged += new ItemPickedHandler(gridSizeDropDown_GridSizeChanged);
            GridSizeDropDown.GridSizeSelectedOK += new ItemActionHandler(gridSizeDropDown_GridSizeSelectedOK);
            GridSizeDropDown.GridSizeSelectedCancel += new SimpleEventHandler(gridSizeDropDown_GridSizeSelectedCancel);
            // Size(0, 0) is clamped to 1x1 by the GridLayout setter, so the face starts from a
            // single highlighted cell while picking.
            GridLayout = new Size(0, 0);

            GridSizeDropDown.CellSpacing = cellSpacing;
            GridSizeDropDown.DisplayCellSize = displayCellSize;
            GridSizeDropDown.DisplaySize = initialDisplaySize;
            GridSizeDropDown.MaxGridSize = maxGridSize;

            GridSizeDropDown.SelectedRectColor = selectedRectColor;
            GridSizeDropDown.TextColor = textColor;
            GridSizeDropDown.OutlineRectColor = outlineRectColor;

            GridSizeDropDown.Show();
        }

        private void updateTooltipText()
        {
            ToolTipText = string.Format(Globalization.strings.ControlGridLayoutTooltip, gridLayout.Width, gridLayout.Height);
        }

        /// <summary>
        /// Copies the drop-down's final size back; skipped when the field has already been cleared.
        /// No event is raised here.
        /// </summary>
        private void gridSizeDropDown_Closed(object sender, EventArgs e)
        {
            if (GridSizeDropDown != null)
            {
                GridLayout = GridSizeDropDown.GridSize;
                GridSizeDropDown = null;
            }
        }

        /// <summary>
        /// GridLayout is updated before subscribers are called, but the event args they get carry
        /// the unclamped NewGridSize.
        /// </summary>
        private void gridSizeDropDown_GridSizeChanged(object sender, GridSizeEventArgs e)
        {
            GridLayout = e.NewGridSize;
            OnGridSizeChanged(e);
        }

        private void gridSizeDropDown_GridSizeSelectedOK(object sender, GridSizeEventArgs e)
        {
            GridLayout = e.NewGridSize;
            OnGridSizeSelectedOK(e);
        }

        /// <summary>
        /// Cancel leaves GridLayout at whatever the last change set.
        /// </summary>
        private void gridSizeDropDown_GridSizeSelectedCancel(object sender, EventArgs e)
        {
            OnGridSizeSelectedCancel(e);
        }

        /// <summary>
        /// Non-null only while a drop-down is open; ShowDropDown and the Closed handler both reset
        /// it.
        /// </summary>
        private Internal2.GridSizeDropDown GridSizeDropDown = null;
        private const int MAX_SIZE = 10;

        public event ItemPickedHandler GridSizeChanged;
        public event ItemActionHandler GridSizeSelectedOK;
        public event SimpleEventHandler GridSizeSelectedCancel;

        /// <summary>
        /// The On* raisers pass this button as sender, so subscribers never see the drop-down
        /// itself.
        /// </summary>
        protected virtual void OnGridSizeChanged(GridSizeEventArgs e)
        {
            if (GridSizeChanged != null)
            {
                GridSizeChanged(this, e);
            }
        }

        protected virtual void OnGridSizeSelectedOK(GridSizeEventArgs e)
        {
            if (GridSizeSelectedOK != null)
            {
                GridSizeSelectedOK(this, e);
            }
        }

        protected virtual void OnGridSizeSelectedCancel(EventArgs e)
        {
            if (GridSizeSelectedCancel != null)
            {
                GridSizeSelectedCancel(this, e);
            }
        }
    }
}
