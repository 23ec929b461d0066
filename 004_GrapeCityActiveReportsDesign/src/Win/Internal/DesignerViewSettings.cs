using GrapeCity.ActiveReports.Design.Win.Internal.Ui.Views;
using GrapeCity.ActiveReports.Design.Win.Internal.Ui;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Interaction;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignerViewSettings : DesignerSettings
	{
		public bool LockControls { get; set; }
		public bool ShowDataSourceIcon { get; set; }

		/// <summary>
		/// The data source icon is shown unless turned off; LockControls starts false.
		/// </summary>
		public DesignerViewSettings()
		{
			ShowDataSourceIcon = true;
		}
	}
}
