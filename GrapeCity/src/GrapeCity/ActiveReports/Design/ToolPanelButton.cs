using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumeration specifies the various buttons on tool panel.
	/// </summary>
	[Flags]
	public enum ToolPanelButton
	{
		/// <summary>
		/// Specifies none toggle button for the tool panel.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies all toggle buttons for the tool panel.
		/// </summary>
		All = DimensionLines | GridMode | SnapGrid | SnapLines | MouseMode | ZoomSlider,
		/// <summary>
		/// Specifies dimension lines toggle button for the tool panel.
		/// </summary>
		DimensionLines = 0x0001,
		/// <summary>
		/// Specifies grid mode toggle button for the tool panel.
		/// </summary>
		GridMode = 0x0002,
		/// <summary>
		/// Specifies snap grid toggle button for the tool panel.
		/// </summary>
		SnapGrid = 0x0004,
		/// <summary>
		/// Specifies snap lines toggle button for the tool panel.
		/// </summary>
		SnapLines = 0x0008,
		/// <summary>
		/// Specifies mouse mode selection button for the tool panel.
		/// </summary>
		MouseMode = 0x0010,
		/// <summary>
		/// Specifies zoom slider button for the tool panel.
		/// </summary>
		ZoomSlider = 0x0020
	}
}
