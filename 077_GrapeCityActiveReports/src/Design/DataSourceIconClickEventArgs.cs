using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Raised when the data source icon is clicked, before the selection dialog opens.
	/// </summary>
	public class DataSourceIconClickEventArgs : EventArgs
	{
		public DataSourceIconClickEventArgs() { }

		/// <summary>
		/// Dialog for data source selecting won't be shown if set to true.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
