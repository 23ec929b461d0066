/*
 * Lets the user pick a gradient direction from an owner-drawn list, painting each entry and the
 * toolbar button with a sample of that gradient between two colours. The constructor fills the
 * list with one localizable item per GradientType value. DrawItem paints each row, and Picked
 * turns the list's selected index into the gradientType field. Draw paints the button from that
 * field. Both drawing paths use createGradientBrush with the current sample colours, so new
 * SampleColor1/SampleColor2 values show on the next paint.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    internal class ChooseGradientTypeToolBtn : ToolStripDropDown, IButtonRenderer, IOwnerDrawItem
    {
        private GradientType gradientType = GradientType.UpDown;
        private Color sampleColor1 = Color.Black;
        private Color sampleColor2 = Color.White;
    
        /// <summary>
        /// Owner-drawn list that is handed this instance when it is created; Picked and DrawItem
        /// both read its items and selection.
        /// </summary>
        private DropDownListBox control;

        public ChooseGradientTypeToolBtn()
            : base()
        {
            control = new DropDownListBox(this);
            control.Visible = false;

            control.IntegralHeight = false;
            control.DrawMode = DrawMode.OwnerDrawFixed;
            // One line of menu font plus 2 px per row; the host height below is derived from it.
            control.ItemHeight = SystemInformation.MenuFont.Height + 2;

            int w = DpiHelper.ScaleToCurrentDpiX(95);
            control.Items.Clear();
            
            // Adds an entry for every GradientType value in enum order, so a list index maps
            // directly to an item whose Item is the gradient type.
            foreach (GradientType type in Enum.GetValues(typeof(GradientType)))
            {
                control.Items.Add(new CollectionHelper.LocalizableListItem(type, typeof(GradientType)));
            }

            // Host width is 95 scaled to the current DPI, and its height fits every row plus 4 px,
            // so no scrolling is needed; six rows of 15 px give 94 px.
            Items.Add(new ToolStripControlHost(control)
            {
                AutoSize = false,
                Size = (new Size(w, control.Items.Count * control.ItemHeight + 4))
            });
        }

        /// <summary>
        /// Write-only; affects only brushes created afterwards.
        /// </summary>
        public Color SampleColor1
        {
            set { sampleColor1 = value; }
        }

        public Color SampleColor2
        {
            set { sampleColor2 = value; }
        }

        public GradientType GradientType
        {
            get { return gradientType; }
            set { gradientType = value; }
        }
  

        internal DropDownListBox Control
        {
            get { return control; }
        }

        #region IButtonRenderer Members   

        void IButtonRenderer.Draw(System.Drawing.Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // Reserves 12 px at the right of the button, then insets 3 px all round; bounds of 40
            // x 22 at (0,0) give a 22 x 16 sample at (3,3).
            Rectangle imgRect = new Rectangle(bounds.X,
                bounds.Y,
                bounds.Width - 12,
                bounds.Height);
            imgRect.Inflate(-3, -3);
            using (Brush brush = createGradientBrush(imgRect, gradientType))
            {
                // createGradientBrush returns null for a type it has no case for, so the sample is
                // skipped rather than filled.
                if (brush != null)
                {
                    g.FillRectangle(brush, imgRect);
                    g.DrawRectangle(SystemPens.ControlText, imgRect);
                }
            }

            if (!enabled)
            {
                PaintHelper.FillDisabledOverlay(g, bounds);
            }
        }

        #endregion

        #region IOwnerDrawItem Members

        void IOwnerDrawItem.DrawItem(System.Drawing.Graphics g, Rectangle bounds, int index, bool selected)
        {
            // A negative index means no row to draw, so nothing is painted.
            if (index < 0)
            {
                return;
            }
            if (control == null)
            {
                return;
            }

            using (Brush brush = new SolidBrush(selected ? SystemColors.Highlight : control.BackColor))
            {
                g.FillRectangle(brush, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            }

            CollectionHelper.LocalizableListItem item = (CollectionHelper.LocalizableListItem)control.Items[index];
            GradientType gt = (GradientType)item.Item;
            Rectangle r = bounds;
            // The sample is 1.5 times the row height wide, then inset 2 px; a 16 px row gives a 24
            // x 16 box shrunk to 20 x 12.
            r.Width = r.Height * 3 / 2;
            r.Inflate(-2, -2);
            using (Brush brush = createGradientBrush(r, gt))
            {
                if (brush != null)
                {
                    g.FillRectangle(brush, r);
                    g.DrawRectangle(SystemPens.ControlText, r);
                }
            }
            // The label starts 4 px after the inset sample's width, measured from the row's left
            // edge.
            g.DrawString(item.ToString(), SystemInformation.MenuFont,
                SystemBrushes.ControlText, new Point(bounds.Left + r.Width + 4, bounds.Top));
                
        }

        void IOwnerDrawItem.Picked()
        {
            if (control != null)
            {
                // Reads the list's current selection at pick time; an out-of-range index falls
                // back to UpDown.
                gradientType = gradientTypeFromIndex(((ListControl)control).SelectedIndex);
            }
        }

        #endregion

        #region Get function from indices
        private GradientType gradientTypeFromIndex(int index)
        {

            // Returns UpDown when the list is missing or the index is negative or above the item
            // count.
            if (control == null || index < 0 || index > control.Items.Count)
                return GradientType.UpDown;
            return (GradientType)((CollectionHelper.LocalizableListItem)control.Items[index]).Item;
        }
        #endregion

        #region private
        /// <summary>
        /// Creates a brush with gradients based on samples set: sampleColor1, sampleColor2
        /// </summary>
        /// <param name="rect">a shape of brush</param>
        /// <param name="dt">GradientType: UpDown, LeftRigth, UpDiagnol, DownDiagonal, InsideVertex
        /// OutsideVertex</param>
        private Brush createGradientBrush(Rectangle rect, GradientType dt)
        {
            Brush ret = null;
            switch (dt)
            {
                case GradientType.LeftRight:
                    ret = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.Horizontal);
                    break;
                case GradientType.UpDown:
                    ret = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.Vertical);
                    break;
                case GradientType.OutsideVertex:
                case GradientType.InsideVertex:
                    // The circle's diameter equals the rectangle's diagonal, so a circle centred
                    // on the rectangle reaches all four corners; a 30 x 40 rectangle gives a
                    // diameter of 50.
                    float radius =
                        (float)Math.Sqrt((double)(rect.Width * rect.Width + rect.Height * rect.Height));

                    GraphicsPath gp = new GraphicsPath();
                    // Integer division places the centre; a width of 31 puts it 15 px from the
                    // left.
                    PointF center = new PointF((float)(rect.Left + (rect.Width / 2)),
                        (float)(rect.Top + (rect.Height / 2)));
                    gp.AddEllipse(center.X - (radius / 2), center.Y - (radius / 2), radius, radius);
                    PathGradientBrush pgb = new PathGradientBrush(gp);
                    pgb.CenterPoint = center;
                    // InsideVertex puts sampleColor1 at the centre and sampleColor2 at the edge,
                    // and OutsideVertex swaps them.
                    pgb.CenterColor = (GradientType.InsideVertex == dt) ? sampleColor1 : sampleColor2;
                    pgb.SurroundColors = new Color[] { (GradientType.InsideVertex == dt) ? sampleColor2 : sampleColor1 };
                    ret = pgb;
                    break;
                case GradientType.DownDiagonal:
                    ret = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.BackwardDiagonal);
                    break;
                case GradientType.UpDiagonal:
                    ret = new LinearGradientBrush(rect, sampleColor1, sampleColor2, LinearGradientMode.ForwardDiagonal);
                    break;
            }
            return ret;
        }

        #endregion

    }
}
