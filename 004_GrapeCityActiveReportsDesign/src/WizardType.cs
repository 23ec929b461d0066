namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The data region a report item wizard builds (declared nowhere in the tree; the values are the
	/// ones the designer, the wizard manager and the report item wizard factory switch on). None means
	/// the item has no wizard.
	/// </summary>
	internal enum WizardType
	{
		None,
		Table,
		Tablix,
		Chart,
		DataRegion
	}
}
