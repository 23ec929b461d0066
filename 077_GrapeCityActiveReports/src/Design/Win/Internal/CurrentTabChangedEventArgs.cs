/*
 * Internal event data holding the current DesignerTab, set once in the constructor and read
 * through CurrentTab.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CurrentTabChangedEventArgs : EventArgs
	{
		private readonly DesignerTab _currentTab;
		public CurrentTabChangedEventArgs(DesignerTab currentTab)
		{
			_currentTab = currentTab;
		}

		public DesignerTab CurrentTab => _currentTab;
	}
}
