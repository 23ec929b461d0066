using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// What the chart lets the user do with the mouse at run time.
	/// </summary>
	[Flags]
	public enum UIOptions
	{
		None = 0,
		/// <summary>The context menu offers the customization commands.</summary>
		ContextCustomize = 1,
		/// <summary>Items are hit-tested even when they have no mouse handlers.</summary>
		ForceHitTesting = 2,
		/// <summary>The chart designer opens from the chart.</summary>
		Customization = 4,
		/// <summary>Mouse events pass through the chart to the control under it.</summary>
		MouseTransparency = 8,
		/// <summary>Series tooltips come from the caller (Series.OnMouseMove leaves them to it) instead of the point labels.</summary>
		UseCustomTooltips = 16
	}
}
