/*
 * Shows the native Windows print dialog through a hook procedure and keeps it in step with a
 * shared PrintDialogState. RunDialog builds the native settings from CustomPrinterSettings and
 * installs PrintCustomizationMethod as the hook. It then calls PrintDlg and copies the result
 * back. When the dialog initialises, the hook hides the native Properties button and puts a
 * managed button with the same text and bounds in its place. It adds an optional Advanced button
 * left of OK and moves the dialog near the screen centre. Later messages keep the working copy
 * PrinterSettingsTemp in step with the printer combo, the copies box and the collate box. They
 * also return focus to the control chosen at init.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Tools;
	using GrapeCity.Viewer.Common;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;
	using Properties = GrapeCity.ActiveReports.Viewer.Common.Properties;
	using static GrapeCity.ActiveReports.Viewer.Common.Internal.NativeMethods;
	using Size = System.Drawing.Size;

	/// <summary>
	/// Print dialog with a custom printer properties button and an optional advanced button.
	/// </summary>
	[ToolboxItem(false)]
	internal class CustomPrintDialog : CommonDialog
	{
		private const int WM_SETFOCUS = 0x0007;
		private const int WM_INITDIALOG = 0x0110;
		private const int WM_COMMAND = 0x0111;
		private const int WM_RESTORE_FOCUS = 0x0451;
		private const int CBN_SELCHANGE = 1;
		private const int IDOK = 1;
		private const int IDCANCEL = 2;
		private const int PSH_PROPERTIES = 0x0401;
		private const int CHX_COLLATE = 0x0411;
		private const int CMB_PRINTERS = 0x0473;
		private const int EDT_COPIES = 0x0482;
		private const int PD_SELECTION = 0x00000001;
		private const int PD_PAGENUMS = 0x00000002;
		private const int PD_ENABLEPRINTHOOK = 0x00001000;
		private const int PD_CURRENTPAGE = 0x00400000;
		private const int SWP_NOSIZE = 0x0001;
		private const int SWP_NOZORDER = 0x0004;
		private const int SWP_NOACTIVATE = 0x0010;

		private const int PrintRangeMask = PD_PAGENUMS | PD_SELECTION | PD_CURRENTPAGE;
		private readonly Button _advancedButton = new Button();
		private readonly Button _propertiesButton = new Button();
		/// <summary>
		/// Shared by RunDialog and the hook callbacks; PrinterSettingsTemp and PaperSources are
		/// filled by CreatePrintDlgSettings inside RunDialog before PrintDlg sends any hook
		/// message, so the handlers can rely on them.
		/// </summary>
		public readonly PrintDialogState CustomPrinterSettings = new PrintDialogState();
		/// <summary>
		/// Set from the WM_INITDIALOG wparam, the control the dialog wants focused, and reused each
		/// time WM_RESTORE_FOCUS arrives.
		/// </summary>
		private IntPtr _defaultControlHwnd;
		/// <summary>
		/// The current handler is kept so InitDialog can detach it before attaching a new closure;
		/// the buttons outlive one dialog showing, and without this each showing would add another
		/// handler.
		/// </summary>
		private EventHandler _propertiesButtonClick;
		private EventHandler _advancedButtonClick;

		static CustomPrintDialog()
		{
			// Runs once before the type is first used, ahead of InitDialog reading the Advanced
			// button text from these resources.
			EmbeddedResourceManager.InjectTo(typeof(Properties.Resources));
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal IApplicationContext Context { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Action<System.Drawing.Printing.PrinterSettings> AdvancedButtonAction { get; set; }

		/// <summary>
		/// Returns zero for every message, so the default dialog procedure still processes each one
		/// after this hook.
		/// </summary>
		private IntPtr PrintCustomizationMethod(IntPtr hdlg, int msg, IntPtr wparam, IntPtr lparam)
		{
			// The high word of wparam is the notification code; a selection change on any combo
			// box reaches the handler, which does nothing unless the printer name differs.
			if (msg == WM_COMMAND && HiWord((uint)wparam) == CBN_SELCHANGE)
				OnWmCommandCBNSelchange(hdlg);
			if (msg == WM_INITDIALOG)
				InitDialog(hdlg, wparam, lparam);
			else if (msg == WM_SETFOCUS)
				PostMessage(new HandleRef(null, hdlg), WM_RESTORE_FOCUS, 0, 0);
			else if (msg == WM_RESTORE_FOCUS)
				SetFocus(new HandleRef(this, _defaultControlHwnd));
			return IntPtr.Zero;
		}

		/// <summary>
		/// wparam is the control that gets default focus; lparam is passed on to the printer
		/// properties dialog.
		/// </summary>
		private void InitDialog(IntPtr hdlg, IntPtr wparam, IntPtr lparam)
		{
			IntPtr propertiesButtonHwnd = GetDlgItem(hdlg, PSH_PROPERTIES);
			Rectangle propertiesButtonRectangle = GetWindowRect(hdlg, propertiesButtonHwnd);
			string propertiesButtonText = GetWindowText(propertiesButtonHwnd);

			// Hiding the native button and placing the managed one at the same client rectangle
			// routes clicks to OnPropertiesButtonClick.
			ShowWindow(propertiesButtonHwnd, ShowWindowCommands.Hide);
			SetParent(_propertiesButton.Handle, hdlg);
			_propertiesButton.Size = propertiesButtonRectangle.Size;
			_propertiesButton.Location = propertiesButtonRectangle.Location;
			_propertiesButton.Visible = true;
			_propertiesButton.Text = propertiesButtonText;
			_propertiesButton.Font = SystemFonts.DialogFont;
			_propertiesButton.Click -= _propertiesButtonClick;
			_propertiesButtonClick = (sender, args) => OnPropertiesButtonClick(hdlg, lparam);
			_propertiesButton.Click += _propertiesButtonClick;

			IntPtr okButtonHwnd = GetDlgItem(hdlg, IDOK);
			Rectangle okButtonRect = GetWindowRect(hdlg, okButtonHwnd);

			IntPtr cancelButtonHwnd = GetDlgItem(hdlg, IDCANCEL);
			Rectangle cancelButtonRectangle = GetWindowRect(hdlg, cancelButtonHwnd);
			// The gap between OK and Cancel is reused to place Advanced the same gap left of OK:
			// OK 200..275 and Cancel at 283 give distance 8, and a 90-wide button gets Left 200 −
			// 8 − 90 = 102.
			int distance = cancelButtonRectangle.Left - okButtonRect.Right;

			SetParent(_advancedButton.Handle, hdlg);
			// Made 1.2 times as wide as OK, so a 75-pixel OK gives 90.
			_advancedButton.Size = new Size((int) (okButtonRect.Width * 1.2), okButtonRect.Height);
			_advancedButton.Location = new System.Drawing.Point(okButtonRect.Left - distance - _advancedButton.Width,
				okButtonRect.Top);
			_advancedButton.Visible = AdvancedButtonAction != null;
			_advancedButton.Text = Properties.Resources.CustomPrintDialog_AdvancedButtonText;
			_advancedButton.Font = SystemFonts.DialogFont;
			_advancedButton.Click -= _advancedButtonClick;
			// The action receives the working copy edited during the dialog, not the settings that
			// RunDialog writes back later.
			_advancedButtonClick = (sender, args) => AdvancedButtonAction.Invoke(CustomPrinterSettings.PrinterSettingsTemp);
			_advancedButton.Click += _advancedButtonClick;

			MoveToScreenCenter(hdlg);
			_defaultControlHwnd = wparam;
			SetFocus(new HandleRef(null, wparam));
		}

		/// <summary>
		/// Centres horizontally and sets the top at one third of the free height, on the working
		/// area of the screen under the mouse. For a 1920×1040 area and a 500×400 dialog: left 710,
		/// top 213.
		/// </summary>
		private static void MoveToScreenCenter(IntPtr hWnd)
		{
			NativeRect dlgRect = default(NativeRect);
			NativeMethods.GetWindowRect(hWnd, ref dlgRect);
			Rectangle workingRect = Screen.GetWorkingArea(Control.MousePosition);
			int newLeft = workingRect.X + ((workingRect.Width - dlgRect.right + dlgRect.left) / 2);
			int newTop = workingRect.Y + ((workingRect.Height - dlgRect.bottom + dlgRect.top) / 3);
			SetWindowPos(new HandleRef(null, hWnd), NullHandleRef, newLeft, newTop, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
		}


		/// <summary>
		/// The combo's text gives the printer name. On a change, the working copy takes the new
		/// name and that printer's default colour. It also takes the paper source cached for that
		/// printer, if any.
		/// </summary>
		private void OnWmCommandCBNSelchange(IntPtr hdlg)
		{
			string selectedPrinterName = GetPrinterName(hdlg);
			if (CustomPrinterSettings.PrinterSettingsTemp.PrinterName != selectedPrinterName)
			{
				CustomPrinterSettings.PrinterSettingsTemp.PrinterName = selectedPrinterName;
				var settings = new System.Drawing.Printing.PrinterSettings {PrinterName = selectedPrinterName};
				CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.Color = settings.DefaultPageSettings.Color;
				if (CustomPrinterSettings.PaperSources.ContainsKey(selectedPrinterName))
				{
					CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource = CustomPrinterSettings.PaperSources[selectedPrinterName];
				}
			}
		}

		/// <summary>
		/// Copies and collate are pushed into the working copy first so the properties dialog
		/// starts from them. UpdateUi then writes its result back into the controls and the cache.
		/// </summary>
		private void OnPropertiesButtonClick(IntPtr hdlg, IntPtr ptrPdlg)
		{
			UpdateSettings(hdlg);
			OpenPrinterPropertiesDialog(hdlg, CustomPrinterSettings.PrinterSettingsTemp, ptrPdlg);
			UpdateUi(hdlg);
		}

		private void UpdateSettings(IntPtr hdlg)
		{
			var copies = GetDlgItemInt(hdlg, EDT_COPIES, false, false);
			CustomPrinterSettings.PrinterSettingsTemp.Copies = (short)copies;

			var isCollateChecked = IsDlgButtonChecked(hdlg, CHX_COLLATE) != 0;
			CustomPrinterSettings.PrinterSettingsTemp.Collate = isCollateChecked;
		}

		void UpdateUi(IntPtr hdlg)
		{
			string printerName = GetPrinterName(hdlg);
			// Caching the paper source under the current printer lets a later printer switch, or
			// UpdatePrinterSettings, restore the choice made in the properties dialog.
			CustomPrinterSettings.PaperSources[printerName] = CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource;
			SetDlgItemInt(hdlg, EDT_COPIES, (uint)CustomPrinterSettings.PrinterSettingsTemp.Copies, false);
			CheckDlgButton(hdlg, CHX_COLLATE, (uint)(CustomPrinterSettings.PrinterSettingsTemp.Collate ? 1 : 0));
		}

		/// <summary>
		/// Converts screen coordinates into the parent's client coordinates, which is what Location
		/// expects for a child reparented with SetParent.
		/// </summary>
		private static Rectangle GetWindowRect(IntPtr hParentWnd, IntPtr hWnd)
		{
			NativeRect rcWindow = default(NativeRect);
			NativeMethods.GetWindowRect(hWnd, ref rcWindow);
			NativePoint pointLeftTop = new NativePoint { x = rcWindow.left, y = rcWindow.top };
			ScreenToClient(hParentWnd, ref pointLeftTop);
			NativePoint pointRightBootom = new NativePoint { x = rcWindow.right, y = rcWindow.bottom };
			ScreenToClient(hParentWnd, ref pointRightBootom);
			return new Rectangle(pointLeftTop.x, pointLeftTop.y, pointRightBootom.x - pointLeftTop.x, pointRightBootom.y - pointLeftTop.y);
		}

		private static string GetWindowText(IntPtr hWnd)
		{
			// One extra character leaves room for the terminating null.
			var sb = new System.Text.StringBuilder(GetWindowTextLength(hWnd) + 1);
			NativeMethods.GetWindowText(hWnd, sb, sb.Capacity);
			return sb.ToString();
		}

		private static string GetPrinterName(IntPtr hdlg)
		{
			IntPtr printerNameTextBox = GetDlgItem(hdlg, CMB_PRINTERS);
			return GetWindowText(printerNameTextBox);
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			IPrintDlgSettings pdlg = CustomPrinterSettings.CreatePrintDlgSettings();
			pdlg.Owner = hwndOwner;

			// Tells the IPrintDialogOwner service about the owner window, but only when an
			// application context is set.
			if (Context != null)
				Context.ServiceContainer.GetService<IPrintDialogOwner>().SetOwnerPrintDialog(hwndOwner);

			pdlg.Flags |= PD_ENABLEPRINTHOOK;
			pdlg.PrintHook = PrintCustomizationMethod;
			bool ret;
			try
			{
				ret = PrintDlg(pdlg);
				// Runs after PrintDlg whatever it returns, so settings are written back even on
				// cancel.
				CustomPrinterSettings.UpdatePrinterSettings(pdlg);
			}
			catch (Exception ex)
			{
				// Any exception from the dialog or the write-back is rethrown wrapped, with the
				// original as inner exception.
				throw new ApplicationException("The current printer caused a Windows error:\n ", ex);
			}

			return ret;
		}

		/// <summary>
		/// When overridden in a derived class, resets a dialog box option to its default value.
		/// </summary>
		public override void Reset()
		{
			// Order matters. Document = null first assigns a fresh PrinterSettings; then
			// PrinterSettings = null is not the same reference, so it clears the field. The next
			// read creates new settings lazily.
			AdvancedButtonAction = null;
			CustomPrinterSettings.AllowSomePages = false;
			CustomPrinterSettings.AllowPrintToFile = false;
			CustomPrinterSettings.AllowSelection = false;
			CustomPrinterSettings.PrintToFile = false;
			CustomPrinterSettings.ShowNetwork = true;
			CustomPrinterSettings.Document = null;
			CustomPrinterSettings.PrinterSettings = null;
		}
	}
}
