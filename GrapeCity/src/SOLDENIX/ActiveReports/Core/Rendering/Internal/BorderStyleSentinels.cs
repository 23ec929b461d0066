/*
 * Reserves two BorderDrawingStyle values, cast from 255 and 254, as markers for no value and for
 * an empty value.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class BorderStyleSentinels
	{
		internal const BorderDrawingStyle NoValue = (BorderDrawingStyle)255;

		internal const BorderDrawingStyle EmptyValue = (BorderDrawingStyle)254;
	}
}
