using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Tweaks
{
	/// <summary>The flags of the section Excel export's Tweak setting (OR'ed together).</summary>
	[Flags]
	internal enum TweakFlags
	{
		None = 0,
		IgnoreColors = 1,
		NoRowMerging = 2,
		NoColumnMerging = 4,
		RemoveOverlaps = 8,
		ShowPageItemsDebugForm = 16,
		ShowRowsAndColumnsDebugForm = 32,
		ShowColumnStatisticsSheet = 64
	}
}
