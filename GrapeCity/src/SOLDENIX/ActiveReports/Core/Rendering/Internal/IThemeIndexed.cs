/*
 * Exposes an integer index into a theme.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IThemeIndexed
	{
		int ThemeIndex { get; }
	}
}
