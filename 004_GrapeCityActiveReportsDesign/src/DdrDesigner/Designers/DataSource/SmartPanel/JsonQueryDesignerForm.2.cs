/*
 * Shows a dialog for picking one JSON query, or several in multi-dataset mode, from a tree built
 * from a schema. The constructor stores the schema delegate, builds and localizes the controls,
 * wires handlers and then starts an asynchronous schema load, showing a wait cursor until it ends.
 * The query box mirrors the tree's selection, comma-joined in multi-dataset mode. The OK button,
 * or a double-click in single mode, closes with OK, and a tree error closes with Cancel. Callers
 * read Query or Queries afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal partial class JsonQueryDesignerForm : Form
    {
        static JsonQueryDesignerForm()
        {
            // Runs once before the first instance is built, so this precedes SetupLocalization's
            // reads of CommonResources.
            EmbeddedResourceManager.InjectTo(typeof(CommonResources));
        }

        /// <summary>
        /// Creates a new JsonQueryDesignerForm with the source of JSON schema
        /// </summary>
        /// <param name="getSchema">The delegate that returns the schema from loaded json data</param>
        /// <param name="useMultipleDataSets">Indicates whither to use multiple datasets</param>
        internal JsonQueryDesignerForm(Func<DataSetSchema> getSchema, bool useMultipleDataSets = false)
        {
            // Must be set before LoadSchemaAsync, which hands it to the tree.
            _getSchema = getSchema;
            InitializeComponents(useMultipleDataSets);
            // Called last, so the tree and handlers exist before loading begins.
            LoadSchemaAsync();
        }

        private void LoadSchemaAsync()
        {
            var oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            // The continuation has no options, so it runs whether loading succeeds or faults, and
            // Invoke marshals the cursor reset back to the UI thread.
            jsonTree.LoadSchemaAsync(_getSchema).ContinueWith(_ => Invoke(new Action(() => Cursor = oldCursor)));
        }

        internal IEnumerable<string> Queries => jsonTree.SelectedQueries;

        internal string Query
        {
            get => jsonTree.SelectedQuery;
            set => jsonTree.SelectedQuery = value;
        }

        internal bool MultiQueriesEnabled => jsonTree.MultiDatasetsEnabled;

        private void InitializeComponents(bool multipleDatasetsEnabled)
        {
            InitializeComponent();
            SetupFonts();
            SetupLocalization();
            InitializeHandlers();
            // When false, the checkbox is hidden and disabled, so multi-dataset mode can't be
            // switched on from it.
            SetStateMultiDataSetMode(multipleDatasetsEnabled);
        }

        private void SetStateMultiDataSetMode(bool visible)
        {
            enableMultiDatasetsMode.Visible = visible;
            enableMultiDatasetsMode.Enabled = visible;
        }

        private void SetupFonts()
        {
            Font = GetFont();
            query.Font = GetFont();
            // The tree gets an explicit size of 12, while the form and query box use the
            // application default font.
            jsonTree.Font = GetFont(12);
        }

        private Font GetFont(int? size = null)
        {
            if (size.HasValue)
            {
                return DefaultFontFactory.GetApplicationDefaultFont(size.Value, FontStyle.Regular);
            }

            return DefaultFontFactory.ApplicationDefaultFont;
        }

        private void SetupLocalization()
        {
            Text = CommonResources.JsonQueryDesignerForm_Text;
            okButton.Text = CommonResources.OK;
            cancelButton.Text = CommonResources.Cancel;
            enableMultiDatasetsMode.Text = CommonResources.EnableMultiDatasetsMode;
        }

        private void InitializeHandlers()
        {
            jsonTree.MouseDoubleClick += JsonTreeOnMouseDoubleClick;
            jsonTree.OnError += OnError;
            // Plain assignment rather than +=, so this replaces any previously set callback.
            jsonTree.OnSelectedQueryChanged = JsonTreeOnSelectedQueryChanged;
        }

        private void JsonTreeOnSelectedQueryChanged(string _)
        {
            // For example, selected queries "$.a" and "$.b" show as "$.a, $.b" in multi mode, and
            // otherwise only the single selected query is shown.
            query.Text = jsonTree.MultiDatasetsEnabled
                ? string.Join(", ", jsonTree.SelectedQueries)
                : jsonTree.SelectedQuery;
        }

        private void OnError(Exception e)
        {
            // Hides the form and sets Cancel before the message box appears.
            Visible = false;
            DialogResult = DialogResult.Cancel;
            ArMessageBox.Show(this, e.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption,
                MessageBoxIcon.Error);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void JsonTreeOnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only single-selection mode treats a double-click as accepting the query.
            if (!jsonTree.MultiDatasetsEnabled)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void enableMultiDatasetsMode_CheckedChanged(object sender, EventArgs e)
        {
            jsonTree.MultiDatasetsEnabled = enableMultiDatasetsMode.Checked;
            // Rebuilds the text right away, so the box matches the newly chosen mode.
            query.Text = jsonTree.MultiDatasetsEnabled
                ? string.Join(", ", jsonTree.SelectedQueries)
                : jsonTree.SelectedQuery;
        }

        /// <summary>
        /// Dispose pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the designer-created components container when it exists.
                if (components != null) components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
