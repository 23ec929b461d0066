
/*
 * Reads the auto-invoke wizard flag from configuration once, at construction, defaulting to true;
 * later sets change only this object.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataRegionWizardSettings : GrapeCity.ActiveReports.Design.Tools.IAutoInvokeDataRegionWizardConfigurator
	{
		public DataRegionWizardSettings()
		{
			AutoInvokeDataRegionWizard =
				CalroRenamics.Globalization.Globals.GetConfigFlag("Designer.AutoInvokeDataRegionWizard",
					"AutoInvokeDataRegionWizard", true);
		}

		public bool AutoInvokeDataRegionWizard { get; set; }
	}
}
