/*
 * Flags for axis auto-scaling.
 */
using System;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Items
{
	[Flags]
	internal enum AutoScaleType
	{
		None = 0,
		Min = 1,
		Max = 2,
		MajorTick = 4,
		MinorTick = 8,
		SmartLabelFormat = 0x10,
		/// <summary>
		/// 0x1c = 4 + 8 + 16, so SmartLabels is MajorTick | MinorTick | SmartLabelFormat; Full =
		/// 0x1f also adds Min and Max.
		/// </summary>
		SmartLabels = 0x1c,
		Full = 0x1f
	}
}
