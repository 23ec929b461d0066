/*
 * Collects the name, type and optional parent of a new style for the style sheet passed to the
 * constructor. On load the parent list holds only "(None)". The type combo is bound to the label
 * table, and changing the type refills the parent list with that sheet's styles of the chosen
 * type. Name validation runs on load and on every edit, and OK is enabled only for a non-blank
 * name the sheet does not already contain. OK writes StyleParent, StyleName and StyleType, then
 * closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class NewStyleDialog2 : Form
	{
		/// <summary>
		/// Maps each localized type label to a boxed StyleType, which is why readers cast the
		/// selected item's Value back to StyleType; the case-insensitive comparer makes labels
		/// differing only in case collide when the table is built.
		/// </summary>
		private static readonly Dictionary<string, object> StyleTypeLabels = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase)
		{
			{ GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.StyleTypeCommon, PageReportModel.StyleType.Common },
			{ GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.StyleTypeText,PageReportModel.StyleType.Text },
			{ GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.StyleTypeTableOfContent,PageReportModel.StyleType.TableOfContent },
			{ GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.StyleTypeTableOfContentLevel,PageReportModel.StyleType.TableOfContentLevel }
		};

		public NewStyleDialog2(StyleSheet styleSheet)
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it writes to the controls that call
			// creates.
			LocalizeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			// Kept for both the parent list and the duplicate-name check.
			_styleSheet = styleSheet;
		}

		private void LocalizeComponent()
		{
			lName.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.LabelName;
			lType.Text = Resources.CommonResources.LabelType;
			lParent.Text = Resources.CommonResources.ParentLabel;
			Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.NewStyleDialogTitle;
			bOk.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.OK;
			bCancel.Text = GrapeCity.ActiveReports.Design.Resources.CommonResources.Cancel;
		}


		private void FillParents(StyleType? styleTypeFilter)
		{
			cbParent.Items.Clear();
			// Index 0 is always the "(None)" placeholder, and bOk_Click treats it as "no parent".
			cbParent.Items.Add("(None)");
			cbParent.SelectedIndex = 0;

			// A null filter leaves only "(None)", so no parent can be chosen.
			if (styleTypeFilter != null)
				foreach (Style item in _styleSheet.Where(b => b.Type == styleTypeFilter.Value))
				{
					// Only names are stored; bOk_Click resolves the chosen parent again through
					// the sheet's indexer.
					cbParent.Items.Add(item.Name);
				}
		}

		private void CheckStyleName()
		{
			string name = tbName.Text;
			string error = string.Empty;

			// Checks run in order: empty, whitespace-only, then already present in the sheet. For
			// example, "  " fails the second check and the duplicate lookup is never reached.
			if (string.IsNullOrEmpty(name))
				error = GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.ErrorEmptyStyleName;
			else if (string.IsNullOrEmpty(name.Trim()))
				error = string.Format(GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.ErrorInvalidStyleName, name);
			else if (_styleSheet[name] != null)
				error = GrapeCity.ActiveReports.Design.Resources.StyleSheetResources.ErrorDuplicateStyleName;

			// An empty error both enables OK and clears the error icon on the name box.
			bOk.Enabled = error == string.Empty;
			errorProvider.SetError(tbName, error);
		}

		#region event handlers
		private void NewStyleDialog_Load(object sender, EventArgs e)
		{
			FillParents(null);

			// The binding yields KeyValuePair items, with Key shown as text and Value holding the
			// StyleType.
			cbType.DataSource = new BindingSource(StyleTypeLabels, null);
			cbType.ValueMember = "Value";
			cbType.DisplayMember = "Key";
			cbType.SelectedIndex = 0;

			CheckStyleName();
		}

		private void bOk_Click(object sender, EventArgs e)
		{
			string name = tbName.Text;
			// Index 0 is "(None)", so StyleParent is left untouched unless a real style is picked.
			if (cbParent.SelectedIndex > 0)
				StyleParent = _styleSheet[cbParent.Text];
			StyleName = name;
			StyleType = (StyleType)((KeyValuePair<string, object>)cbType.SelectedItem).Value;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void tbName_TextChanged(object sender, EventArgs e)
		{
			CheckStyleName();
		}

		private void cbType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex is -1 when no type is selected; the parent list is then disabled and
			// reduced to "(None)".
			cbParent.Enabled = cbType.SelectedIndex > -1;
			if (!cbParent.Enabled)
				FillParents(null);
			else
			{
				StyleType stype = (StyleType)((KeyValuePair<string, object>)cbType.SelectedItem).Value;
				FillParents(stype);
			}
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
