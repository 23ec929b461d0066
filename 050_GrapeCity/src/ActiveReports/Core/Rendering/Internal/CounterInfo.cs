/*
 * Holds one counter's list numbering settings: direction flag, separator text and list style, with
 * its CSS value starting unset.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal struct CounterInfo
	{
		internal bool reversed;
		internal string separator;
		internal CssValue value;
		internal string listStyle;

		internal CounterInfo(bool reversed, string separator, string listStyle)
		{
			this.reversed = reversed;
			this.separator = separator;
			value = null;
			this.listStyle = listStyle;
		}
	}
}
