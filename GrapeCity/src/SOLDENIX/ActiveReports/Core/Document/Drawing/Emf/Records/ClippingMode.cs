namespace GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records
{
	/// <summary>
	/// How a selected clip path combines with the present clip (the EMF RegionMode values).
	/// </summary>
	internal enum ClippingMode
	{
		And = 1,
		Or = 2,
		Xor = 3,
		Diff = 4,
		Copy = 5
	}
}
