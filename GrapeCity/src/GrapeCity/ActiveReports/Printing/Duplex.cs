namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The printer's two-sided printing setting of the report's page settings (written from its callers:
	/// PageSettings and the printer settings). The values are those of System.Drawing.Printing.Duplex,
	/// to which the Win conversions cast it.
	/// </summary>
	public enum Duplex
	{
		Default = -1,
		Simplex = 1,
		Vertical = 2,
		Horizontal = 3
	}
}
