namespace GrapeCity.ActiveReports.Rdl.Import
{
	/// <summary>
	/// The layout an imported report is converted to (written from its callers): Rdl2011 keeps
	/// the report's sections, the default folds them back into one page layout.
	/// </summary>
	public enum RdlVersion
	{
		Rdl2008,
		Rdl2011
	}
}
