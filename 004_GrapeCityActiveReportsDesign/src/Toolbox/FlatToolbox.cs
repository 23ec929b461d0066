using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
    /// <summary>
    /// Represents a custom toolbox, a control containing a set of elements located on the horizontal groups.
    /// </summary>
    public sealed partial class FlatToolbox : BaseToolbox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlatToolbox"/> class.
        /// </summary>
        public FlatToolbox() : base(true)
        {
            // Light grey background and a 9 pt Segoe UI font, which CreateButton copies onto each
            // button.
            BackColor = Color.FromArgb(241, 241, 241);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            _tooltip = new ToolTip();
        }

        /// <summary>
        /// Gets or sets a value that determines whether the toolbox is in the minimized or maximized state.
        /// </summary>
        public bool Maximized
        {
            get
            {
                return maximized;
            }

            set
            {
                maximized = value;
                // Pushes the state into every hover button already present so captions show only
                // when maximized. Buttons created later start without captions.
                CollectionHelper.ForEach<Group>(Groups, a =>
                {
                    CollectionHelper.ForEach<HoverToolButton>(a.Tools.OfType<HoverToolButton>(), b => b.IsTextShown = maximized);
                });
            }
        }

        internal override Button CreateButton(System.Drawing.Design.ToolboxItem item)
        {
            HoverToolButton btn = new HoverToolButton
            {
                Text = item.DisplayName,
                Image = DpiScaler.ScaleToCurrentDpi(item.Bitmap, item.Bitmap.Size),
                ButtonStyle = ButtonStyle.Check,
                ToolboxItem = item,
                IsTextShown = false,
                Size = DpiScaler.ScaleToCurrentDpi(new Size(220, 40)),
                FlatLook = true,
                Font = this.Font,
                ForeColor = Color.FromArgb(80, 80, 80),
                HoverColor = Color.FromArgb(216, 216, 216),
                PressColor = Color.FromArgb(224, 224, 224),
                HorizontalPadding = DpiScaler.ScaleToCurrentDpiX(15),
            };
            _tooltip.SetToolTip(btn, btn.Text);
            Controls.Add(btn);
            return btn;
        }

        /// <inheritdoc/>
        public override void AddToolboxItem(System.Drawing.Design.ToolboxItem toolboxItem, string category)
        {
            // For this category the bitmap comes from the application service by type name; if
            // there is no service or no bitmap, the item keeps its own.
            if (category == CommonResources.ActiveReportsTabNameEud)
            {
                var image = ((ApplicationService)(GlobalServices.Instance.GetService(typeof(ApplicationService)) as ToolboxBitmapService))?.GetBitmapFromType(toolboxItem.TypeName);
                if (image != null)
                    toolboxItem.Bitmap = image;
            }

            base.AddToolboxItem(toolboxItem, category);
        }

        /// <summary>
        /// Called when the mouse cursor is over the toolbox.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> with event data.</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Called when the mouse hovers over the toolbox control.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> with event data.</param>
        protected override void OnMouseHover(EventArgs e)
        {
            // The flag lets HoverTools update the tooltip only while the pointer is over the
            // toolbox.
            _hovered = true;
            Point position = PointToClient(Control.MousePosition);
            HoverTools(position.X, position.Y);
            base.OnMouseHover(e);
        }

        /// <summary>
        /// Called when the mouse cursor leaves the toolbox.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> with event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            _hovered = false;
            // Clears the tooltip so it does not stay visible after the pointer leaves.
            _tooltip.SetToolTip(this, "");
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Called when the mouse cursor moves on the toolbox.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> with event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            HoverToolsMouseMove(e);
            base.OnMouseMove(e);
        }

        private void HoverToolsMouseMove(MouseEventArgs e)
        {
            HoverTools(e.X, e.Y);
        }

        private void HoverTools(int X, int Y)
        {
            var tool = HitTest(X, Y);
            if (tool != null)
            {
                var box = tool as Tool;
                // Resetting to empty before setting the new text makes the tooltip show again for
                // the new tool; it only changes when the text differs.
                if (box != null && _tooltip.GetToolTip(this) != box.Text && _hovered)
                {
                    _tooltip.SetToolTip(this, "");
                    _tooltip.SetToolTip(this, box.Text);
                }
                else if (box == null)
                {
                    _tooltip.SetToolTip(this, "");
                }
            }
        }
    }
}
