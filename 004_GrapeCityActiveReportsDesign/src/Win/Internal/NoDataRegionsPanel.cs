/*
 * Fills its area with one header that tells the user no data regions were found.
 * AIDataRegionsPanel shows it as its empty result.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class NoDataRegionsPanel : BindableControl
	{
		/// <summary>
		/// Initialize new instance of <see cref="NoDataRegionsPanel"/> class
		/// </summary>
		public NoDataRegionsPanel(DesignControlFactory ui) : base(ui)
		{
			var layout = InitializeLayout();
			Controls.Add(layout);
		}

		private TableLayoutPanel InitializeLayout()
		{
			var headerLabel = DesignControlFactory.Header(DataBindingWizardResources.AIDataRegionNotFound);

			var layout = DesignControlFactory.VStack(new Control[] { headerLabel });
			// Docking fills the panel so the header uses all the space it is given.
			layout.Dock = DockStyle.Fill;
			return layout;
		}
	}
}
