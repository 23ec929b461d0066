/*
 * In Touch mode, replaces the native zoom list with a popup ZoomDropDownControl. Left mouse
 * presses and reflected drop-down notifications toggle the popup, close-up notifications hide it,
 * and other modes fall through to normal combo box handling. Clicking a zoom button in the popup
 * closes it, copies the button text into the box and applies that text to the toolbar model. The
 * droppedDown flag keeps ShowDropDown and HideDropDown from acting twice.
 */
using GrapeCity.ActiveReports.Viewer.Win.Views;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class ModernZoomComboBox : TouchModeZoomComboBox, IPopupControlHost
	{
		public override void BindToModel(ToolbarViewModel model)
		{
			base.BindToModel(model);
			EventHandler buttonClicked = (sender, e) =>
			{
				this.HideDropDown();
				this.Text = ((Button)sender).Text;
				this.SetZoomFromText(model);
			};
			dropDownCtrl.ButtonClicked += buttonClicked;
			// The wrapper holds the code that removes the click handler, stored with the other
			// bindings.
			_bindings.Add(new EventHandlerWrapper(() =>
			{
				dropDownCtrl.ButtonClicked -= buttonClicked;
			}));

		}
		private bool droppedDown = false;

		public int DropDownOffsetX = 0;
		public int DropDownOffsetY = 0;
		public int DropDownWidth = 0;
		public UITheme UITheme;
		PopupControl popupCtrl = new PopupControl();
		ZoomDropDownControl dropDownCtrl = new ZoomDropDownControl(ZoomComboBox.ZoomCaptions);

		public ModernZoomComboBox() : base()
		{ 
			this.Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		public virtual void ShowDropDown()
		{
			if (this.popupCtrl != null)
			{
				if (!droppedDown)
				{
					// The popup is placed just below the box in screen coordinates, shifted by the
					// two offsets.
					Point p1 = base.PointToScreen(new Point(0, base.Height));

					//fix width, the width not able to modify when it's in a popup control.
					this.dropDownCtrl.Width = DropDownWidth;
					popupCtrl.Show(dropDownCtrl, p1.X + this.DropDownOffsetX, p1.Y + this.DropDownOffsetY, base.Width, base.Height);
					droppedDown = true;
					popupCtrl.PopupControlHost = this;
				}
			}
		}

		public virtual void HideDropDown()
		{
			if (this.popupCtrl != null)
			{
				if (this.droppedDown)
				{
					this.popupCtrl.Hide();
					this.droppedDown = false;
				}
			}
		}

		/// <summary>
		/// Returns the high 16 bits, where a command message's wParam carries the notification
		/// code; 0x00070000 gives 7.
		/// </summary>
		public static uint HIWORD(int n)
		{
			return (uint)(n >> 16) & 0xffff;
		}

		public override bool PreProcessMessage(ref Message m)
		{
			//process closeup and drop down message.
			if (this.UITheme == UITheme.Touch)
			{
				if (m.Msg == WM_COMMAND + WM_REFLECT)
				{
					uint p = HIWORD((int)m.WParam);

					//when click the button, not process the PreMessage.
					if (p == CBN_DROPDOWN)
					{
						return false;
					}
				}
			}

			return base.PreProcessMessage(ref m);
		}

		public const uint WM_COMMAND = 0x0111;
		public const uint WM_USER = 0x0400;
		public const uint WM_REFLECT = 0x2000;
		public const uint WM_LBUTTONDOWN = 0x0201;

		public const uint CBN_DROPDOWN = 0x0007;
		public const uint CBN_CLOSEUP = 0x0008;

		private void AutoDropDown()
		{
			if (this.popupCtrl != null)
			{
				// Toggles on the popup's Visible state rather than on droppedDown.
				if (this.popupCtrl.Visible)
				{
					this.HideDropDown();
				}
				else
				{
					this.ShowDropDown();
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (UITheme == UITheme.Touch)
			{
				// The press is consumed, so the base control never handles it and the popup
				// toggles instead.
				if (m.Msg == WM_LBUTTONDOWN)
				{
					this.AutoDropDown();
					return;
				}
				else if (m.Msg == WM_COMMAND + WM_REFLECT)
				{
					uint p = HIWORD((int)m.WParam);
					switch (p)
					{
						case CBN_DROPDOWN:
							this.AutoDropDown();
							return;
						case CBN_CLOSEUP:
							this.HideDropDown();
							return;
					}
				}
			}

			base.WndProc(ref m);
		}
	}
}
