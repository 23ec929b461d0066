/*
 * Edits a CSV connection string through a one-row layout of label, multiline text box and build
 * button. The build button opens a connection string editor seeded with the current text and
 * writes its result back only on OK, while ConnectionString reads and writes the text box
 * directly.
 */
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor;
using System.ComponentModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
    internal partial class CsvDataSourceControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvDataSourceControl"/> class.
        /// </summary>
        public CsvDataSourceControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the controls and leaves "{0}" as
            // placeholder text.
            _lblConnectionString.Text = Resources.CsvDataSourceControl_lblConnectionStringText;
            _btnBuild.Text = Resources.CsvDataSourceControl_btnBuildText;
        }

        private void OnBuildClick(object sender, EventArgs e)
        {
            var csvConnectionStringEditorForm = new CsvConnectionStringEditorForm(_tbConnectionString.Text, ResourceLocator);
            // Cancel or any result other than OK keeps the typed text.
            if (csvConnectionStringEditorForm.ShowDialog() == DialogResult.OK)
                _tbConnectionString.Text = csvConnectionStringEditorForm.ConnectionString;
        }

        /// <summary>
        /// Gets or sets the connection string shown in this control.
        /// </summary>
        /// <value>The connection string shown in this control.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ConnectionString
        {
            get
            {
                // The text box is the only storage, so edits typed by the user show here at once.
                return _tbConnectionString.Text;
            }
            set
            {
                _tbConnectionString.Text = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
