using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataEngine;

namespace GrapeCity.ActiveReports
{
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Provides information when <see cref="PageReport.LocateDataSource"/> event occurs.
	/// </summary>
	public sealed class LocateDataSourceEventArgs : EventArgs
	{
		/// <summary>
		/// Gets or sets custom data extension's query.
		/// </summary>
		public object Data { get; set; }

		/// <summary>
		/// Gets data set for resolution.
		/// </summary>
		public IDataSet DataSet { get; }

		/// <summary>
		/// Gets <see cref="Report"/> object containing the dataset.
		/// </summary>
		public Report Report { get; }

		/// <summary>
		/// Gets list of dataset parameters
		/// </summary>
		public IReadOnlyList<DataParameter> Parameters { get; }

		/// <summary>
		/// Data is left null for handlers to set; DataSet, Report and Parameters are fixed when the
		/// event is raised.
		/// </summary>
		internal LocateDataSourceEventArgs(Report report, IDataSet dataSet, IReadOnlyList<DataParameter> parameters)
		{
			DataSet = dataSet;
			Report = report;
			Parameters = parameters;
		}
	}
}
