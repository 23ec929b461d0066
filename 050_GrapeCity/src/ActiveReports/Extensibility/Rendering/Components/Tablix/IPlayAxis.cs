/*
 * Play axis with a slider and a docking option string; marked obsolete.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface IPlayAxis
	{
		ISlider Slider { get; }
		string DockingOption { get; }
	}
}
