using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using GrapeCity.ActiveReports.Chart.Win.Internal;
using GrapeCity.ActiveReports.Chart.Win;

using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns
{
    /// <summary>
    /// Drop-down for picking a BackdropStyle: it hosts an owner-drawn list with one entry per enum
    /// value, and its button face shows the name of the current FillStyle. The list box is built
    /// with this instance; DrawItem paints its rows by index, and Picked reads its SelectedIndex
    /// back into fillStyle.
    /// </summary>
    class ChooseFillStyleToolBtn : System.Windows.Forms.ToolStripDropDown, Internal.IDrawButton, Internal.IDrawItem
    {
        /// <summary>
        /// Colors used only to paint the specimens in the list rows; the setters are write-only and
        /// default to DarkBlue and White.
        /// </summary>
        private Color sampleColor1 = Color.DarkBlue;
        private Color sampleColor2 = Color.White;

        private DropDownListBox control;
        /// <summary>
        /// Current choice, changed only by the FillStyle setter or by Picked; it starts as
        /// default(BackdropStyle).
        /// </summary>
        private BackdropStyle fillStyle;

        public ChooseFillStyleToolBtn()
        {
            control = new DropDownListBox(this);
            control.Visible = false;
            control.IntegralHeight = false;
            // Rows are fixed-height owner-draw, so DrawItem must paint the background, specimen
            // and text itself.
            control.DrawMode = DrawMode.OwnerDrawFixed;
            // Row height is the menu font height plus 2 because DrawItem writes the row text in
            // MenuFont; a font height of 15 gives 17-pixel rows.
            control.ItemHeight = SystemInformation.MenuFont.Height + 2;
            // 75 logical pixels scaled to the current horizontal DPI.
            int width = (int)GrapeCity.ActiveReports.Chart.Win.Internal.DpiScaling.ScaleToCurrentDpiX(75);
            control.Items.Clear();
            // Each row stores its enum value, so fillStyleFromIndex and DrawItem read the value
            // back from the item rather than treating the row index as the enum value.
            foreach (BackdropStyle item in Enum.GetValues(typeof(BackdropStyle)))
                control.Items.Add(new Internal.ListItemHelpers.LocalizableListItem(item, typeof(BackdropStyle)));
            // note: its a little bit inconsistent to use Control.Size on ToolStripDropDown
            // but ToolStripItem.Size only has minor influence, e.g.
            // ToolStripControlHost uses size, if bigger than control.PreferredSize
            this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = new Size(width, control.Items.Count * control.ItemHeight + 4) });
        }
        public Color SampleColor1
        {
            set { sampleColor1 = value; }
        }
        public Color SampleColor2
        {
            set { sampleColor2 = value; }
        }
        public BackdropStyle FillStyle
        {
            get { return fillStyle; }
            set { fillStyle = value; }
        }
        internal DropDownListBox Control
        {
            get { return control; }
        }
        /// <summary>
        /// Paints the button face as the localized name of FillStyle, left-aligned and vertically
        /// centered.
        /// </summary>
        void Internal.IDrawButton.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // reserve space for drop-arrow
            bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Center;
            string content = Internal.ListItemHelpers.LocalizableListItem.GetLocalizedEnumName(this.FillStyle, typeof(BackdropStyle));
            if (enabled)
            {
                // Insets 1 pixel for a light frame, then 1 more pixel vertically so the text does
                // not touch the top or bottom edge of the frame.
                bounds.Inflate(-1, -1);
                g.DrawRectangle(SystemPens.ControlLight, bounds);
                bounds.Inflate(0, -1);
                g.DrawString(content, this.Font, SystemBrushes.ControlText, bounds, format);
            }
            else
            {
                // A disabled button gets no frame, only grayed text in the same area.
                ControlPaint.DrawStringDisabled(g, content, this.Font, SystemColors.GrayText, bounds, format);
            }
        }

        // implement IDrawItem to paint in GDI+:
        void Internal.IDrawItem.DrawItem(Graphics g, Rectangle bounds, int index, bool selected)
        {
            // A negative index paints nothing.
            if (index >= 0)
            {
                // erase background:
                using (Brush fill = new SolidBrush(selected ? SystemColors.Highlight : control.BackColor))
                {
                    g.FillRectangle(fill, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                }

                // draw a specimen:
                Internal.ListItemHelpers.LocalizableListItem item = (Internal.ListItemHelpers.LocalizableListItem)control.Items[index];
                BackdropStyle enumVal = (BackdropStyle)item.Item;
                Rectangle specRect = bounds;
                // The specimen is 1.5 times the row height wide, then inset 2 pixels on each side;
                // a 17-pixel row gives a 25x17 box, which becomes 21x13.
                specRect.Width = specRect.Height * 3 / 2;
                specRect.Inflate(-2, -2);
                // Picture has no brush, so a small icon stands in: a red 10x7 rectangle, then a
                // blue 12x9 ellipse shifted 2 right and 3 down, inside a framed box.
                if (enumVal == BackdropStyle.Picture)
                {
                    Rectangle pic = new Rectangle(specRect.X + 4, specRect.Y + 1, 10, 7);
                    using (Brush fill = new SolidBrush(Color.Red))
                    {
                        g.FillRectangle(fill, pic);
                    }
                    g.DrawRectangle(Pens.Black, pic);
                    pic.Offset(2, 3);
                    pic.Size = new Size(12, 9);
                    using (Brush fill = new SolidBrush(Color.Blue))
                    {
                        g.FillEllipse(fill, pic);
                    }
                    g.DrawRectangle(SystemPens.ControlText, specRect);
                }
                else
                {
                    // createBrush returns null for any style without a case there, and such rows
                    // get no specimen, only text; a using block on null is legal and disposes
                    // nothing.
                    using (Brush fill = createBrush(specRect, enumVal))
                    {
                        if (null != fill)
                        {
                            g.FillRectangle(fill, specRect);
                            g.DrawRectangle(SystemPens.ControlText, specRect);
                        }
                    }
                }
                // draw the description
                g.DrawString(
                    item.ToString(),
                    SystemInformation.MenuFont,
                    SystemBrushes.ControlText,
                    new Point(bounds.Left + specRect.Width + 4, bounds.Top)
                    );
            }
        }

        /// <summary>
        /// Copies the list's current selection into fillStyle; nothing here repaints the button.
        /// </summary>
        void Internal.IDrawItem.Picked()
        {
            if (null != control)
            {
                this.fillStyle = fillStyleFromIndex(((ListControl)control).SelectedIndex);
            }
        }

        /// <summary>
        /// Maps a row index to its stored enum value. A negative index, or no list, yields
        /// default(BackdropStyle).
        /// </summary>
        private BackdropStyle fillStyleFromIndex(int index)
        {
            if (null == control || index < 0 || index > control.Items.Count)
                return default(BackdropStyle);
            return (BackdropStyle)((Internal.ListItemHelpers.LocalizableListItem)control.Items[index]).Item;
        }

        /// <summary>
        /// Returns a new brush that the caller must dispose, or null. Gradient runs horizontally
        /// from sampleColor1 to sampleColor2 across rect. Pattern uses sampleColor2 for the hatch
        /// lines on a sampleColor1 background.
        /// </summary>
        private Brush createBrush(Rectangle rect, BackdropStyle fs)
        {
            Brush brush = null;
            switch (fs)
            {
                case BackdropStyle.Color:
                    brush = new SolidBrush(sampleColor1);
                    break;
                case BackdropStyle.Gradient:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, sampleColor1, sampleColor2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                    break;
                case BackdropStyle.Pattern:
                    brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalBrick, sampleColor2, sampleColor1);
                    break;
                    // BackdropStyle.Picture not supported
            }
            return brush;
        }
    }

    /// <summary>
    /// Drop-down hosting a PicturePicker; the Image property reads and writes the picker's image
    /// directly, so the button face always reflects the picker.
    /// </summary>
    class ChoosePictureToolBtn : ToolStripDropDown, Internal.IDrawButton
    {
        private PicturePicker control = new PicturePicker();

        public ChoosePictureToolBtn()
        {
            this.Items.Add(new ToolStripControlHost(control));
        }
        public Image Image
        {
            get { return control.Image; }
            set { control.Image = value; }
        }
        void Internal.IDrawButton.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            if (null != this.Image)
            {
                // The thumbnail fills the bounds inset 2 pixels without keeping the aspect ratio.
                // It is made anew on each paint and disposed right after drawing.
                Rectangle picSize = Rectangle.Inflate(bounds, -2, -2);
                using (Image thumb = this.Image.GetThumbnailImage(picSize.Width, picSize.Height, null, IntPtr.Zero))
                {
                    g.DrawImage(thumb, picSize);
                }
            }
            else
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                // Placeholder text when no image is set.
                g.DrawString("pic", this.Font, SystemBrushes.ControlText, bounds, format);
            }
            if (!enabled)
            {
                // Disabled overlay goes over the whole bounds after the content is drawn.
                PaintUtil.DrawDisabled(g, bounds);
            }
        }
    }
    /// <summary>
    /// Drop-down hosting a PicturePutPicker at a fixed 208x200 size; PictureAlign forwards to the
    /// picker, which starts at Center.
    /// </summary>
    class PictureAlignToolBtn : ToolStripDropDown, Internal.IDrawButton
    {
        private PicturePutPicker control = new PicturePutPicker();

        public PictureAlignToolBtn()
        {
            control.PictureAlign = PicturePutStyle.Center;
            this.Items.Add(new ToolStripControlHost(control) { AutoSize = false, Size = new Size(208, 200) });
        }

        public PicturePutStyle PictureAlign
        {
            get { return control.PictureAlign; }
            set { control.PictureAlign = value; }
        }
        /// <summary>
        /// Paints a miniature of the current placement: a frame for the area and one or two inner
        /// rectangles for the picture.
        /// </summary>
        void Internal.IDrawButton.Draw(Graphics g, Rectangle bounds, bool enabled, bool pressed, bool hot)
        {
            // reserve space for drop-arrow
            bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width - 12, bounds.Height);
            // we want to draw in a rect of this size
            Rectangle outer = Rectangle.Inflate(bounds, -2, -2);
            outer.Offset(-1, 0);
            // just a rough approximation (shows an example for left-placing):
            Rectangle specimen = new Rectangle(outer.Left, outer.Top, outer.Width / 2, outer.Height / 2);
            int midHoriz = outer.Width / 4;
            int midVert = outer.Height / 4;
            // Traced for the 20x16 case, the offsets are: Bottom (5,8), Center (5,0), Left (0,4),
            // Right (10,4), Top (5,4). Tile fills outer. Stretch and any other value leave the
            // specimen at the top-left.
            switch (control.PictureAlign)
            {
                case PicturePutStyle.Bottom:
                    specimen.Offset(midHoriz, outer.Height - specimen.Height);
                    break;
                case PicturePutStyle.Center:
                    specimen.Offset(midHoriz, 0);
                    break;
                case PicturePutStyle.Left:
                    specimen.Offset(0, midVert);
                    break;
                case PicturePutStyle.Right:
                    specimen.Offset(outer.Width - specimen.Width, midVert);
                    break;
                case PicturePutStyle.Top:
                    specimen.Offset(midHoriz, midVert);
                    break;
                case PicturePutStyle.Tile:
                    specimen = outer;
                    break;
            }
            // Stretch draws two diagonal quadrants. For a 20x16 outer, a 10x8 box sits at the
            // top-left; it is then moved by its own size and resized to the remainder, giving a
            // 10x8 box at the bottom-right.
            if (PicturePutStyle.Stretch == control.PictureAlign)
            {
                g.FillRectangle(SystemBrushes.ControlLightLight, outer);
                g.DrawRectangle(SystemPens.ControlText, outer);
                specimen.Location = outer.Location;
                g.DrawRectangle(SystemPens.ControlText, specimen);
                specimen.Offset(specimen.Width, specimen.Height);
                specimen.Width = outer.Width - specimen.Width;
                specimen.Height = outer.Height - specimen.Height;
                g.DrawRectangle(SystemPens.ControlText, specimen);
            }
            else
            {
                // The specimen is drawn before the outer frame, so the frame stays on top where
                // the two edges coincide, as with Tile.
                g.FillRectangle(SystemBrushes.ControlLightLight, outer);
                g.DrawRectangle(SystemPens.ControlText, specimen);
                g.DrawRectangle(SystemPens.ControlText, outer);
            }

            if (!enabled)
            {
                PaintUtil.DrawDisabled(g, bounds);
            }
        }

    }
}
