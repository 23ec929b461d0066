/*
 * Shows one line of text centred inside the control and shortens it with a trailing "..." when it
 * is too wide. Setting Text, setting Font and resizing all lead to UpdateLabel, which puts the
 * text into an auto-sized child label and then places that label from its measured size. The
 * control reports itself transparent to hit testing, so mouse input goes to the window behind it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class TitleBarLabel : UserControl
    {
        // Fields
        private string _text;
        private IContainer components;
        private PassThroughLabel _label;

        // Properties
        [EditorBrowsable( EditorBrowsableState.Always ), Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Bindable( true )]
        public override string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // Each new value is measured and placed again at once, so the label never shows
                // stale text.
                UpdateLabel();
            }
        }

        [EditorBrowsable( EditorBrowsableState.Always ), Browsable( true ), DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ), Bindable( true )]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The font is copied to the child label because its auto-sized width is what
                // UpdateLabel measures and centres.
                base.Font = _label.Font = value;
            }
        }

        // Constructors
        public TitleBarLabel()
        {
            InitializeComponent();
            UpdateLabel();
        }

        // Methods
        protected override void OnSizeChanged( EventArgs a )
        {
            base.OnSizeChanged( a );
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            _label.Text = _text;
            // Integer centring, for example a control width of 524 and a label width of 80 give
            // Left 222.
            if( ( Width - _label.Width ) / 2 >= 0 )
            {
                _label.Left = ( Width - _label.Width ) / 2;
            }
            else
            {
                // When the centred offset would be negative, one trailing character is dropped at
                // a time and "..." is appended until the label fits; if every character is
                // dropped, the label is left showing "...".
                _label.Left = 0;
                string oText = _text;
                while( !string.IsNullOrEmpty( oText ) )
                {
                    oText = oText.Substring( 0, oText.Length - 1 );
                    _label.Text = $"{oText}...";
                    if( _label.Width <= Width )
                    {
                        break;
                    }
                }
            }

            // Vertical centring is done the same way, whether or not the text was shortened.
            _label.Top = ( Height - _label.Height ) / 2;
        }

        protected override void WndProc( ref Message a )
        {
            if( a.Msg == (int)WindowMessage.NCHITTEST )
            {
                // Answering every hit test with this value lets the window underneath receive
                // mouse messages over the whole control.
                a.Result = new IntPtr( -1 ); // HTTRANSPARENT
            }
            else
            {
                base.WndProc( ref a );
            }
        }

        protected override void Dispose( bool a )
        {
            if( a )
            {
                components?.Dispose();
            }

            base.Dispose( a );
        }

        private void InitializeComponent()
        {
            _label = new PassThroughLabel();
            SuspendLayout();
            // 
            // label
            // 
            _label.Anchor = ( AnchorStyles ) ( AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left );
            _label.AutoSize = true;
            _label.Font = new Font( "Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204 );
            _label.Location = new Point( 243, 5 );
            _label.Name = "_label";
            _label.Size = new Size( 80, 15 );
            _label.TabIndex = 0;
            _label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TitleBarLabel
            // 
            AutoScaleDimensions = new SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.Transparent;
            Controls.Add( _label );
            Name = "TitleBarLabel";
            Size = new Size( 524, 23 );
            Text = "ActiveReports";
            ResumeLayout( false );
            PerformLayout();
        }
    }
}
