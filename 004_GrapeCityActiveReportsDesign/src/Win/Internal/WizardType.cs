namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Written for the build: declared nowhere in the tree; the wizard kinds its callers name (the report item
	// wizards for tables, tablixes, charts and other data regions, or none).
	internal enum WizardType
	{
		None,
		DataRegion,
		Chart,
		Table,
		Tablix
	}
}
