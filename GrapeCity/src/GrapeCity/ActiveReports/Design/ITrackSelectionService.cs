using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Provides notification for the selection change event.
	/// </summary>
	public interface ITrackSelectionService
	{
		//! method
		/// <summary>
		/// Displays frame for the selected object.
		/// </summary>
		void ShowFrame();
		//! method
		/// <summary>
		/// Method is called for selection change event.
		/// </summary>
		/// <returns>0 if OK return</returns>
		int OnSelectChange();
		//! method
		/// <summary>
		/// This refreshes the properties browser for the selected objects.
		/// </summary>
		void RefreshPropertyBrowser();		

		//! event
		/// <summary>
		/// Fires when current selection has been changed.
		/// </summary>
		event EventHandler SelectionChange;
	}
}
