/*
 * A pop-up list of zoom buttons built by SetZoomButtons from strings such as percentages. A mouse
 * click on a button asks the designer to apply that zoom and then calls ClickAction. The panel
 * also listens for the designer's ZoomChanged event to mark the button whose number equals Zoom
 * times 100. OnPaint draws a light grey border through a device context taken straight from the
 * window handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    internal class ZoomPopupPanel : PopUpPanel
    {
        /// <summary>
        /// OnPaint gets a device context with GetDCEx and must hand it back with ReleaseDC.
        /// </summary>
        [DllImport( "User32.dll" )]
        internal static extern IntPtr GetDCEx( IntPtr hwnd, IntPtr hrgnclip, int flags );
        [DllImport( "User32.dll" )]
        internal static extern int ReleaseDC( IntPtr hwnd, IntPtr hdc );

        private readonly FlatDesigner _reportDesigner;
        /// <summary>
        /// Called with the zoom text after the designer has been asked to apply it.
        /// </summary>
        public Action<string> ClickAction;
        private IContainer components;

        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );
            var hWnd = Handle;
            var hwndClip = IntPtr.Zero;
            var dcx = DeviceContextValues.Window | DeviceContextValues.Cache | DeviceContextValues.LockWindowUpdate;
            var borderColor = Color.FromArgb( 224, 224, 224 );
            var hdc = GetDCEx( hWnd, hwndClip, (int)dcx );
            using( var gx = Graphics.FromHdc( hdc ) )
            {
                // Width-1 and Height-1 keep the right and bottom edges of the 1-pixel pen inside
                // the window.
                var rect = new Rectangle( 0, 0, Width - 1, Height - 1 );
                using( var pen = new Pen( borderColor, 1 ) )
                {
                    gx.DrawRectangle( pen, rect );
                }
            }
            // Released after the Graphics wrapper is disposed, pairing each GetDCEx.
            ReleaseDC( hWnd, hdc );
        }

        public ZoomPopupPanel( FlatDesigner reportDesigner )
        {
            InitializeComponent();
            _reportDesigner = reportDesigner;
            if( _reportDesigner != null )
            {
                _reportDesigner.ZoomChanged += OnZoomChanged;
            }
            // Scales the size taken from resources in InitializeComponent.
            Size = DpiScaler.ScaleToCurrentDpi( Size );
        }

        private void OnZoomChanged( object sender, EventArgs e )
        {
            foreach( var button in Controls.OfType<HoverButton>() )
            {
                button.Active = IsCurrentZoom( button.Text );
            }
        }

        private bool IsCurrentZoom( string zoomValue )
        {
            // Spaces and percent signs are trimmed, so " 150% " becomes 150 and matches a Zoom of
            // 1.5; text that does not parse becomes 0.
            int.TryParse( zoomValue.Trim( '%', ' ' ), out int intZoomValue );
            return _reportDesigner != null && intZoomValue == _reportDesigner.Zoom * 100;
        }

        public void SetZoomButtons( List<string> dynamicButtons )
        {
            const int buttonDefaultHeight = 24;
            const int buttonDefaultWidth = 56;
            foreach( string zoom in dynamicButtons )
            {
                var button = new HoverButton { blockClick = true };
                button.Size = DpiScaler.ScaleToCurrentDpi( new Size( buttonDefaultWidth, buttonDefaultHeight ) );
                button.Dock = DockStyle.Top;
                button.Font = new Font( "Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 204 );
                button.FlatAppearance.BorderSize = 0;
                button.ActiveColor = Color.FromArgb( 175, 175, 175 );
                button.Text = zoom;
                button.Active = IsCurrentZoom( zoom );
                button.Click += ( sender, args ) =>
                {
                    // Only clicks that carry mouse event data apply a zoom; a Click raised with
                    // plain EventArgs is ignored.
                    if( !( args is MouseEventArgs ))
                    {
                        return;
                    }
                    _reportDesigner.ExecuteAction( DesignerAction.ZoomValue, zoom );
                    ClickAction?.Invoke(zoom);
                };
                Controls.Add( button );
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ZoomPopupPanel ) );
            SuspendLayout();
            // 
            // ZoomPopupPanel
            // 
            resources.ApplyResources( this, "$this" );
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = Color.FromArgb( 241, 241, 241 );
            BorderStyle = BorderStyle.FixedSingle;
            Name = "ZoomPopupPanel";
            ResumeLayout( false );
        }
    }
}
