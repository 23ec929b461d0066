/*
 * View options for the designer: controls start unlocked, and the constructor turns the data
 * source icon on.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignerViewSettings : DesignerSettings
	{
		public bool LockControls { get; set; }
		public bool ShowDataSourceIcon { get; set; }

		public DesignerViewSettings()
		{
			ShowDataSourceIcon = true;
		}
	}
}
