/*
 * Lets a user pick one JSON path, or several in multi-dataset mode, from a schema tree and hands
 * the choice back through Query or Queries. Construction builds the controls, then sets fonts,
 * localized text and handlers, and only then starts loading the schema from the supplied delegate
 * into the embedded tree control. Selection changes in the tree keep a read-only text box in step.
 * The OK button, or a double-click in single mode, closes the dialog as OK, while a load error
 * hides it as cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal class JsonQueryDesignerForm : Form
	{
		static JsonQueryDesignerForm()
		{
			// A static constructor runs once, before the first instance is built, so this call
			// always comes before SetupLocalization reads any CommonResources text.
			ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources));
		}

		/// <summary>
		/// Schema loading starts as soon as the form is built, so the tree may still be loading
		/// when the dialog is shown.
		/// </summary>
		internal JsonQueryDesignerForm(Func<DataSchemaResult> getSchema, bool enableMultiDatasetsMode = false)
		{
			// The delegate must be stored before LoadSchemaAsync runs, because that method passes
			// it to the tree.
			_getSchema = getSchema;
			this.InitializeComponents(enableMultiDatasetsMode);
			this.LoadSchemaAsync();
		}

		private void LoadSchemaAsync()
		{
			var oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;

			// The continuation may run off the UI thread, so the cursor is restored through
			// Invoke; it runs whether the load succeeded or failed.
			jsonTree.LoadSchemaAsync(_getSchema).ContinueWith(task => this.Invoke(new Action(() => this.Cursor = oldCursor)));
		}

		/// <summary>
		/// Each read returns a new list copied from the tree's checked paths, so changing it does
		/// not change the tree.
		/// </summary>
		internal IEnumerable<string> Queries => jsonTree.SelectedQueries;

		internal string Query
		{
			get
			{
				return jsonTree.SelectedQuery;
			}
			set
			{
				jsonTree.SelectedQuery = value;
			}
		}

		/// <summary>
		/// Starts false, as InitializeComponent sets it, and changes only when the checkbox handler
		/// writes it.
		/// </summary>
		internal bool MultiQueriesEnabled => jsonTree.MultiDatasetsEnabled;

		private void InitializeComponents(bool enableMultiDatasetsMode)
		{
			InitializeComponent();
			SetupFonts();
			SetupLocalization();
			InitializeHandlers();
			// Runs after InitializeComponent, which creates the checkbox; when multi-dataset mode
			// is not allowed the checkbox is both hidden and disabled.
			SetStateMultiDataSetMode(enableMultiDatasetsMode);
		}

		private void SetStateMultiDataSetMode(bool enableMultiDatasetsMode)
		{
			this.enableMultiDatasetsMode.Visible = enableMultiDatasetsMode;
			this.enableMultiDatasetsMode.Enabled = enableMultiDatasetsMode;
		}

		private void SetupFonts()
		{
			Font = GetFont();
			query.Font = GetFont();
			// The tree gets a 12-point regular font, while the form and the path box use the
			// shared default font.
			jsonTree.Font = GetFont(12);
		}

		/// <summary>
		/// With no size, the shared application default font is returned; with a size, a
		/// regular-style font of that size.
		/// </summary>
		private Font GetFont(int? size = null)
		{
			if (!size.HasValue)
				return DefaultFontFactory.ApplicationDefaultFont;

			return Viewer.Win.DefaultFontFactory.GetApplicationDefaultFont(size.Value, FontStyle.Regular);
		}

		private void SetupLocalization()
		{
			this.Text = CommonResources.JsonQueryDesignerForm_Text;
			okButton.Text = CommonResources.OK;
			cancelButton.Text = CommonResources.Cancel;
			enableMultiDatasetsMode.Text = CommonResources.EnableMultiDatasetsMode;
		}

		private void InitializeHandlers()
		{
			jsonTree.MouseDoubleClick += JsonTreeOnMouseDoubleClick;
			jsonTree.OnError += OnError;
			// This handler is assigned with '=', so it replaces any earlier delegate, while
			// OnError is combined with '+='.
			jsonTree.OnSelectedQueryChanged = JsonTreeOnSelectedQueryChanged;
		}

		private void JsonTreeOnSelectedQueryChanged(string obj)
		{
			// In multi-dataset mode the box shows all checked paths joined by ", "; otherwise only
			// the single selected path.
			query.Text = jsonTree.MultiDatasetsEnabled ? String.Join(", ", jsonTree.SelectedQueries) : jsonTree.SelectedQuery;
		}

		/// <summary>
		/// Hides the dialog and sets Cancel before showing the message, so a schema failure always
		/// ends the dialog as cancelled.
		/// </summary>
		private void OnError(Exception ex)
		{
			this.Visible = false;
			DialogResult = DialogResult.Cancel;
			ArMessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption, MessageBoxIcon.Error);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form closes it, after which callers read Query or
			// Queries.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// A double-click accepts the selection only in single mode; in multi mode double-clicking
		/// must not close the dialog.
		/// </summary>
		private void JsonTreeOnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (jsonTree.MultiDatasetsEnabled)
				return;

			this.DialogResult = DialogResult.OK;
		}

		private void enableMultiDatasetsMode_CheckedChanged(object sender, EventArgs e)
		{
			jsonTree.MultiDatasetsEnabled = enableMultiDatasetsMode.Checked;
			// The display is refreshed here because switching mode raises no selection change by
			// itself.
			query.Text = jsonTree.MultiDatasetsEnabled ? String.Join(", ", jsonTree.SelectedQueries) : jsonTree.SelectedQuery;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components;
		private Panel panel2;
		private Panel _span;
		private Panel panel1;
		private Button okButton;
		private TreeQueryEditorControl jsonTree;
		private TextBox query;
		private Button cancelButton;
		/// <summary>
		/// Internal rather than private, so other code in the assembly can reach the checkbox
		/// directly.
		/// </summary>
		internal CheckBox enableMultiDatasetsMode;
		private readonly Func<DataSchemaResult> _getSchema;

		/// <summary>
		/// Docked controls are laid out from the last added to the first. Here panel1 takes the
		/// bottom, the checkbox takes the top and the tree fills the rest. Inside panel1,
		/// cancelButton docks rightmost at x=419, then the 11-pixel _span at 408, then okButton at
		/// 319.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JsonQueryDesignerForm));
			this.okButton = new System.Windows.Forms.Button();
			this.jsonTree = new TreeQueryEditorControl();
			this.panel2 = new System.Windows.Forms.Panel();
			this.query = new System.Windows.Forms.TextBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this._span = new System.Windows.Forms.Panel();
			this.enableMultiDatasetsMode = new System.Windows.Forms.CheckBox();
			this.jsonTree.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.okButton.Location = new System.Drawing.Point(319, 5);
			this.okButton.Margin = new System.Windows.Forms.Padding(9, 3, 9, 3);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(89, 28);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// jsonTree
			// 
			this.jsonTree.Controls.Add(this.panel2);
			this.jsonTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.jsonTree.Font = new System.Drawing.Font("Segoe UI", 12F);
			this.jsonTree.Location = new System.Drawing.Point(7, 22);
			this.jsonTree.MaximumSize = new System.Drawing.Size(1913, 1580);
			this.jsonTree.MinimumSize = new System.Drawing.Size(67, 65);
			this.jsonTree.MultiDatasetsEnabled = false;
			this.jsonTree.Name = "jsonTree";
			this.jsonTree.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.jsonTree.SelectedQuery = null;
			this.jsonTree.Size = new System.Drawing.Size(513, 360);
			this.jsonTree.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.query);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 328);
			this.panel2.Margin = new System.Windows.Forms.Padding(2);
			this.panel2.Name = "panel2";
			this.panel2.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.panel2.Size = new System.Drawing.Size(513, 32);
			this.panel2.TabIndex = 3;
			// 
			// query
			// 
			this.query.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.query.Dock = System.Windows.Forms.DockStyle.Fill;
			this.query.Location = new System.Drawing.Point(0, 3);
			this.query.MinimumSize = new System.Drawing.Size(2, 16);
			this.query.Name = "query";
			this.query.ReadOnly = true;
			this.query.Size = new System.Drawing.Size(513, 29);
			this.query.TabIndex = 1;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.cancelButton.Location = new System.Drawing.Point(419, 5);
			this.cancelButton.Margin = new System.Windows.Forms.Padding(9, 3, 3, 3);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(89, 28);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this._span);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(7, 382);
			this.panel1.Margin = new System.Windows.Forms.Padding(2);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.panel1.Size = new System.Drawing.Size(513, 38);
			this.panel1.TabIndex = 4;
			// 
			// _span
			// 
			this._span.Dock = System.Windows.Forms.DockStyle.Right;
			this._span.Location = new System.Drawing.Point(408, 5);
			this._span.Margin = new System.Windows.Forms.Padding(2);
			this._span.Name = "_span";
			this._span.Size = new System.Drawing.Size(11, 28);
			this._span.TabIndex = 4;
			// 
			// enableMultiDatasetsMode
			// 
			this.enableMultiDatasetsMode.Dock = System.Windows.Forms.DockStyle.Top;
			this.enableMultiDatasetsMode.Location = new System.Drawing.Point(7, 6);
			this.enableMultiDatasetsMode.Margin = new System.Windows.Forms.Padding(2);
			this.enableMultiDatasetsMode.Name = "enableMultiDatasetsMode";
			this.enableMultiDatasetsMode.Size = new System.Drawing.Size(513, 16);
			this.enableMultiDatasetsMode.TabIndex = 5;
			this.enableMultiDatasetsMode.Text = "Allow to select multiple nodes and create separate dataset for each node.";
			this.enableMultiDatasetsMode.UseVisualStyleBackColor = true;
			this.enableMultiDatasetsMode.CheckedChanged += new System.EventHandler(this.enableMultiDatasetsMode_CheckedChanged);
			// 
			// JsonQueryDesignerForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(527, 426);
			this.Controls.Add(this.jsonTree);
			this.Controls.Add(this.enableMultiDatasetsMode);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1918, 1594);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(538, 404);
			this.Name = "JsonQueryDesignerForm";
			this.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
			this.Text = "JSON Query Designer";
			this.jsonTree.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
