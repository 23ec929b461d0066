/*
 * Shows the standard Win32 print dialog through a hook procedure that repositions it, swaps in
 * managed Properties and Advanced buttons, and tracks printer changes. RunDialog asks
 * CustomPrinterSettings to build the native dialog structure, calls PrintDlg with
 * PrintCustomizationMethod as the hook, and then copies the dialog's results back. While the
 * dialog is open, the hook and the button handlers read and write
 * CustomPrinterSettings.PrinterSettingsTemp and its PaperSources cache. That keeps copies, collate
 * and paper source consistent across printer switches and trips to the printer properties dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using GrapeCity.Viewer.Common;
using static GrapeCity.ActiveReports.Viewer.Common.Controls.WinPrintDialog;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Common.Controls
{
    /// <summary>
    /// Allows users to select a printer and choose which sections of the document to print.
    /// </summary>
    [ToolboxItem(false)]
    internal class CustomPrintDialog : CommonDialog
    {
        private const int PrintRangeMask = 0x00400003;
        /// <summary>
        /// These managed buttons are reparented into the native dialog at WM_INITDIALOG, so their
        /// handles must exist by then.
        /// </summary>
        private readonly Button _advancedButton = new();
        private readonly Button _propertiesButton = new();
        /// <summary>
        /// Owns both the caller-facing settings and the working copy that the hook edits while the
        /// dialog is open.
        /// </summary>
        public readonly CustomPrinterSettings CustomPrinterSettings = new();
        /// <summary>
        /// Holds the control handle that arrives as wparam with WM_INITDIALOG, so focus can be
        /// given back to it later.
        /// </summary>
        private nint _defaultControlHwnd;

        static CustomPrintDialog()
        {
            // Registers Properties.Resources with EmbeddedResourceManager once, before the type is
            // first used.
            EmbeddedResourceManager.InjectTo(typeof(Properties.Resources));
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        internal IApplicationContext? Context { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<PrinterSettings>? AdvancedButtonAction { get; set; }

        private nint PrintCustomizationMethod(nint hdlg, int msg, nint wparam, nint lparam)
        {
            // Reacts to a WM_COMMAND whose high word of wparam is 1, then reads the printer name
            // currently shown in the dialog.
            if (msg == WM_COMMAND && HiWord((uint)wparam) == 1)
            {
                var printerName = GetPrinterName(hdlg);
                // Only a real change of printer is handled, so an unchanged name never overwrites
                // the cached paper source.
                if (CustomPrinterSettings.PrinterSettingsTemp.PrinterName != printerName)
                {
                    CustomPrinterSettings.PrinterSettingsTemp.PrinterName = printerName;

                    // A fresh PrinterSettings for the new printer supplies that printer's default
                    // color setting.
                    var printerSettings = new PrinterSettings {PrinterName = printerName};
                    CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.Color = printerSettings.DefaultPageSettings.Color;
                    // Restores the paper source cached for this printer, either from the scan at
                    // startup or from an earlier Properties visit.
                    if (CustomPrinterSettings.PaperSources.ContainsKey(printerName))
                    {
                        CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource = CustomPrinterSettings.PaperSources[printerName];
                    }
                }
            }

            if (msg == WM_INITDIALOG)
            {
                // Reads the position and caption of control 1025, hides it, and puts the managed
                // button in its exact place.
                var hProperties = GetDlgItem(hdlg, 1025);
                var rectProperties = GetWindowRect(hdlg, hProperties);

                var text = GetWindowText(hProperties);

                ShowWindow(hProperties, ShowWindowCommands.Hide);

                // Add properties button yourself
                SetParent(_propertiesButton.Handle, hdlg);

                _propertiesButton.Size = rectProperties.Size;
                _propertiesButton.Location = rectProperties.Location;
                _propertiesButton.Visible = true;
                _propertiesButton.Text = text;
                _propertiesButton.Font = SystemFonts.DialogFont;
                // The lparam from WM_INITDIALOG is captured here and later passed on as ptrPdlg.
                _propertiesButton.Click += (sender, args) => OnPropertiesButtonClick(hdlg, lparam);

                var hOk = GetDlgItem(hdlg, IDOK);
                var rectOk = GetWindowRect(hdlg, hOk);

                var hCancel = GetDlgItem(hdlg, IDCANCEL);
                var rectCancel = GetWindowRect(hdlg, hCancel);

                // The gap between OK and Cancel is reused, so the Advanced button sits to the left
                // of OK with the same spacing.
                var margin = rectCancel.Left - rectOk.Right;

                SetParent(_advancedButton.Handle, hdlg);
                _advancedButton.Size = new Size((int)(rectOk.Width * 1.2), rectOk.Height);
                // Example: OK spans 300 to 375 and Cancel starts at 381, so margin is 6 and the
                // width is 90 (75 × 1.2); Left is 300 − 6 − 90 = 204.
                _advancedButton.Location = new Point(rectOk.Left - margin - _advancedButton.Width, rectOk.Top);
                _advancedButton.Visible = AdvancedButtonAction != null;
                _advancedButton.Text = Resources.CustomPrintDialog_AdvancedButtonText;
                _advancedButton.Font = SystemFonts.DialogFont;
                // The null-forgiving call only runs on click, and the button is visible only when
                // the action was set.
                _advancedButton.Click += (sender, args) => AdvancedButtonAction!.Invoke(CustomPrinterSettings.PrinterSettingsTemp);
            }

            if (msg == WM_INITDIALOG)
            {
                // Move first
                MoveToScreenCenter(hdlg);

                // Set focus then
                _defaultControlHwnd = wparam;
                // Centering happens before focus is set, and focus goes to the control passed in
                // wparam.
                SetFocus(new HandleRef(null, wparam));
            }
            else if (msg == 7)
            {
                // When message 7 arrives, message 1105 is posted back to the dialog, so focus is
                // restored after the current message has been handled.
                PostMessage(new HandleRef(null, hdlg), 1105, 0, 0);
            }
            else if (msg == 1105)
            {
                SetFocus(new HandleRef(this, _defaultControlHwnd));
            }

            // Returning zero lets the dialog's default processing handle every message too.
            return IntPtr.Zero;
        }

        // Move window to screen center
        private static void MoveToScreenCenter(nint hWnd)
        {
            var rect = new RECT();

            WinPrintDialog.GetWindowRect(hWnd, ref rect);

            var workingArea = Screen.GetWorkingArea(Control.MousePosition);
            // Centers the dialog horizontally and puts it one third of the free height from the
            // top. Example: a 1920×1040 area at the origin and a 500×400 dialog give x = 710 and y
            // = 213.
            var x = workingArea.X + (workingArea.Width - rect.right + rect.left) / 2;
            var y = workingArea.Y + (workingArea.Height - rect.bottom + rect.top) / 3;

            // Both width and height are zero, so only the position changes.
            SetWindowPos(new HandleRef(null, hWnd), NullHandleRef, x, y, 0, 0, 0x0015);
        }


        private void OnPropertiesButtonClick(nint hdlg, nint ptrPdlg)
        {
            // The controls are read into the working copy first, so edits made in the dialog reach
            // the properties dialog, and its results are written back to the controls afterwards.
            UpdateSettings(hdlg);

            OpenPrinterPropertiesDialog(hdlg, CustomPrinterSettings.PrinterSettingsTemp, ptrPdlg);

            UpdateUi(hdlg);
        }

        private void UpdateSettings(nint hdlg)
        {
            // The value of control 1154 is cast to short and stored as Copies; the check box with
            // ID 1041 sets Collate.
            var n = GetDlgItemInt(hdlg, 1154, false, false);
            CustomPrinterSettings.PrinterSettingsTemp.Copies = (short)n;

            var b = IsDlgButtonChecked(hdlg, 1041) != 0;
            CustomPrinterSettings.PrinterSettingsTemp.Collate = b;
        }

        private void UpdateUi(nint hdlg)
        {
            var printerName = GetPrinterName(hdlg);
            // Caches the paper source chosen in the properties dialog under the current printer,
            // so a later printer switch or the final update can restore it.
            CustomPrinterSettings.PaperSources[printerName] = CustomPrinterSettings.PrinterSettingsTemp.DefaultPageSettings.PaperSource;

            SetDlgItemInt(hdlg, 1154, (uint)CustomPrinterSettings.PrinterSettingsTemp.Copies, false);
            CheckDlgButton(hdlg, 1041, (uint)(CustomPrinterSettings.PrinterSettingsTemp.Collate ? 1 : 0));
        }

        private static Rectangle GetWindowRect(nint hParentWnd, nint hWnd)
        {
            // Converts the control's screen rectangle into client coordinates of the parent, which
            // is what Location and Size need.
            var rect = new RECT();
            WinPrintDialog.GetWindowRect(hWnd, ref rect);

            var point1 = new POINT {x = rect.left, y = rect.top};
            ScreenToClient(hParentWnd, ref point1);

            var point2 = new POINT {x = rect.right, y = rect.bottom};
            ScreenToClient(hParentWnd, ref point2);

            return new Rectangle(point1.x, point1.y, point2.x - point1.x, point2.y - point1.y);
        }

        private static string GetWindowText(nint hWnd)
        {
            var length = GetWindowTextLength(hWnd);
            // Adds one to the capacity for the terminating null character.
            var builder = new System.Text.StringBuilder(length + 1);
            WinPrintDialog.GetWindowText(hWnd, builder, builder.Capacity);

            return builder.ToString();
        }

        /// <summary>
        /// Gets the printer name form dialog
        /// </summary>
        /// <param name="hdlg">Dialog instance</param>
        /// <returns>Printer Name</returns>
        private static string GetPrinterName(nint hdlg)
        {
            var hPrinterNameText = GetDlgItem(hdlg, 1139);

            return GetWindowText(hPrinterNameText);
        }

        protected override bool RunDialog(nint hwndOwner)
        {
            var printdlg = CustomPrinterSettings.CreatePrintDlgSettings();

            printdlg.Owner = hwndOwner;
            // Tells the print window service which owner window the dialog uses, when a context is
            // set.
            Context?.ServiceContainer.GetService<IPrintWindowService>().SetOwnerPrintDialog(hwndOwner);

            printdlg.Flags |= PD_ENABLEPRINTHOOK;
            // The hook flag must be set together with the delegate, or PrintDlg ignores
            // PrintCustomizationMethod.
            printdlg.PrintHook = PrintCustomizationMethod;

            bool returnValue;

            try
            {
                returnValue = PrintDlg(printdlg);
                // Results are copied back whatever PrintDlg returns.
                CustomPrinterSettings.UpdatePrinterSettings(printdlg);
            }
            catch (Exception e)
            {
                // Any failure from the native call or the settings update is rethrown as an
                // ApplicationException with the original as its inner exception.
                throw new ApplicationException("The current printer caused a Windows error:" + "\n ", e);
            }

            return returnValue;
        }
        /// <summary>
        /// Restores defaults: no Advanced action, page range, selection and print-to-file turned
        /// off, network button shown, and document and settings cleared.
        /// </summary>
        public override void Reset()
        {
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
