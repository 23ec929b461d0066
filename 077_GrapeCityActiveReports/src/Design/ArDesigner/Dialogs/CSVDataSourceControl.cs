/*
 * Shows a label, a text box holding a CSV connection string and a Build button. Clicking Build
 * opens an editor form seeded with the current text and copies its result back only when that form
 * returns OK. The ConnectionString property reads and writes the text box itself, so no separate
 * copy of the string is kept.
 */
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal class CsvDataSourceControl : UserControl
    {
        /// <summary>
        /// Handed unchanged to every editor form that Build creates, so the editor gets whatever
        /// this field holds at click time.
        /// </summary>
        public ResourceLocator ResourceLocator;

        public CsvDataSourceControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, so this text replaces whatever ApplyResources gave
            // the label and button.
            _lblConnectionString.Text = Resources.CsvDataSourceControl_lblConnectionStringText;
            _btnBuild.Text = Resources.CsvDataSourceControl_btnBuildText;
        }

        private void OnBuildClick(object sender, EventArgs e)
        {
            var editorForm = new CsvConnectionStringEditorForm(_tbConnectionString.Text, ResourceLocator);
            // Cancel or closing the form leaves the current text as it was.
            if(editorForm.ShowDialog() == DialogResult.OK)
                _tbConnectionString.Text = editorForm.ConnectionString;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ConnectionString
        {
            // Reads straight from the text box, so edits typed by hand and values from the editor
            // both show up here.
            get => _tbConnectionString.Text;
            set => _tbConnectionString.Text = value;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CsvDataSourceControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._btnBuild = new System.Windows.Forms.Button();
            this._lblConnectionString = new System.Windows.Forms.Label();
            this._tbConnectionString = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._btnBuild, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this._lblConnectionString, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._tbConnectionString, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _btnBuild
            // 
            resources.ApplyResources(this._btnBuild, "_btnBuild");
            this._btnBuild.Name = "_btnBuild";
            this._btnBuild.UseVisualStyleBackColor = true;
            this._btnBuild.Click += new System.EventHandler(this.OnBuildClick);
            // 
            // _lblConnectionString
            // 
            resources.ApplyResources(this._lblConnectionString, "_lblConnectionString");
            this._lblConnectionString.Name = "_lblConnectionString";
            // 
            // _tbConnectionString
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._tbConnectionString, 2);
            resources.ApplyResources(this._tbConnectionString, "_tbConnectionString");
            this._tbConnectionString.Name = "_tbConnectionString";
            // 
            // CsvDataSourceControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CsvDataSourceControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Button _btnBuild;
        private Label _lblConnectionString;
        private TextBox _tbConnectionString;
        private TableLayoutPanel tableLayoutPanel1;
    }
}
