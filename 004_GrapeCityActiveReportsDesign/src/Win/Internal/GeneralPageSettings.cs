namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using LayoutEditorBase = GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.IGeneralComponent;
	/// <summary>
	/// Objects that represent the strings needed to create the <see cref="T:PageSettingsEditor"/> UI.
	/// It also contains the general component to use it in the <see cref="T:PageSettingsEditor"/>.
	/// </summary>
	internal struct GeneralPageSettings
	{
		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="generalSectionGroupHeader"></param>
		/// <param name="pageSettingsGroupHeader"></param>
		/// <param name="generalComponent"></param>
		public GeneralPageSettings(string generalSectionGroupHeader, string pageSettingsGroupHeader, LayoutEditorBase generalComponent)
		{
			// Plain holder; no value is checked here.
			this.GeneralSectionGroupHeader = generalSectionGroupHeader;
			this.PageSettingsGroupHeader = pageSettingsGroupHeader;
			this.GeneralComponent = generalComponent;
		}

		/// <summary>
		/// Heading text for the first <see cref="T:GroupBox"/>.
		/// </summary>
		internal string GeneralSectionGroupHeader { get; }

		/// <summary>
		/// Heading text for the second <see cref="T:GroupBox"/>.
		/// </summary>
		internal string PageSettingsGroupHeader { get; }

		/// <summary>
		/// The component that creates the general settings section.
		/// </summary>
		internal LayoutEditorBase GeneralComponent { get; }
	}
}
