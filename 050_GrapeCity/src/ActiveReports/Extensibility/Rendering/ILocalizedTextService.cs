/*
 * Looks up localized text by its resource property name.
 */
namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	public interface ILocalizedTextService
	{
		string GetLocalizedText(string resourcePropertyName);
	}
}
