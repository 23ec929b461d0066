/*
 * A small top-most window shows print progress as a "current/total" page label and lets the user
 * ask to stop printing. Callers build it with the background print thread object, a document name
 * and the last page number, then call CurrentPage as pages advance. The Cancel button sets that
 * thread object's Canceled flag and does nothing else to stop the work. A static class beside it
 * holds Win32 printer constants and a null handle for native calls.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;
using GrapeCity.ActiveReports.Win.Printing;

namespace GrapeCity.ActiveReports.Win.Internal {
    internal class PrintStatusForm : System.Windows.Forms.Form {
        /// <summary>
        /// The only link to the printing work; Cancel writes its request here, and the
        /// parameterless constructor leaves it null.
        /// </summary>
        private ActiveReportPrintControllerWithStatusDialog.PrintBackgroundThread backgroundThread;
        private System.Windows.Forms.Button m_bnCancel;
        private System.Windows.Forms.Label m_lbStatus;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Runs before any instance exists, so the printing resources are in place before
        /// LocalizeComponent reads its strings.
        /// </summary>
        static PrintStatusForm() { GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Win.Printing.PrintingResources)); }
        /// <summary>
        /// Both default to 1, and only CurrentPage writes them into the label.
        /// </summary>
        private int currentPage = 1;
        private int toPage = 1;

        public PrintStatusForm() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            LocalizeComponent();
        }
        /// <summary>
        /// Chains to this() so the controls and the localized title exist before the document name
        /// is appended; an empty name leaves the title unchanged.
        /// </summary>
        public PrintStatusForm(ActiveReportPrintControllerWithStatusDialog.PrintBackgroundThread backgroundThread, string strDocName, int toPage) : this() {
            try {
                this.backgroundThread = backgroundThread;
                if (strDocName.Length > 0) {
                    this.Text = this.Text + " - " + strDocName;
                }
                this.toPage = toPage;
            } catch (SecurityException exception) {
                MessageBox.Show(this, exception.Message, this.Text);
            }
        }
        /// <summary>
        /// Must follow InitializeComponent, because it overwrites texts the resource manager
        /// applied and needs the controls to exist.
        /// </summary>
        private void LocalizeComponent() {
            this.Text = PrintingResources.PrintingStatus_Text;
            this.m_bnCancel.Text = PrintingResources.PrintingStatus_Cancel;
        }
        /// <summary>
        /// The label is rebuilt from both fields each call, so page 3 of toPage 10 shows "3/10".
        /// </summary>
        public void CurrentPage(int page) {
            try {
                this.currentPage = page;
                {
                    System.Text.StringBuilder strText = new System.Text.StringBuilder();
                    strText.AppendFormat("{0}/{1}", this.currentPage, this.toPage);
                    this.m_lbStatus.Text = strText.ToString();
                }
                this.Invalidate();
            } catch (SecurityException exception) {
                MessageBox.Show(this, exception.Message, this.Text);
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The components container is only disposed when it was created, and
            // InitializeComponent never assigns it.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintStatusForm));
            this.m_bnCancel = new System.Windows.Forms.Button();
            this.m_lbStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.m_bnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_bnCancel, "m_bnCancel");
            this.m_bnCancel.Name = "m_bnCancel";
            this.m_bnCancel.Click += new System.EventHandler(this.m_bnCancel_Click);
            resources.ApplyResources(this.m_lbStatus, "m_lbStatus");
            this.m_lbStatus.Name = "m_lbStatus";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            //
            // PrintingStatus
            //
            this.ControlBox = false;
            this.Controls.Add(this.m_bnCancel);
            this.Controls.Add(this.m_lbStatus);
            this.Name = "PrintingStatus";
            this.TopMost = true;
            this.ResumeLayout(false);
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Disables itself first so repeated clicks have no effect, then shows the literal
        /// "Canceling" before raising the flag.
        /// </summary>
        private void m_bnCancel_Click(object sender, System.EventArgs e) {
            try {
                this.m_bnCancel.Enabled = false;
                this.m_lbStatus.Text = "Canceling";
                this.backgroundThread.Canceled = true;
            } catch (SecurityException exception) {
                MessageBox.Show(this, exception.Message, this.Text);
            }
        }
        #endregion
    }
    #region Link to other API
    internal static class NativePrinterConstants {
        public const int PASSTHROUGH = 0x00000013;
        public const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        public const int PRINTER_ACCESS_ADMINISTER = 0x00000004;
        public const int PRINTER_ACCESS_USE = 0x00000008;
        /// <summary>
        /// Combines the three rights, giving 0x000F0000 | 0x4 | 0x8 = 0x000F000C.
        /// </summary>
        public const int PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED
                                                | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);
        public const int DM_DEFAULTSOURCE = 0x00000200;
        public const int DM_ORIENTATION = 0x00000001;
        public const int PHYSICALOFFSETX = 112;
        public const int PHYSICALOFFSETY = 113;
        /// <summary>
        /// Pairs a null wrapper with a zero handle so native calls can be given an empty handle.
        /// </summary>
        public static System.Runtime.InteropServices.HandleRef NullHandleRef = new System.Runtime.InteropServices.HandleRef((object)null, System.IntPtr.Zero);
    }
    #endregion
}
