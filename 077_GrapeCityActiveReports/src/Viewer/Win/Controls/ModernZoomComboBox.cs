/*
 * A zoom combo box that in Modern mode replaces the native list with a popup ZoomDropDownControl.
 * WndProc turns a left-button press, or a reflected drop-down notification, into a toggle of the
 * popup, and a reflected close-up notification hides it. The droppedDown flag makes repeated shows
 * or hides do nothing. Clicking a zoom button in the popup closes it, copies the button's caption
 * into Text and applies the zoom to the bound model. In any other theme, messages pass to the base
 * combo box unchanged.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
    internal class ModernZoomComboBox : TouchModeZoomComboBox, IPopupControlHost
    {
        /// <summary>
        /// 8465, used below, equals WM_REFLECT plus WM_COMMAND. The values 7 and 8 compared below
        /// are CBN_DROPDOWN and CBN_CLOSEUP.
        /// </summary>
        public const uint WM_COMMAND = 273u;
        public const uint WM_USER = 1024u;
        public const uint WM_REFLECT = 8192u;
        public const uint WM_LBUTTONDOWN = 513u;
        public const uint CBN_DROPDOWN = 7u;
        public const uint CBN_CLOSEUP = 8u;
        private PopupControl popupCtrl = new PopupControl();
        private ZoomDropDownControl dropDownCtrl = new ZoomDropDownControl(ZoomComboBox.ZoomCaptions);
        private bool droppedDown;
        public int DropDownOffsetX;
        public int DropDownOffsetY;
        public int DropDownWidth;
        public UITheme UITheme;

        public ModernZoomComboBox()
        {
            Font = DefaultFontFactory.ApplicationDefaultFont;
        }

        public override void BindToModel(ToolbarViewModel model)
        {
            ToolbarViewModel _model = model;
            base.BindToModel(_model);

            // The sender is cast to Button, so the popup must raise ButtonClicked with one of its
            // buttons. Its text becomes the zoom caption parsed by SetZoomFromText.
            dropDownCtrl.ButtonClicked += (_, __) =>
            {
                HideDropDown();
                Text = ((Button)_).Text;
                SetZoomFromText(_model);
            };
        }

        public virtual void ShowDropDown()
        {
            if (popupCtrl == null)
                return;

            if (droppedDown)
                return;

            // The popup opens at the combo's bottom-left corner in screen coordinates, shifted by
            // the public offsets.
            Point pointToScreen = this.PointToScreen(new Point(0, this.Height));
            dropDownCtrl.Width = DropDownWidth;
            popupCtrl.Show(dropDownCtrl, pointToScreen.X + DropDownOffsetX, pointToScreen.Y + DropDownOffsetY, this.Width, this.Height);
            droppedDown = true;
            popupCtrl.PopupControlHost = this;
        }

        public virtual void HideDropDown()
        {
            if (popupCtrl == null)
                return;
            if (!droppedDown)
                return;
            popupCtrl.Hide();
            droppedDown = false;
        }

        public static uint HIWORD(int n)
        {
            // The notification code sits in the high word of WParam. For example, 0x00070000
            // yields 7.
            return (uint)(n >> 16 & (int)ushort.MaxValue);
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            if (UITheme == UITheme.Modern)
            {
                // Returning false for the reflected drop-down notification skips base
                // pre-processing of that message in Modern mode.
                if ((long)msg.Msg == 8465L)
                {
                    if (HIWORD((int)msg.WParam) == 7U)
                        return false;
                }
            }
            return base.PreProcessMessage(ref msg);
        }

        private void AutoDropDown()
        {
            if (popupCtrl != null && popupCtrl.Visible)
                HideDropDown();
            else
                ShowDropDown();
        }

        protected override void WndProc(ref Message m)
        {
            if (UITheme == UITheme.Modern)
            {
                // In Modern mode, a left-button press toggles the popup and returns without
                // calling base, so the native list never opens.
                if ((long)m.Msg == 513L)
                {
                    AutoDropDown();
                    return;
                }
                if ((long)m.Msg == 8465L)
                {
                    uint num = HIWORD((int)m.WParam);
                    if (num != 7U)
                    {
                        if (num == 8U)
                        {
                            HideDropDown();
                            return;
                        }
                    }
                    else
                    {
                        AutoDropDown();
                        return;
                    }
                }
            }
            base.WndProc(ref m);
        }
    }
}
