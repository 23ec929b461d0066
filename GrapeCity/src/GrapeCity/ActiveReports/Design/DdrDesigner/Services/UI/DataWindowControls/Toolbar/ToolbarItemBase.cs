/*
 * Base for toolbar items that are backed by a real WinForms control. It keeps that Control in step
 * with the item by moving it between the parent toolbars' Controls collections, copying bounds,
 * tab index, visibility and CausesValidation, and reading focus from it. OnClick raises the
 * parent's item command only for an enabled item that has a parent, and painting is handed to the
 * parent's renderer. The item owns its Image and its Control and disposes both.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar
{
    internal class ToolbarItemBase : ToolbarExItem
    {
        private Image _image;

        /// <summary>
        /// Read by ToolbarDropDown's click handler so it takes focus even when the control does not
        /// cause validation.
        /// </summary>
        private bool _forceFocus;

        /// <summary>
        /// The width and height of each item in pixels.
        /// </summary>
        protected const int ItemSize = 20;

        /// <summary>Creates an instance of <see cref="ToolbarItemBase" /> class.</summary>
        public ToolbarItemBase()
        {
            _image = null;
        }

        private delegate void SetVisibilityDelegate(bool value);

        /// <summary>The flag of need of focus control to handle proper operations in some cases.</summary>
        internal bool ForceFocus
        {
            get { return _forceFocus; }
            set { _forceFocus = value; }
        }

        #region Properties

        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        #endregion

        #region ToolbarExItem

        /// <summary>
        /// The control leaves the old toolbar before joining the new one; either side may be null,
        /// so attaching, detaching and moving all take this path.
        /// </summary>
        protected override void OnParentChanging(ToolbarEx oldValue, ToolbarEx newValue)
        {
            base.OnParentChanging(oldValue, newValue);

            if (oldValue != null)
            {
                oldValue.Controls.Remove(Control);
            }

            if (newValue != null)
            {
                newValue.Controls.Add(Control);
            }
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // The control is a child of the toolbar, so the item's Bounds serve directly as its
            // location and size in the toolbar's client area.
            Control.SetBounds(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
        }

        internal void OnClick()
        {
            // Clicks on an item without a parent, or on a disabled item, are dropped silently.
            if (Parent != null)
            {
                if (Enabled)
                {
                    Parent.OnItemCommand(this);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            ToolbarExItemRenderArgs renderArgs =
                new ToolbarExItemRenderArgs(Parent, e.ClipRectangle, e.Graphics, this);
            Parent.Renderer.RenderToolbarButton(renderArgs);
        }

        public override bool Focused { get { return Control.Focused; } }

        public override int TabIndex
        {
            get { return base.TabIndex; }
            set
            {
                base.TabIndex = value;
                Control.TabIndex = value;
            }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set
            {
                base.Visible = value;
                SetVisibilitySafely(value);
            }
        }

        /// <summary>
        /// Control.Invoke blocks until the UI thread runs the delegate, which re-enters this method
        /// with InvokeRequired false and sets Visible there.
        /// </summary>
        private void SetVisibilitySafely(bool val)
        {
            if (Control.InvokeRequired)
            {
                SetVisibilityDelegate d = SetVisibilitySafely;
                Control.Invoke(d, val);
                return;
            }

            Control.Visible = val;
        }

        public bool CausesValidation
        {
            get { return Control.CausesValidation; }
            set { Control.CausesValidation = value; }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The image is nulled after disposal so a second Dispose call does not dispose it
                // again.
                if (_image != null)
                {
                    _image.Dispose();
                    _image = null;
                }
                if (Control != null)
                {
                    Control.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
