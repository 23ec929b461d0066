/*
 * A panel holding a single header with the "data region not found" text, in a vertical stack that
 * fills the panel.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased.SelectorPageControls
{
	internal class AIDataRegionsEmptyResults : DataWizardPanel
	{
		public AIDataRegionsEmptyResults(DataWizardUiFactory ui) : base(ui)
		{
			var layout = InitializeLayout();

			Controls.Add(layout);
		}

		private TableLayoutPanel InitializeLayout()
		{
			var heading = DataWizardUiFactory.Header(DataBindingWizardResources.AIDataRegionNotFound);
			var layout = DataWizardUiFactory.VStack(heading);
			layout.Dock = DockStyle.Fill;
			return layout;
		}
	}
}
