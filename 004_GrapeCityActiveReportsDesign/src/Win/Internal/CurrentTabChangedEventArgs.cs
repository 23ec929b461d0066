/*
 * Event data carrying the designer tab that became current, fixed at construction and exposed
 * read-only.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CurrentTabChangedEventArgs : EventArgs
	{
		private readonly DesignerTab _currentTab;

		public CurrentTabChangedEventArgs(DesignerTab currentTab)
		{
			_currentTab = currentTab;
		}

		public DesignerTab CurrentTab
		{
			get
			{
				return _currentTab;
			}
		}
	}
}
