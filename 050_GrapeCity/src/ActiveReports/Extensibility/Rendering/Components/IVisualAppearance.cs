using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a graphics item with its properties.
	/// </summary>
	[Obsolete("This is not used anywhere, and should be removed")]
	public interface IVisualAppearance
	{
		/// <summary>
		/// Image id, image link or image heap node Id.
		/// </summary>
		string Image { get; }

		/// <summary>
		/// Type of the image data.
		/// </summary>
		ImageSource ImageSource { get; }

		/// <summary>
		/// Transparency percentage, if supported by the primitive component.
		/// </summary>
		float Transparency { get; }

		/// <summary>
		/// Gets or sets the background color (if applicable).
		/// </summary>
		System.Drawing.Color BackgroundColor { get; set; }

		/// <summary>
		///  Interactivity States of element.
		/// </summary>
		InteractivityStates InteractivityStates { get; }

		/// <summary>
		/// Gets or sets the text of the tooltip.
		/// </summary>
		string TooltipText { get; set; }

		/// <summary>
		/// Returns if the component is visible or not.
		/// </summary>
		bool Visible { get; }

		/// <summary>
		/// Controls how tooltips are displayed. 
		/// </summary>
		TooltipType Tooltip { get; }
	}

	/// <summary>
	/// State of an object.
	/// </summary>
	[Flags]
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum InteractivityStates
	{
		/// <summary>
		/// Normal state.
		/// </summary>
		StateNormal = 1,

		/// <summary>
		/// Rollover state.
		/// </summary>
		StateRollover = 2,

		/// <summary>
		/// Down state.
		/// </summary>
		StateDown = 4,
	}

	/// <summary>
	/// Type of tooltip.
	/// </summary>
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum TooltipType
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,

		/// <summary>
		/// Tooltip.
		/// </summary>
		Tooltip = 1,

		/// <summary>
		/// Balloon.
		/// </summary>
		Balloon = 2,
	}
}
