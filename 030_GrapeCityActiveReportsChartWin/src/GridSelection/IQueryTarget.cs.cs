using System.Windows.Forms;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	/// <summary>
	/// A simple interface to be implemented by any wizard panel who has child
	/// panels responsible for the data settings
	/// </summary>
	internal interface IDatasourceChangeListener
	{
		/// <summary>
		/// Implemented by Wizard panel with Bind... panels
		/// </summary>
		Wizard.WizardForm WizardForm
		{
			set;
		}

		/// <summary>
		/// Called when the data source changes, so that child binding panels can refresh their
		/// member lists.
		/// </summary>
		void OnDatasourceChanged();
	}
}
