using System;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design
{
	public sealed class ChartDataSourceClickedEventArgs : EventArgs
	{
		private readonly ChartControl _control;

		/// <summary>
		///  Constructor managed data source. 
		/// </summary>
		/// <param name="control">Chart control; contains dyn/managed data source.</param>
		public ChartDataSourceClickedEventArgs(ChartControl control)
		{
			_control = control;
			// Redundant with the bool default, but keeps the documented false default explicit.
			Cancel = false;
		}

		/// <summary>
		/// Chart control is edited.
		/// </summary>
		public ChartControl Chart => _control;

		/// <summary>
		/// Gets or sets a value indicating whether the event should be canceled.
		/// Default value of this Property is false.
		/// </summary>
		public bool Cancel { get; set; }
	}
}
