// Written from its caller, WizardForm (its Axes step), from the WizardAxesPage tab captions in
// Globalization.strings and from the editor it hosts, WizardAxisEditorControl: one tab for the X axis and one
// for the Y axis of the preview chart's first area (ChartArea.Axes slots 0 and 2, see StandardAxis).
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;

namespace GrapeCity.ActiveReports.Chart.Win.Wizard
{
	internal class WizardAxesPage : UserControl, IWizardDatasourceListener
	{
		private readonly TabControl tabControlAxes = new TabControl();

		private readonly TabPage tabPageX = new TabPage();

		private readonly TabPage tabPageY = new TabPage();

		private readonly WizardAxisEditorControl axisEditorX = new WizardAxisEditorControl();

		private readonly WizardAxisEditorControl axisEditorY = new WizardAxisEditorControl();

		private WizardForm wizardForm;

		public WizardAxesPage()
		{
			SuspendLayout();
			tabPageX.Text = strings.WizardAxesPageTabPageXText;
			tabPageY.Text = strings.WizardAxesPageTabPageYText;
			axisEditorX.Dock = DockStyle.Fill;
			axisEditorY.Dock = DockStyle.Fill;
			tabPageX.Controls.Add(axisEditorX);
			tabPageY.Controls.Add(axisEditorY);
			tabControlAxes.TabPages.Add(tabPageX);
			tabControlAxes.TabPages.Add(tabPageY);
			tabControlAxes.Dock = DockStyle.Fill;
			tabControlAxes.Font = DefaultFontFactory.DefaultTabsFont;
			Controls.Add(tabControlAxes);
			Font = DefaultFontFactory.DefaultWinFormsFont;
			Name = "WizardAxesPage";
			ResumeLayout(false);
		}

		public WizardForm WizardForm
		{
			set
			{
				wizardForm = value;
				displayAxes();
			}
		}

		public void OnDatasourceChanged()
		{
			// A new data source can change the preview's areas, so the editors are given the axes again.
			displayAxes();
		}

		private void displayAxes()
		{
			if (wizardForm == null)
				return;
			ChartArea area = wizardForm.PreviewControl.ChartAreas.Count > 0 ? wizardForm.PreviewControl.ChartAreas[0] : null;
			bool hasAxes = area != null && area.Axes.Count > (int)StandardAxis.AxisY;
			Enabled = hasAxes;
			if (hasAxes)
			{
				axisEditorX.SetData(area.Axes[(int)StandardAxis.AxisX], wizardForm);
				axisEditorY.SetData(area.Axes[(int)StandardAxis.AxisY], wizardForm);
			}
		}
	}
}
