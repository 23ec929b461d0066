/*
 * Section background: Transparent, which is 0, or Opaque.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum BackgroundStyle
{
	Transparent,
	Opaque
}
