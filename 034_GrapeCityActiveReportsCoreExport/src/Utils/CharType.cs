namespace GrapeCity.ActiveReports.Core.Export.Word.Utils
{
	/// <summary>
	/// Stored as a byte, so values must stay within 0 to 255.
	/// </summary>
	internal enum CharType : byte
	{
		// ReSharper disable UnusedMember.Global
		HighANSI,
		ASCII,
		ComplexScript,
		EastAsian,
		// ReSharper restore UnusedMember.Global
	}
}
