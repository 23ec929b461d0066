namespace GrapeCity.ActiveReports.Rdl.Import
{
	/// <summary>
	/// Whether an imported tablix is converted to a simpler data region (written from its callers).
	/// </summary>
	public enum TablixConversionType
	{
		None,
		SmartConvert
	}
}
