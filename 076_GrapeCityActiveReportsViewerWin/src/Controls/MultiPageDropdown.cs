/*
 * Drop-down that hosts a GridSizeEditor for picking a grid size. It re-raises the editor's
 * selection and cancel as its own events and then closes itself. SetMode stores the theme, which
 * decides the drop-down shadow, the window class style read in CreateParams, and whether WndProc
 * makes DWM frame calls during non-client painting. CreateParams caches its Aero check in a field
 * that WndProc reads later.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal sealed class MultiPageDropdown : ToolStripDropDown
    {
        private readonly GridSizeEditor _editor;

        public MultiPageDropdown()
        {
            DropShadowEnabled = false;

            _editor = new GridSizeEditor(ModernColors.Secondary);

            // The editor's sender is dropped, so subscribers see this drop-down as the sender.
            _editor.GridSizeSelected += (sender, args) => InvokeGridSizeSelected(args);
            _editor.GridSizeSelectionCancelled += (sender, args) => InvokeGridSizeCancelled(args);

            Items.Add(new ToolStripControlHost(_editor));
        }

        public event EventHandler<GridSizeEventArgs> GridSizeSelected;

        public event EventHandler<EventArgs> GridSizeCancelled;

        private UITheme _mode = UITheme.Modern;
        /// <summary>
        /// Only the shadow flag changes at once. CreateParams is read when the window handle is
        /// created, so the class style follows the new mode only for a handle created afterwards.
        /// </summary>
        public void SetMode(UITheme mode)
        {
            _mode = mode;
            switch (mode)
            {
                case UITheme.Modern:
                    DropShadowEnabled = false;
                    break;
                default:
                    DropShadowEnabled = true;
                    break;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int CellSize
        {
            get => _editor.CellSize;
            set => _editor.CellSize = value;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int CellSpacing
        {
            get => _editor.CellSpacing;
            set => _editor.CellSpacing = value;
        }

        /// <summary>
        /// Subscribers run before the drop-down closes; a cancel closes with CloseCalled and a
        /// selection with ItemClicked.
        /// </summary>
        private void InvokeGridSizeCancelled(EventArgs e)
        {
            GridSizeCancelled?.Invoke(this, e);
            Close(ToolStripDropDownCloseReason.CloseCalled);
        }

        private void InvokeGridSizeSelected(GridSizeEventArgs e)
        {
            GridSizeSelected?.Invoke(this, e);
            Close(ToolStripDropDownCloseReason.ItemClicked);
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);

            // Only a ToolStripProfessionalRenderer supplies a color table; with any other renderer
            // the editor keeps its current back color.
            var renderer = Renderer as ToolStripProfessionalRenderer;
            if (renderer != null)
            {
                _editor.BackColor = renderer.ColorTable.ToolStripDropDownBackground;
            }
        }

        /// <summary>
        /// Set only in the non-Office branch of CreateParams and read by WndProc; it stays false
        /// until that branch has run.
        /// </summary>
        bool m_aeroEnabled;

        protected override CreateParams CreateParams
        {
            get
            {
                if (_mode == UITheme.Office)
                {
                    return base.CreateParams;
                }

                m_aeroEnabled = WinUtils.CheckAeroEnabled();
                CreateParams cp = base.CreateParams;
                if (!m_aeroEnabled)
                {
                    // Without Aero composition, the system drop-shadow class style is added to the
                    // window class.
                    cp.ClassStyle |= (int)WinUtils.CS_DROPSHADOW;
                }

                return cp;
            }
        }
        protected override void WndProc(ref Message m)
        {
            if (_mode == UITheme.Modern)
            {
                switch (m.Msg)
                {
                    case WinUtils.WM_NCPAINT:
                        // On each non-client paint in Modern mode with Aero on, a DWM window
                        // attribute is set and the frame is extended 2 pixels into the client area
                        // on every side. Both return values are discarded, and the message still
                        // reaches base.WndProc.
                        if (m_aeroEnabled)
                        {
                            int val = 3;
                            _ = WinUtils.DwmSetWindowAttribute(Handle, 33, ref val, 4);

                            var m11 = new WinUtils.MARGINS()
                            {
                                bottomHeight = 2,
                                leftWidth = 2,
                                rightWidth = 2,
                                topHeight = 2
                            };
                            _ = WinUtils.DwmExtendFrameIntoClientArea(Handle, ref m11);
                        }
                        break;
                }
            }

            base.WndProc(ref m);
        }
    }
}
