/*
 * Exposes twelve read-only border values, three per side for left, top, right and bottom: a width
 * as a Length and a style and color as strings.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface IBorders
	{
		Length LeftBorderWidth { get; }

		Length TopBorderWidth { get; }

		Length RightBorderWidth { get; }

		Length BottomBorderWidth { get; }

		string LeftBorderStyle { get; }

		string TopBorderStyle { get; }

		string RightBorderStyle { get; }

		string BottomBorderStyle { get; }

		string LeftBorderColor { get; }

		string TopBorderColor { get; }

		string RightBorderColor { get; }

		string BottomBorderColor { get; }
	}
}
