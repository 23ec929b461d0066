/*
 * Info panel message kinds, Success at zero and Error at one.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal enum InfoPanelMessageType
	{
		Success,
		Error,
	}
}
