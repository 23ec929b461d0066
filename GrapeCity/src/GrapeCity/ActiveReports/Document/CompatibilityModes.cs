/*
 * Rendering compatibility mode: GDI or CrossPlatform.
 */
namespace GrapeCity.ActiveReports.Document;

public enum CompatibilityModes
{
	GDI,
	CrossPlatform
}
