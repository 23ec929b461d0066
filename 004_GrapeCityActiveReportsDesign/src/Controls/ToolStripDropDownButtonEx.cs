/*
 * Provides a tool strip drop-down button that hosts a type editor's drop-down control itself,
 * acting as the IWindowsFormsEditorService that the editor finds through GetService. When the
 * drop-down opens, the derived class's SelectValue runs its editor, and the editor calls
 * DropDownControl. DropDownControl shows the control in a small tool-window form at
 * DropDownLocation and pumps messages until that form is hidden. CloseDropDown hides the form and
 * the button's own drop-down; it is called by the editor, or by the form on a left click, on close
 * or on deactivation. Once SelectValue returns, the result is stored in Value and
 * SelectedValueChanged is raised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal abstract partial class ToolStripDropDownButtonEx : ToolStripDropDownButton, IServiceProvider, IWindowsFormsEditorService
    {
        private EventHandler _selectedValueChanged;

        /// <summary>
        /// Raised once per drop-down opening, after SelectValue has returned and Value is stored,
        /// whether or not the value actually changed.
        /// </summary>
        public event EventHandler SelectedValueChanged
        {
            add => _selectedValueChanged += value;
            remove => _selectedValueChanged -= value;
        }

        internal ToolStripDropDownButtonEx()
        {
            // Keeps the button at a fixed size instead of fitting it to its text and image;
            // derived classes can supply their own DefaultSize.
            AutoSize = false;
            DropDownOpening += OnDropDownOpening;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Moves focus to the containing tool strip before the base handling opens the
            // drop-down.
            Parent?.Focus();
            base.OnMouseDown(e);
        }

        private void OnDropDownOpening(object sender, EventArgs e)
        {
            // SelectValue blocks while the editor's control is shown (see DropDownControl), so the
            // event below fires only after the user has finished choosing.
            Value = SelectValue();
            _selectedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected abstract object SelectValue();
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal abstract object Value { get; set; }
        public override bool HasDropDownItems => true;

        /// <summary>
        /// Re-entrancy guard: hiding the form can raise its deactivate or close handlers, which
        /// call CloseDropDown again; nested calls return at once.
        /// </summary>
        private bool _closingDropDown;
        public void CloseDropDown()
        {
            if (_closingDropDown)
                return;

            try
            {
                _closingDropDown = true;

                if (_dropDownForm != null)
                {
                    if (_dropDownForm.Visible)
                    {
                        // Detaches the hosted control before hiding, which removes it from the
                        // form and unhooks the resize handler.
                        _dropDownForm.Component = null;
                        _dropDownForm.Visible = false;
                    }
                }
                HideDropDown();
            }
            finally
            {
                // Resets the guard even if hiding throws, so later closes still work.
                _closingDropDown = false;
            }
        }

        /// <summary>
        /// Created lazily on the first DropDownControl call and reused afterwards.
        /// </summary>
        private DropDownForm _dropDownForm;

        public void DropDownControl(Control ctl)
        {
            if (_dropDownForm == null)
                _dropDownForm = new DropDownForm(this);

            // Hides the form first so the control swap and the move happen off screen before it is
            // shown again.
            _dropDownForm.Visible = false;
            _dropDownForm.Component = ctl;
            _dropDownForm.Location = DropDownLocation;
            _dropDownForm.Visible = true;

            // Moves keyboard input into the hosted control, because the form itself is shown
            // without activation.
            ctl.Focus();

            // Acts as a modal loop: the editor reads its result after this call returns, so it
            // must wait until CloseDropDown hides the form. MsgWaitForMultipleObjects, given no
            // handles, sleeps for up to 250 ms or until input arrives, so the loop does not spin
            // the CPU.
            while (_dropDownForm.Visible)
            {
                Application.DoEvents();
                UnsafeNativeMethods.MsgWaitForMultipleObjects(0, 0, true, 250, 255);
            }
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // Editors that need a modal dialog cannot be used through this service.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Answers requests for the editor service with this button and passes other types to the
        /// base lookup.
        /// </summary>
        public new object GetService(Type serviceType)
        {
            if (serviceType == typeof(IWindowsFormsEditorService))
                return this;

            return base.GetService(serviceType);
        }

        /// <summary>
        /// Borderless-looking tool window that holds one editor control at a time, sized to the
        /// control plus a 2-pixel margin. It asks the service to close on a left click on its own
        /// surface, on close and on deactivation.
        /// </summary>
        internal sealed class DropDownForm : Form
        {
            private Control currentControl;
            private readonly IWindowsFormsEditorService service;

            public DropDownForm(IWindowsFormsEditorService service)
            {
                // Scales relative to 96 DPI.
                AutoScaleMode = AutoScaleMode.Dpi;
                AutoScaleDimensions = new SizeF(96f, 96f);
                this.service = service;
                InitializeComponent();
            }

            private void InitializeComponent()
            {
                StartPosition = FormStartPosition.Manual;
                currentControl = null;
                ShowInTaskbar = false;
                ControlBox = MinimizeBox = MaximizeBox = false;
                Text = string.Empty;
                BackColor = Color.White;
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
                Visible = false;
            }

            protected override bool ShowWithoutActivation => true;

            protected override void OnMouseDown(MouseEventArgs args)
            {
                if (args.Button == MouseButtons.Left)
                    service.CloseDropDown();

                base.OnMouseDown(args);
            }

            protected override void OnClosed(EventArgs args)
            {
                // Skipped once the form is hidden, because CloseDropDown hides the form before the
                // close completes.
                if (Visible)
                    service.CloseDropDown();

                base.OnClosed(args);
            }

            protected override void OnDeactivate(EventArgs args)
            {
                if (Visible)
                    service.CloseDropDown();

                base.OnDeactivate(args);
            }

            /// <summary>
            /// Replaces the hosted control. Null only removes the current one and leaves the form
            /// disabled.
            /// </summary>
            [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
            public Control Component
            {
                set
                {
                    if (currentControl != null)
                    {
                        currentControl.Resize -= OnCurrentControlResize;
                        Controls.Remove(currentControl);
                        currentControl = null;
                    }

                    if (value != null)
                    {
                        currentControl = value;
                        Controls.Add(currentControl);
                        // A 150x100 control gives a 152x102 form; setting Size runs SetBoundsCore,
                        // which also fits the control back into the form.
                        Size = new Size(currentControl.Width + 2, currentControl.Height + 2);
                        currentControl.Location = new Point(0, 0);
                        currentControl.Visible = true;
                        currentControl.Resize += OnCurrentControlResize;
                    }

                    Enabled = currentControl != null;
                }
            }

            /// <summary>
            /// Keeps the form fitted when the control resizes and moves Left by the width change so
            /// the right edge stays put. For example, a width change from 152 to 182 shifts Left 30
            /// pixels to the left.
            /// </summary>
            private void OnCurrentControlResize(object o, EventArgs e)
            {
                if (currentControl != null)
                {
                    var width = Width;
                    Size = new Size(currentControl.Width + 2, currentControl.Height + 2);
                    Left -= Width - width;
                }
            }

            /// <summary>
            /// Forces the hosted control to fill the form minus 2 pixels, then derives the final
            /// size from the control's actual size. A control that ends up zero high and is a
            /// ListBox is given one item's height, so with ItemHeight 13 the form becomes 15 high.
            /// </summary>
            protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
            {
                if (currentControl != null)
                {
                    currentControl.SetBounds(0, 0, width - 2, height - 2);
                    width = currentControl.Width + 2;
                    height = currentControl.Height;
                    if (height == 0)
                    {
                        var currentListBox = currentControl as ListBox;
                        if (currentListBox != null)
                        {
                            height = currentListBox.ItemHeight;
                            currentControl.Height = height;
                        }
                    }
                    height += 2;
                }

                base.SetBoundsCore(x, y, width, height, specified);
            }
        }

        /// <summary>
        /// Declares the native wait used by the message loop in DropDownControl.
        /// </summary>
        internal static class UnsafeNativeMethods
        {
            [System.Runtime.InteropServices.DllImport("user32.dll")]
            public static extern int MsgWaitForMultipleObjects(int nCount, int pHandles, bool bWaitAll, int dwMilliseconds, int dwWakeMask);
        }
    }
}
