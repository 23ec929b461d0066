/*
 * Passes the newly active DesignerTab to handlers; only this assembly can create instances.
 */
using System;

namespace GrapeCity.ActiveReports.Design
{
	public sealed class DesignerTabChangedEventArgs : EventArgs
	{
		private DesignerTab _activeTab;
		internal DesignerTabChangedEventArgs(DesignerTab activeTab)
		{
			_activeTab = activeTab;
		}

		public DesignerTab ActiveTab => _activeTab;
	}
}
