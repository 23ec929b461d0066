/*
 * Translates chart backdrops, pens and fonts, with a flag that selects the inverse direction, and
 * exposes ResetMap.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IChartTranslator
	{
		BackdropFill Translate(BackdropFill backdrop, bool inverse);

		Pen2 Translate(Pen2 pen, bool inverse);

		TextFont Translate(TextFont font, bool inverse);

		void ResetMap();
	}
}
