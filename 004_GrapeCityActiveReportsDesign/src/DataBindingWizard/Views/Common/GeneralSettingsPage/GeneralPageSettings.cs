/*
 * Immutable value carrying the caption for the general section, the caption for the collection
 * items section, and the component that builds the general settings panel.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.GeneralSettingsPage
{
	internal struct GeneralPageSettings
	{
		public GeneralPageSettings(string generalSectionGroupHeader, string pageSettingsGroupHeader, IGeneralComponent generalComponent)
		{
			GeneralSectionGroupHeader = generalSectionGroupHeader;
			PageSettingsGroupHeader = pageSettingsGroupHeader;
			GeneralComponent = generalComponent;
		}

		internal string GeneralSectionGroupHeader { get; }
		internal string PageSettingsGroupHeader { get; }
		internal IGeneralComponent GeneralComponent { get; }
	}
}
