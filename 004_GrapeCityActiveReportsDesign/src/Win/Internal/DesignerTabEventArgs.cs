/*
 * Carries a DesignerTab that is set at construction and exposed read-only as CurrentTab.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignerTabEventArgs : EventArgs
	{
		private readonly DesignerTab _currentTab;
		public DesignerTabEventArgs(DesignerTab currentTab)
		{
			_currentTab = currentTab;
		}
		public DesignerTab CurrentTab
		{
			get { return _currentTab; }
		}
	}
}
