namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
	using System.ComponentModel;

	/// <summary>
	/// Represents the output format type for rendering extension.
	/// </summary>
	/// <remarks>
	/// This enum will be removed in the next version.
	/// </remarks>
	[System.Obsolete("Will be removed in the next version as unused.")]
	public enum FileFormat
	{
		/// <summary>
		/// Represents Hypertext Markup Language.
		/// </summary>
		[Description("HTML")]
		HTML = 0,

		/// <summary>
		/// Represents Office Open XML.
		/// </summary>
		[Description("Office Open XML")]
		OOXML = 1,
	}
}
