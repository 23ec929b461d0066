using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A report item that can be added to the interactivity controller for toggling.
	/// </summary>
	public interface IToggleController
	{
		/// <summary>
		/// Determines whether this item can be toggled.
		/// </summary>
		bool IsToggle { get; }

		/// <summary>
		/// Determines whether this item is expanded
		/// </summary>
		bool IsExpanded { get; }

		/// <summary>
		/// Toggles the origin item and its children.
		/// </summary>
		void Toggle();

		/// <summary>
		/// Provides initial toggle state for the target
		/// </summary>
		bool InitialState { get; }

		/// <summary>
		/// Identifier of the object to toggle.
		/// </summary>
		String ActionKey { get; }
	}
}
