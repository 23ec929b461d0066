#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

/// <summary>
/// The font weight names that a report item's style takes, as the designer offers them.
/// Written from its callers (declared in no file of the tree).
/// </summary>
internal enum FontWeight
{
	Lighter,
	Thin,
	ExtraLight,
	Light,
	Normal,
	Medium,
	SemiBold,
	Bold,
	ExtraBold,
	Heavy,
	Bolder
}
