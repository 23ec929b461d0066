/*
 * Adds two settings to DesignerSettings: a control lock, off by default, and a data source icon
 * flag, on by default.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.IO.Compression;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportDesignerOptions : DesignerSettings
	{
		public bool LockControls { get; set; }
		public bool ShowDataSourceIcon { get; set; }
		public ReportDesignerOptions()
		{
			ShowDataSourceIcon = true;
		}
	}

}
