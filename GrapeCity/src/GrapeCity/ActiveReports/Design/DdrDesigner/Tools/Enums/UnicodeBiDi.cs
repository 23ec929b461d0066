/*
 * Unicode bidirectional mode: Normal, Embed or BidiOverride.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum UnicodeBiDi
{
	Normal,
	Embed,
	BidiOverride
}
