/*
 * Shows a centered title label inside a user control that lets the mouse through. Whenever Text or
 * the control's size changes, UpdateLabel writes the text into an auto-sizing child label and
 * centers it both ways. If the text is wider than the control, UpdateLabel shortens it and adds an
 * ellipsis. Non-client hit tests are answered so that mouse input reaches what lies underneath.
 */
namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{ 
    using TitleLabel = GrapeCity.ActiveReports.Design.Advanced.Controls.PassThroughLabel;
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.ComponentModel;
    using GrapeCity.ActiveReports.Advanced.Win.Internal;

    internal class TitleBarLabelControl : UserControl
    {
        private TitleLabel _label;
        /// <summary>
        /// Keeps the full text, while the label may show a shortened copy.
        /// </summary>
        private string _text;
        private IContainer components = null;

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Bindable(true)]
        public override string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                UpdateLabel();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Bindable(true)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The label gets the font too, because the label's own font sets the width that
                // UpdateLabel measures.
                base.Font = _label.Font=value;
            }
        }

        public TitleBarLabelControl()
        {
            // InitializeComponent creates _label before it assigns Text and Size, and both of
            // those run UpdateLabel, which reads _label.
            InitializeComponent();
            UpdateLabel();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateLabel();
        }

        /// <summary>
        /// The label is AutoSize, so assigning Text updates its Width before it is measured. For
        /// example, a control 524 wide with a label 80 wide gives Left (524 - 80) / 2 = 222.
        /// </summary>
        private void UpdateLabel()
        {
            _label.Text = _text;
            
            var x = (this.Width - _label.Width) / 2;

            if (x >= 0)
            {
                _label.Left = x;
            }
            else
            {
                // The text is too wide, so one character at a time is dropped and "..." is
                // appended until the label fits. If not even one character fits, the loop stops at
                // an empty string and only "..." is shown. A null or empty _text skips the loop.
                _label.Left = 0;
                var r = _text;
                while (!string.IsNullOrEmpty(r))
                {
                    r = r.Substring(0, r.Length - 1);
                    _label.Text = r + "...";
                    if (_label.Width <= this.Width)
                        break;
                }
            }

            var y = (this.Height - _label.Height) / 2;
            _label.Top = y;
        }

        const int WM_NCHITTEST = 0x0084;
        protected override void WndProc(ref Message m)
        {
            // Ignore mouse events
            if (m.Msg == WM_NCHITTEST)
            {
                // -1 is HTTRANSPARENT, so Windows sends the hit test, and with it mouse clicks, to
                // the window underneath.
                m.Result = (System.IntPtr)(-1);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._label = new TitleLabel();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this._label.AutoSize = true;
            this._label.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this._label.Location = new Point(243, 5);
            this._label.Name = "_label";
            this._label.Size = new Size(80, 15);
            this._label.TabIndex = 0;
            this._label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TitleBarLabelControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this._label);
            this.Name = "TitleBarLabel";
            this.Size = new Size(524, 23);
            this.Text = "ActiveReports";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
