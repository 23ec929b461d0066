/*
 * Import rule: its Href, its Media list and the StyleSheet it refers to.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IImportRule : ICssRule
	{
		ICssStyleSheet StyleSheet { get; }
		IMediaList Media { get; }
		string Href { get; }
	}
}
