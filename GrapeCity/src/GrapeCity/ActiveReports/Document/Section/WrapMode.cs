/*
 * Text wrapping: none, by word or by character.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum WrapMode
{
	NoWrap,
	WordWrap,
	CharWrap
}
