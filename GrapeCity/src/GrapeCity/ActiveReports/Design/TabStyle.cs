using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines the tab styles for the 'GrapeCity.ActiveReports.Tools.UI.Tabs' designer control.
	/// </summary>
	[Flags]
	internal enum TabStyle
	{
		/// <summary>
		/// no style specified.
		/// </summary>
		None = 0,
		/// <summary>
		/// default style. uses Rectangular shape for tabs.
		/// </summary>
		Default = 1,
		/// <summary>
		/// same as Visual studio .Net style. uses trapezoid shape for tabs.
		/// </summary>
		VisualStudio = 2,
		/// <summary>
		/// buttons style. uses buttons for tabs.
		/// </summary>
		Buttons = 3
	}
}
