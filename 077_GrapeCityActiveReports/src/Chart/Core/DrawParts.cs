using System;

namespace GrapeCity.ActiveReports.Chart.Core
{
	/// <summary>
	/// The parts of a chart that one drawing pass paints: the chart itself, the objects over it
	/// (annotations), the tooltips' image map, or all of them.
	/// </summary>
	[Flags]
	public enum DrawParts
	{
		Chart = 1,
		Objects = 2,
		Tooltips = 4,
		All = Chart | Objects | Tooltips
	}
}
