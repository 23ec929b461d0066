/*
 * Declares a private delegate type on Designer for methods that take a service container, a page
 * report data source, an owner window and a prompt flag, and return Credentials2.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design
{
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		private delegate Credentials2 GetCredentialsDelegate(IServiceContainer serviceContainer, PageReportModel.DataSource dataSource, IWin32Window owner, bool prompt);
	}
}
