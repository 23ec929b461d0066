/*
 * Declares a prompt that asks for credentials for a report data source or a provider name. The
 * prompt is shown over the given owner window.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.CredentialsHelper
{
	internal interface ICredentialPromptService
	{
		Credentials? ShowCredentialPrompt(DataSource dataSource, string prompt, IWin32Window owner);

		Credentials? ShowCredentialPrompt(string providerName, string prompt, IWin32Window owner);
	}
}
