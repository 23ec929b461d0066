/*
 * A toolbar button whose on-screen part is a private ToolStrip subclass, which ToolbarItemBase
 * hosts in the parent toolbar through the Control property. Mouse clicks, and the Return and Space
 * keys, go through the inner OnClick. That handler may take focus first, then passes the click to
 * the owner's OnClick so the parent toolbar receives the item command. Focus and hover changes
 * only trigger a repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls.Toolbar
{
    internal class ToolbarDropDown : ToolbarItemBase
    {
        private readonly ToolbarDropDownControl _dropDownControl;

        /// <summary>Creates an instance of <see cref="ToolbarDropDown "/> class.</summary>
        public ToolbarDropDown()
        {
            // Created before Bounds is assigned, because ToolbarItemBase.OnBoundsChanged calls
            // Control.SetBounds and Control returns this field.
            _dropDownControl = new ToolbarDropDownControl(this);
            Bounds = new Rectangle(0, 0, ItemSize, ItemSize);
        }

        #region ToolbarItemBase

        internal override Control Control { get { return _dropDownControl; } }

        #endregion

        private sealed class ToolbarDropDownControl : ToolStrip
        {
            private readonly ToolbarDropDown _owner;

            public ToolbarDropDownControl(ToolbarDropDown owner)
            {
                _owner = owner;
                SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
                SetStyle(ControlStyles.Opaque, false);
                // Transparent is accepted only because SupportsTransparentBackColor was set above;
                // without that style WinForms throws on this assignment.
                BackColor = Color.Transparent;
                AccessibleRole = AccessibleRole.PushButton;
            }

            protected override void OnClick(EventArgs e)
            {
                try
                {
                    // Focus is taken when the control causes validation or the owner asks for it;
                    // a cancelled validation of the previously focused control leaves this control
                    // unfocused.
                    if (CausesValidation || _owner.ForceFocus)
                    {
                        Focus();
                    }
                }
                catch (NullReferenceException) { }

                // With CausesValidation set, a click that did not obtain focus is dropped, so
                // neither the Click event nor the owner's command fires.
                if (!Focused && CausesValidation)
                {
                    return;
                }

                base.OnClick(e);
                _owner.OnClick();
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                Invalidate();
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);
                Invalidate();
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                Invalidate();
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                Invalidate();
            }

            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                // Only exact matches count, so Shift+Space or Ctrl+Return fall through to the
                // base; returning true marks the key handled after it has run the same path as a
                // click.
                if (keyData == Keys.Return || keyData == Keys.Space)
                {
                    OnClick(EventArgs.Empty);
                    return true;
                }

                return base.ProcessCmdKey(ref msg, keyData);
            }
        }
    }
}
