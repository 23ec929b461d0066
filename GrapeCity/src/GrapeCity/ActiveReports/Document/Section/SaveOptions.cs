/*
 * Save mode: Normal or Compressed.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public enum SaveOptions
{
	Normal,
	Compressed
}
