using System.Data.SqlClient;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	/// <summary>
	/// Updates the busy state of the wizard.
	/// </summary>
	internal interface IStateUpdater
	{
		/// <summary>
		/// Sets the busy state: true or false.
		/// </summary>
		bool SetBusyState(bool isBusy);
	}
}
