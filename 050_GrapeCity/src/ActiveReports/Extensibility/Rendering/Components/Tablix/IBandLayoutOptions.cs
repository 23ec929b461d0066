/*
 * Band layout settings: row and column counts and cover flow, play axis and tab strip parts;
 * marked obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface IBandLayoutOptions
	{
		int RowCount { get; }
		int ColumnCount { get; }
		ICoverFlow CoverFlow { get; }
		IPlayAxis PlayAxis { get; }
		ITabStrip TabStrip { get; }
	}
}
