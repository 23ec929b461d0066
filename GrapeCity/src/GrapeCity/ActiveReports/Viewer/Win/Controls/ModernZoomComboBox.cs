/*
 * A zoom combo box that, in the Modern theme, replaces the native list with a ZoomDropDownControl
 * shown in a PopupControl below the box. WndProc catches a left mouse press and the reflected
 * CBN_DROPDOWN to open or close the popup, and CBN_CLOSEUP to hide it. A button click in the
 * popup, wired up by BindToModel, closes the popup, copies that button's text into Text and
 * applies it as the zoom. Other themes use the base message handling.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

// Field 'XXX' is never assigned to, and will always have its default value 'YYY'.
#pragma warning disable 0649

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class ModernZoomComboBox : TouchModeZoomComboBox, IPopupControlHost
	{
		/// <summary>
		/// Tracks whether this control has shown the popup, so Show and Hide are not called twice
		/// in a row.
		/// </summary>
		private bool droppedDown;
		public int DropDownOffsetX;
		public int DropDownOffsetY;
		public int DropDownWidth;
		public UITheme UITheme;
		public const uint WM_COMMAND = 0x111;
		public const uint WM_USER = 0x400;
		public const uint WM_REFLECT = 0x2000;
		public const uint WM_LBUTTONDOWN = 0x201;
		public const uint CBN_DROPDOWN = 0x7;
		public const uint CBN_CLOSEUP = 0x8;

		private PopupControl popupCtrl = new PopupControl();
		private ZoomDropDownControl dropDownCtrl =
			new ZoomDropDownControl(ZoomComboBox.ZoomCaptions);

		public ModernZoomComboBox()
		{
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		public override void BindToModel(ToolbarViewModel model)
		{
			ToolbarViewModel fastTaskModel = model;
			base.BindToModel(fastTaskModel); // this bind `Text` property of combobox
			// The handler captures the bound model, so a popup click applies the zoom to that
			// model.
			this.dropDownCtrl.ButtonClicked += (sender, e) =>
			{
				this.HideDropDown();
				this.Text = ((Button)sender).Text;
				this.SetZoomFromText(fastTaskModel);
			};
		}

		public virtual void ShowDropDown()
		{
			if (popupCtrl != null)
			{
				if (!droppedDown)
				{
					// The popup is anchored at the box's bottom-left corner in screen coordinates,
					// moved by the offset fields; DropDownWidth sets the popup's width.
					var pt = PointToScreen(new Point(0, Height));
					dropDownCtrl.Width = DropDownWidth;
					popupCtrl.Show(dropDownCtrl, pt.X + DropDownOffsetX, pt.Y + DropDownOffsetY, Width, Height);
					droppedDown = true;
					popupCtrl.PopupControlHost = this;
				}
			}
		}

		public virtual void HideDropDown()
		{
			if (popupCtrl != null)
			{
				if (droppedDown)
				{
					popupCtrl.Hide();
					droppedDown = false;
				}
			}
		}

		public static uint HIWORD(int value)
		{
			// Takes the high word of wParam, which holds the notification code of a WM_COMMAND.
			// For example, 0x00070005 gives 7, which is CBN_DROPDOWN.
			return (uint)(value >> 16) & 0xffff;
		}

		public override bool PreProcessMessage(ref Message msg)
		{
			if (UITheme == UITheme.Modern)
			{
				// WM_COMMAND plus WM_REFLECT is the command notification that Windows Forms
				// reflects back to the combo box.
				if (msg.Msg == WM_COMMAND + WM_REFLECT)
				{
					if (HIWORD(msg.WParam.ToInt32()) == CBN_DROPDOWN)
					{
						return false; // no default drop down on CBN_DROPDOWN.
					}
				}
			}
			return base.PreProcessMessage(ref msg);
		}

		private void AutoDropDown()
		{
			if (popupCtrl != null)
			{
				// The toggle checks the popup's Visible state rather than droppedDown.
				if (popupCtrl.Visible)
				{
					HideDropDown();
					return;
				}
			}

			ShowDropDown();
		}

		protected override void WndProc(ref Message m)
		{
			if (UITheme == UITheme.Modern)
			{
				if (m.Msg == WM_LBUTTONDOWN)
				{
					AutoDropDown();
					// Returning without calling base.WndProc keeps the native list from opening on
					// the click.
					return;
				}
				else if (m.Msg == WM_COMMAND + WM_REFLECT)
				{
					switch (HIWORD(m.WParam.ToInt32()))
					{
						case CBN_DROPDOWN:
							AutoDropDown();
							return;

						case CBN_CLOSEUP:
							HideDropDown();
							return;
					}
				}
			}
			base.WndProc(ref m);
		}
	}
}
