/*
 * Modal dialog that lets the user reorder a list of group names by dragging them in a
 * ReOrderGroupsPanel, then reads back the chosen order as an index mapping. The constructor builds
 * the controls and applies the application font and localized texts. Only after that does it hand
 * the names to the panel, so item sizes are measured with the final font. OK and Cancel close the
 * form through their DialogResult values, and the caller checks the result before calling
 * GetGroupMapping.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs {
    /// <summary>
    /// Summary description for ReOrderDialog.
    /// </summary>
    internal class ReOrderDialog: Form {
        private StatusStrip statusBar1;
        private Label lblGroups;
        private ReOrderGroupsPanel reOrderPanel;
        private ToolStripLabel sbLabel;
        private Button btnOk;
        private Button btnCancel;
        private System.ComponentModel.Container _components = null;

        /// <summary>
        /// Initializes the ReOrder Dialog
        /// </summary>
        /// <param name="values">array of group names</param>
        public ReOrderDialog(string[] values) {
            InitializeComponent();
            Font = DefaultFontFactory.ApplicationDefaultFont;
            sbLabel.Font = DefaultFontFactory.ApplicationDefaultFont;
            LocalizeComponent();
            Icon = GrapeCity.ActiveReports.Design.Resources.CommonResources.ReorderGroups;
            // This runs last because the panel measures each name with its Font, which it inherits
            // from this form unless one is set on it.
            reOrderPanel.ReorderGroups(values);
        }

        private void LocalizeComponent() {
            sbLabel.Text = Resources.ReOrderDialog_sbPanelText;
            lblGroups.Text = Resources.ReOrderDialog_lblGroupsText;
            btnOk.Text = Resources.ReOrderDialog_btnOkText;
            btnCancel.Text = Resources.ReOrderDialog_btnCancelText;
            Text = Resources.ReOrderDialog_Text;
        }

        /// <summary>
        /// Returns the new group order after the "OK" button is clicked.
        /// </summary>
        public int[] GetGroupMapping() {
            // The panel records drags whether or not OK is pressed, so the mapping reflects the
            // user's choice only when the dialog returned OK.
            return reOrderPanel.GetGroupMapping();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_components != null) {
                    _components.Dispose();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ReOrderDialog));
            this.statusBar1 = new System.Windows.Forms.StatusStrip();
            this.sbLabel = new System.Windows.Forms.ToolStripLabel();
            this.lblGroups = new System.Windows.Forms.Label();
            this.reOrderPanel = new ReOrderGroupsPanel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.statusBar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbLabel});
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Name = "statusBar1";
            // 
            // sbLabel
            // 
            this.sbLabel.Name = "sbLabel";
            resources.ApplyResources(this.sbLabel, "sbLabel");
            this.sbLabel.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            // 
            // lblGroups
            // 
            resources.ApplyResources(this.lblGroups, "lblGroups");
            this.lblGroups.Name = "lblGroups";
            // 
            // reOrderPanel
            // 
            resources.ApplyResources(this.reOrderPanel, "reOrderPanel");
            this.reOrderPanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.reOrderPanel.Name = "reOrderPanel";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // ReOrderDialog
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.reOrderPanel);
            this.Controls.Add(this.lblGroups);
            this.Controls.Add(this.statusBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReOrderDialog";
            this.statusBar1.ResumeLayout(false);
            this.statusBar1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void btnOk_Click(object sender, EventArgs e) {
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e) {
            Close();
        }
    }
}
