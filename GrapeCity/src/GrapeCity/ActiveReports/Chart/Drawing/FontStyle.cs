using System;

namespace GrapeCity.ActiveReports.Chart.Drawing
{
	/// <summary>
	/// Style flags of the chart's own <see cref="Font"/>; the values are those of System.Drawing.FontStyle.
	/// ScriptUpdater rewrites old scripts to this name.
	/// </summary>
	[Flags]
	public enum FontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4,
		Strikeout = 8
	}
}
