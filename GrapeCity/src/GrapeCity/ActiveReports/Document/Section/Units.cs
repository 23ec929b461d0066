namespace GrapeCity.ActiveReports.Document.Section;

public enum Units
{
	/// <summary>
	/// Centimeters is 0, so the default unit is centimeters.
	/// </summary>
	Centimeters,
	Inches,
	Pixels,
	Document
}
