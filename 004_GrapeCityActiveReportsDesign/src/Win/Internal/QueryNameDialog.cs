// StyleSheetNameDialog, the name the style sheet editors (077's StyleSheetEditorForm, 007's StyleSheetEditor2) use, is this dialog.
global using StyleSheetNameDialog = GrapeCity.ActiveReports.Design.Win.Internal.QueryNameDialog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class QueryNameDialog : Form
	{
		/// <summary>
		/// allowTextInput picks between typing a new name (DropDown) and choosing only an existing
		/// sheet (DropDownList).
		/// </summary>
		public QueryNameDialog(List<EmbeddedStyleSheet> styleSheets, bool allowTextInput)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			_styleSheets = styleSheets;
			_allowTextInput = allowTextInput;
			cbStyleSheetName.DropDownStyle = allowTextInput ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
		}

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message
		{
			get { return lText.Text; }
			set { lText.Text = value; }
		}

		/// <summary>
		/// Only empty and whitespace-only names are rejected; unlike style names, a name matching
		/// an existing sheet is accepted, since picking one is the point of the list.
		/// </summary>
		private void CheckStyleSheetName()
		{
			string txt = cbStyleSheetName.Text;
			string error = string.Empty;

			if (string.IsNullOrEmpty(txt))
				error = GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.ErrorEmptyStyleSheetName;
			else if (string.IsNullOrEmpty(txt.Trim()))
				error = string.Format(GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.ErrorInvalidStyleSheetName, txt);

			bOk.Enabled = error == string.Empty;
			errorProvider.SetError(cbStyleSheetName, error);
		}

		#region event handlers
		private void ChooseStyleSheetDialog_Load(object sender, EventArgs e)
		{
			// A null or empty list leaves the combo empty, so in list-only mode the text stays
			// empty and OK stays disabled.
			if (_styleSheets != null)
			{
				if (_styleSheets.Count > 0)
				{
					foreach (EmbeddedStyleSheet ess in _styleSheets)
					{
						cbStyleSheetName.Items.Add(ess.Name);
					}
					// In list-only mode the first sheet is preselected, so OK starts enabled; in
					// text mode the box starts empty.
					if (!_allowTextInput)
						cbStyleSheetName.SelectedIndex = 0;
				}
			}
			// Runs even with no sheets, so OK starts disabled whenever the box is empty.
			CheckStyleSheetName();
		}

		private void bOk_Click(object sender, EventArgs e)
		{
			// Returns the combo text, which is either the typed name or the selected sheet's name.
			StyleSheetName = cbStyleSheetName.Text;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cbStyleSheetName_TextChanged(object sender, EventArgs e)
		{
			// The combo's text changes both when the user types and when an item is selected, so
			// either action re-validates the name.
			CheckStyleSheetName();
		}
		#endregion event handlers

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
