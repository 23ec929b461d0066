/*
 * Carries a read-only DialogResult, fixed at construction, for handlers reacting to a click on the
 * data source icon.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design
{
	public class DataSourceIconClickedEventArgs : EventArgs
	{
		private readonly DialogResult dialogResult;

		public DataSourceIconClickedEventArgs(DialogResult dialogResult)
		{
			this.dialogResult = dialogResult;
		}

		public DialogResult DialogResult => dialogResult;
	}
}
