using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO.Compression;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Design.ArDesigner;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The Designer control is a container for the Report Explorer, Designer surface
	/// and Script Editor. It wires up all the events for each of these controls and 
	/// also docks them if required.  
	/// </summary>
	public partial class Designer : UserControl, IUIService, IARDesignerService
	{
		/// <summary>
		/// Matches callbacks that return CredentialInfo for a page report data source; owner is the
		/// parent window for any prompt shown.
		/// </summary>
		private delegate CredentialInfo GetCredentialsDelegate(IServiceContainer serviceContainer, PageReportModel.DataSource dataSource, IWin32Window owner, bool isRepeatedRequest);
	}
}
