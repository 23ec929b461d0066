/*
 * Dialog that asks for a new style's name and an optional base style from a given style sheet,
 * exposing the choice through StyleName and ParentStyleName once it closes. The base-style list is
 * filled on load, with a leading "(None)" entry followed by only the styles that have no parent
 * themselves.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs;

internal partial class NewStyleDialog : Form
{
	public string StyleName => m_name;

	public string ParentStyleName => m_parentName;

	public NewStyleDialog(StyleSheet StyleSheet)
	{
		InitializeComponent();
		base.Font = DefaultFontFactory.ApplicationDefaultFont;
		LocalizeComponent();
		// Kept for the Load handler, which reads it to fill the base-style combo.
		m_styleSheet = StyleSheet;
	}

	private void LocalizeComponent()
	{
		label1.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.NewStyleDialog_label1Text;
		label2.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.NewStyleDialog_label2Text;
		btnOK.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.NewStyleDialog_btnOKText;
		btnCancel.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.NewStyleDialog_btnCancelText;
		base.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.NewStyleDialog_Text;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void NewStyleDialog_Load(object sender, EventArgs e)
	{
		cbBaseStyle.Items.Add("(None)");
		cbBaseStyle.SelectedIndex = 0;
		// Only top-level styles are offered, so a new style can inherit from a root style but not
		// from one that already inherits.
		for (int i = 0; i < m_styleSheet.Count; i++)
		{
			if (m_styleSheet[i].Parent == null)
			{
				cbBaseStyle.Items.Add(m_styleSheet[i].Name);
			}
		}
	}

	private void btnOK_Click(object sender, EventArgs e)
	{
		// The name is taken as typed; no check for empty or duplicate names is made here.
		m_name = txtName.Text;
		// Index 0 is "(None)"; choosing it leaves the parent name unchanged, so no base style is
		// reported.
		if (cbBaseStyle.SelectedIndex != 0)
		{
			m_parentName = cbBaseStyle.Text;
		}
		Close();
	}

	private void btnCancel_Click(object sender, EventArgs e)
	{
		// Cancel closes without storing a name or parent.
		Close();
	}
}
