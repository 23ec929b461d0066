/*
 * Carries a name's old and new values for a change event, with the constructor taking the old name
 * first.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class NameChangedEventArgs : EventArgs
	{
		public string NewName;
		public string OldName;

		public NameChangedEventArgs(string oldName, string newName)
		{
			NewName = newName;
			OldName = oldName;
		}
	}
}
