/*
 * Shows title text centered in the control, shortening it with an ellipsis when it is too wide.
 * The full text is kept in _text and shown through an auto-sized inner label. Every text or size
 * change recenters the label. If the label is wider than the control, characters are dropped until
 * it fits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Advanced.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal partial class TitleBarLabel : UserControl
    {
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Bindable(true)]
        public override string Text
        {
            get { return _text; }
            set
            {
                // Keeping the full text lets a later widening show more of it again.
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
            get { return base.Font; }
            // The font also goes to the inner label, whose width drives centering; layout is
            // redone only on the next text or size change.
            set { base.Font = _label.Font = value; }
        }

        public TitleBarLabel()
        {
            InitializeComponent();
            UpdateLabel();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateLabel();
        }

        void UpdateLabel()
        {
            _label.Text = _text;
            // Relies on the label's AutoSize so its Width follows its text. For example, a width
            // of 524 and a label of 80 give Left 222.
            var newLeft = (Width - _label.Width) / 2;
            if (newLeft >= 0)
                _label.Left = newLeft;
            else
            {
                _label.Left = 0;
                var tmp = _text;
                // Drops one character per pass and re-measures; if nothing fits, only "..."
                // remains.
                while (!string.IsNullOrEmpty(tmp))
                {
                    tmp = tmp.Substring(0, tmp.Length - 1);
                    _label.Text = tmp + "...";
                    if (_label.Width <= Width)
                        break;
                }
            }

            var newTop = (Height - _label.Height) / 2;
            _label.Top = newTop;
        }

        protected override void WndProc(ref Message m)
        {
            // WM_NCHITTEST
            if (m.Msg == 0x84) {
                // Hit tests fall through to the window beneath, so the label does not take mouse
                // input itself.
                m.Result = new IntPtr(-1);
                return;
            }
            base.WndProc (ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._label = new GrapeCity.ActiveReports.Design.Advanced.Controls.PassThroughLabel();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this._label.AutoSize = true;
            this._label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._label.Location = new System.Drawing.Point(243, 5);
            this._label.Name = "_label";
            this._label.Size = new System.Drawing.Size(80, 15);
            this._label.TabIndex = 0;
            this._label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TitleBarLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this._label);
            this.Name = "TitleBarLabel";
            this.Size = new System.Drawing.Size(524, 23);
            this.Text = "ActiveReports";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
