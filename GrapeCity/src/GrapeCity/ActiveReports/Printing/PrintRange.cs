namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// The pages a print job takes (written from its callers: the printer settings, the document
	/// printer and the print dialog state). The values are those of System.Drawing.Printing.PrintRange
	/// and of the print dialog's flags, to which the Win conversions cast it.
	/// </summary>
	public enum PrintRange
	{
		AllPages = 0,
		SomePages = 2
	}
}
