/*
 * Shows a dialog in which the user picks a query over a JSON schema by selecting nodes in the
 * jsonTree control. The constructor builds the controls, wires handlers, then starts an
 * asynchronous schema load with a wait cursor. Query, Queries and MultiQueriesEnabled read from
 * jsonTree, and the query text box mirrors whenever the selection or the multi-dataset checkbox
 * changes. The dialog closes with OK from the OK button or, in single-query mode, a double-click
 * on the tree; a tree error closes it with Cancel after showing the message.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal partial class JsonQueryDesignerForm : Form
	{
		/// <summary>
		/// Runs once before the first instance is built, so the resource injection is done before
		/// SetupLocalization reads CommonResources strings.
		/// </summary>
		static JsonQueryDesignerForm()
		{
			EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		internal JsonQueryDesignerForm(Func<JsonSchema> getSchema, bool enableMultiDatasetsMode = false)
			{
			_getSchema = getSchema;
			InitializeComponents(enableMultiDatasetsMode);
			LoadSchemaAsync();
			}
		
		private void LoadSchemaAsync()
		{
				Cursor oldCursor = Cursor;
				Cursor = Cursors.WaitCursor;
			
			// The continuation runs whether the load succeeds or fails, and usually off the UI
			// thread, so Invoke moves the cursor reset back onto the form's thread.
			jsonTree.LoadSchemaAsync(_getSchema).ContinueWith(t => Invoke(new Action(() => Cursor = oldCursor)));
			}

		internal System.Collections.Generic.IEnumerable<string> Queries => jsonTree.SelectedQueries;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal string Query
			{
			get => jsonTree.SelectedQuery;
			set => jsonTree.SelectedQuery = value;
			}
			
		internal bool MultiQueriesEnabled => jsonTree.MultiDatasetsEnabled;
		
		private void InitializeComponents(bool enableMultiDatasetsMode)
		{
			InitializeComponent();
			SetupFonts();
			SetupLocalization();
			InitializeHandlers();
			// The checkbox is shown and enabled only when the caller allows multi-dataset mode;
			// otherwise the user cannot switch the tree into it.
			SetStateMultiDataSetMode(enableMultiDatasetsMode);
		}
		
		private void SetStateMultiDataSetMode(bool enableMultiDatasetsMode)
		{
			// The this. prefix picks the checkbox field, which shares its name with the parameter.
			this.enableMultiDatasetsMode.Visible = enableMultiDatasetsMode;
			this.enableMultiDatasetsMode.Enabled = enableMultiDatasetsMode;
		}
		
		private void SetupFonts()
		{
			Font = GetFont();
			query.Font = GetFont();
			jsonTree.Font = GetFont(12);
		}
		
		/// <summary>
		/// With no size the shared application default font is returned; with a size, such as 12
		/// for the tree, a default font of that size is built.
		/// </summary>
		private Font GetFont(int? size = null)
		{
			if ((size != null))
			{
				return DefaultFontFactory.GetApplicationDefaultFont((float)size.Value);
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
			jsonTree.OnSelectedQueryChanged = JsonTreeOnSelectedQueryChanged;
		}
		
		private void JsonTreeOnSelectedQueryChanged(string selectedQuery)
		{
			// The argument is ignored and the tree is read directly; in multi mode, selected
			// queries "$.a" and "$.b" show as "$.a, $.b".
			query.Text = jsonTree.MultiDatasetsEnabled ? string.Join(", ", jsonTree.SelectedQueries) : jsonTree.SelectedQuery;
			}
		
		private void OnError(Exception ex)
		{
			Visible = false;
			DialogResult = DialogResult.Cancel;
			// Because DialogResult is already Cancel, the caller sees the dialog as cancelled once
			// the message box is dismissed.
			ArMessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
		}

		private void okButton_Click(object sender, EventArgs e)
			{
			DialogResult = DialogResult.OK;
			}
		
		private void JsonTreeOnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			// In multi-dataset mode a double-click does not close the dialog, so only the OK
			// button confirms the selection.
			if ((!jsonTree.MultiDatasetsEnabled))
			{
				DialogResult = DialogResult.OK;
			}
		}
		
		private void enableMultiDatasetsMode_CheckedChanged(object sender, EventArgs e)
		{
			jsonTree.MultiDatasetsEnabled = enableMultiDatasetsMode.Checked;
			query.Text = jsonTree.MultiDatasetsEnabled ? string.Join(", ", jsonTree.SelectedQueries) : jsonTree.SelectedQuery;
			}
		
		protected override void Dispose(bool disposing)
		{
			if ((disposing))
			{
				if ((components != null))
					components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
