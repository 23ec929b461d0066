namespace GrapeCity.ActiveReports.Printing
{
	/// <summary>
	/// Where a print job goes (written from its callers: the print event arguments and the Win Forms
	/// printer). The values are those of System.Drawing.Printing.PrintAction, from which the Win
	/// Forms printer casts it.
	/// </summary>
	public enum PrintAction
	{
		PrintToFile = 0,
		PrintToPreview = 1,
		PrintToPrinter = 2
	}
}
