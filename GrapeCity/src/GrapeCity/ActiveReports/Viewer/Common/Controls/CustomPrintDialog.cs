/*
 * Shows the native Windows print dialog through a hook procedure that hides the dialog's
 * Properties button, puts its own button in the same place, and adds an Advanced button to the
 * left of OK. RunDialog gets the native settings from CustomPrinterSettings, runs PrintDlg with
 * PrintCustomizationMethod as the hook, and then writes the results back into the same state
 * object. While the dialog is open, the hook and the button handlers work on PrinterSettingsTemp
 * and the per-printer PaperSources map. Reset returns the options to their defaults before the
 * next run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using static GrapeCity.ActiveReports.Viewer.Common.Internal.emc;

namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
	[ToolboxItem(false)]
	internal class CustomPrintDialog: CommonDialog
	{
		private const int PrintRangeMask = PD_SELECTION | PD_PAGENUMS | PD_CURRENTPAGE;
		/// <summary>
		/// Shared by RunDialog, the hook and both button handlers, and kept for the life of this
		/// instance, so it is reused from one run to the next.
		/// </summary>
		public readonly PrintDialogState CustomPrinterSettings = new PrintDialogState();

		static CustomPrintDialog()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}
		internal IApplicationContext Context { get; set; }

		private readonly Button _advancedButton = new Button();
		public Action<PrinterSettings> AdvancedButtonAction { get; set; }

		private readonly Button _propertiesButton = new Button();
		private EventHandler _propertiesClickHandler;
		private EventHandler _advancedClickHandler;
		/// <summary>
		/// Handle of the control that WM_INITDIALOG names in wparam; focus goes back to it when
		/// CDM_SETDEFAULTFOCUS comes through the hook.
		/// </summary>
		private nint _defaultControlHwnd;

		/// <summary>
		/// Called for each message the print dialog receives; it returns zero every time, so the
		/// dialog's own procedure still handles each message after this code has run.
		/// </summary>
		private nint PrintCustomizationMethod(nint hdlg, int msg, nint wparam, nint lparam)
		{
			switch (msg)
			{
				// The high word of wparam is the notification code, so this case only runs when
				// the printer combo box selection changes.
				case WM_COMMAND when HiWord((uint) wparam) == CBN_SELCHANGE:
				{
					var printerName = GetPrinterName(hdlg);
					// Only a real name change resets values, so picking the same printer again
					// keeps any edits already made in PrinterSettingsTemp.
					if (CustomPrinterSettings.PrinterSettingsTemp.PrinterName != printerName)
					{
						// select new printer in dialog
						CustomPrinterSettings.PrinterSettingsTemp.PrinterName = printerName;
						// A fresh PrinterSettings gives the new printer's default colour. The
						// paper source comes from the cache instead, and only printers that passed
						// IsValid are in it; any other printer keeps the earlier source.
						var printerSettings = new PrinterSettings() { PrinterName = printerName };
						CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.Color = printerSettings.DefaultPageSettings.Color;
						if (CustomPrinterSettings.PaperSources.ContainsKey(printerName))
						{
							CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource = CustomPrinterSettings.PaperSources[printerName];
						}
					}
					break;
				}
				case WM_INITDIALOG:
				{
					//hide properties button
					var resetButton = GetDlgItem(hdlg, RESID_PROPERTIES);
					// Converted to dialog client coordinates, so the replacement button covers
					// exactly the spot of the hidden one.
					var resetRec = GetWindowRect(hdlg, resetButton);
					var text = GetWindowText(resetButton);
					ShowWindow(resetButton, ShowWindowCommands.Hide);

					//add custom button
					SetParent(_propertiesButton.Handle, hdlg);
					_propertiesButton.Size = resetRec.Size;
					_propertiesButton.Location = resetRec.Location;
					_propertiesButton.Visible = true;
					_propertiesButton.Text = text;
					_propertiesButton.Font = SystemFonts.DialogFont;
					// Each run sends WM_INITDIALOG to the same Button instances, so the old
					// handler is removed first; otherwise one click would fire once for every
					// earlier run. The new lambda captures this run's dialog handle and lparam.
					_propertiesButton.Click -= _propertiesClickHandler;
					_propertiesClickHandler = (sender, args) => OnPropertiesButtonClick(hdlg, lparam);
					_propertiesButton.Click += _propertiesClickHandler;

					//add advanced button
					var okButton = GetDlgItem(hdlg, RESID_OK);
					var okRec = GetWindowRect(hdlg, okButton);
					var cancelButton = GetDlgItem(hdlg, RESID_CANCEL);
					var cancelRec = GetWindowRect(hdlg, cancelButton);
					// The gap between OK and Cancel is reused to the left of OK. Example: OK from
					// 200 to 275 (width 75) and Cancel at 281 give padding 6 and an Advanced width
					// of 90, so its left edge is 200 - 6 - 90 = 104.
					var padding = cancelRec.Left - okRec.Right;

					SetParent(_advancedButton.Handle, hdlg);
					_advancedButton.Size = new Size((int) (okRec.Width * 1.2), okRec.Height);
					_advancedButton.Location = new Point(okRec.Left - padding - _advancedButton.Width, okRec.Top); 
					_advancedButton.Visible = AdvancedButtonAction != null;
					_advancedButton.Text = Resources.CustomPrintDialog_AdvancedButtonText;
					_advancedButton.Font = SystemFonts.DialogFont;
					_advancedButton.Click -= _advancedClickHandler;
					// The action gets the working copy PrinterSettingsTemp, not the caller-facing
					// PrinterSettings.
					_advancedClickHandler = (sender, args) => AdvancedButtonAction(CustomPrinterSettings.PrinterSettingsTemp);
					_advancedButton.Click += _advancedClickHandler;
					break;
				}
			}

			if (msg == WM_INITDIALOG)
			{
				MoveToScreenCenter(hdlg);
				_defaultControlHwnd = wparam;
				SetFocus(new HandleRef(null, wparam));
			}
			else if (msg == WM_SETFOCUS)
			{
				// Posting defers the focus change until the dialog has finished its own focus
				// handling; the posted message comes back through this hook to the branch below.
				PostMessage(new HandleRef(null, hdlg), CDM_SETDEFAULTFOCUS, 0, 0);
			}
			else if (msg == CDM_SETDEFAULTFOCUS)
			{
				SetFocus(new HandleRef(this, _defaultControlHwnd));
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// Uses the working area of the screen under the mouse pointer. Example: a 1920x1040 area
		/// and a 500x400 dialog give left = (1920 - 500) / 2 = 710 and top = (1040 - 400) / 3 =
		/// 213, which puts the dialog above the vertical middle.
		/// </summary>
		private static void MoveToScreenCenter(nint hWnd)
		{
			var size = default(RECT);
			emc.GetWindowRect(hWnd, ref size);
			var mouseScreen = Screen.GetWorkingArea(Control.MousePosition);
			// center the dialog on the screen
			var left = mouseScreen.X + (mouseScreen.Width - size.right + size.left) / 2;
			var top = mouseScreen.Y + (mouseScreen.Height - size.bottom + size.top) / 3;
			SetWindowPos(new HandleRef(null, hWnd), NullHandleRef, left, top, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
		}
		/// <summary>
		/// Copies and collate are read from the dialog first so the properties dialog starts from
		/// what the user typed; UpdateUi then puts the results back into the dialog controls.
		/// </summary>
		private void OnPropertiesButtonClick(nint hdlg, nint ptrPdlg)
		{
			UpdateSettings(hdlg);
			OpenPrinterPropertiesDialog(hdlg, CustomPrinterSettings.PrinterSettingsTemp, ptrPdlg);
			UpdateUi(hdlg);
		}

		private void UpdateSettings(nint hdlg)
		{
			var copies = GetDlgItemInt(hdlg, RESID_COPIES, false, false);
			CustomPrinterSettings.PrinterSettingsTemp.Copies = (short) copies;
			var collate = IsDlgButtonChecked(hdlg, RESID_COLLATE) != 0;
			CustomPrinterSettings.PrinterSettingsTemp.Collate = collate;
		}

		private void UpdateUi(nint hdlg)
		{
			var printerName = GetPrinterName(hdlg);
			// Stores the paper source chosen in the properties dialog for this printer, so a later
			// printer switch and UpdatePrinterSettings use it again.
			CustomPrinterSettings.PaperSources[printerName] = CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource;
			SetDlgItemInt(hdlg, RESID_COPIES, (uint) CustomPrinterSettings.PrinterSettingsTemp.Copies, false);
			CheckDlgButton(hdlg, RESID_COLLATE, (uint) (CustomPrinterSettings.PrinterSettingsTemp.Collate != false ? BST_CHECKED : BST_UNCHECKED));
		}

		/// <summary>
		/// Both corners are converted from screen to parent client coordinates, and the size is
		/// measured between the converted corners.
		/// </summary>
		private static Rectangle GetWindowRect(nint hParentWnd, nint hWnd)
		{
			var rect = default(RECT);
			emc.GetWindowRect(hWnd, ref rect);
			var winformPoint = new POINT { x = rect.left, y = rect.top };
			ScreenToClient(hParentWnd, ref winformPoint);
			var winformPoint2 = new POINT { x = rect.right, y = rect.bottom };
			ScreenToClient(hParentWnd, ref winformPoint2);
			var width = winformPoint2.x - winformPoint.x;
			var height = winformPoint2.y - winformPoint.y;
			return new Rectangle(winformPoint.x, winformPoint.y, width, height);
		}

		private static string GetWindowText(nint hWnd)
		{
			var len = GetWindowTextLength(hWnd);
			// One extra character leaves room for the terminating null that the native call
			// writes.
			var caption = new StringBuilder(len + 1);
			emc.GetWindowText(hWnd, caption, caption.Capacity);
			return caption.ToString();
		}

		private static string GetPrinterName(nint hdlg)
		{
			var printerNameWindow = GetDlgItem(hdlg, RESID_PRINTERNAME);
			var printerName = GetWindowText(printerNameWindow);
			return printerName;
		}

		protected override bool RunDialog(nint hwndOwner)
		{
			var pdlg = CustomPrinterSettings.CreatePrintDlgSettings();
			pdlg.Owner = hwndOwner;

			// With no Context, no owner is registered.
			Context?.ServiceContainer.GetService<IPrintDialogOwner>().SetOwnerPrintDialog(hwndOwner);

			pdlg.Flags |= PD_ENABLEPRINTHOOK;
			pdlg.PrintHook = PrintCustomizationMethod;
			bool result;

			try
			{
				result = PrintDlg(pdlg);
				// Runs whatever PrintDlg returned, before the result is handed back.
				CustomPrinterSettings.UpdatePrinterSettings(pdlg);
			}
			catch (Exception e)
			{
				// Any failure in the native call or the write-back comes out as an
				// ApplicationException, with the original exception kept as its inner exception.
				throw new ApplicationException(
					"The current printer caused a Windows error:\n ",
					e
				);
			}

			return result;
		}

		public override void Reset()
		{
			AdvancedButtonAction = null;
			CustomPrinterSettings.AllowSomePages = false;
			CustomPrinterSettings.AllowPrintToFile = false;
			CustomPrinterSettings.AllowSelection = false;
			CustomPrinterSettings.PrintToFile = false;
			CustomPrinterSettings.ShowNetwork = true;
			CustomPrinterSettings.Document = null;
			// The Document setter has just created a new PrinterSettings, so this assignment
			// clears the field, and the getter builds a fresh instance on next use.
			// PrinterSettingsTemp and PaperSources are left alone; CreatePrintDlgSettings rebuilds
			// them.
			CustomPrinterSettings.PrinterSettings = null;
		}
	}
}
