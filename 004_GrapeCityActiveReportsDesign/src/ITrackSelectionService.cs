/*
 * Declares selection tracking: showing a frame, handling a selection change that returns an
 * integer, refreshing the property browser, and a change event.
 */
using System;

namespace GrapeCity.ActiveReports.Design
{
	internal interface ITrackSelectionService
	{
		void ShowFrame();

		int OnSelectChange();

		void RefreshPropertyBrowser();

		event EventHandler SelectionChange;
	}
}
