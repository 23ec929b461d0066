/*
 * Text wrapping: none, at word boundaries or at any character.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;

internal enum WrapMode
{
	NoWrap,
	WordWrap,
	CharWrap
}
