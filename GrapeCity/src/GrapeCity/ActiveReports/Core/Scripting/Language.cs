namespace GrapeCity.ActiveReports.Core.Scripting
{
	/// <summary>
	/// Language version
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// Specifies C#
		/// </summary>
		CS = 0,
		/// <summary>
		/// Specifies Visual Basic
		/// </summary>
		VB = 1
	}
}
