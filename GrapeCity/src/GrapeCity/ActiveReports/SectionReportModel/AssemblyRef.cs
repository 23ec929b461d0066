namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The name of the designer assembly that the section report controls' Designer and Editor
	/// attributes name (written from its caller, Line; the other controls spell the same name out).
	/// </summary>
	internal static class AssemblyRef
	{
		internal const string Design = "SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff";
	}
}
