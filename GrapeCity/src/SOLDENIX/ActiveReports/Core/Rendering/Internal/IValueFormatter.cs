/*
 * Formats a value as a string using a style and a format string.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IValueFormatter
	{
		string Format(object value, IStyle style, string format);
	}
}
