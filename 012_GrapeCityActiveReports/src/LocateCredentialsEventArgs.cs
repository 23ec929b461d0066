using System;

namespace GrapeCity.ActiveReports
{
	using GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Provides information when <see cref="PageReport.LocateCredentials"/> event occurs.
	/// </summary>
	public sealed class LocateCredentialsEventArgs : EventArgs
	{
		/// <summary>
		/// Gets current data source.
		/// </summary>
		public DataSource DataSource { get; }

		/// <summary>
		/// Gets data source report path.
		/// </summary>
		public string ReportPath { get; }

		/// <summary>
		/// Gets or sets user name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets password for <see cref="UserName"/>.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Gets credentials prompt.
		/// </summary>
		public string PromptText { get; }

		/// <summary>
		/// Initializes new instance of <see cref="LocateCredentialsEventArgs"/>.
		/// </summary>
		/// <param name="dataSource">Data source to supply credentials for.</param>
		/// <param name="reportPath">Link to report with data sources information.</param>
		/// <param name="promptText">Credentials prompt.</param>
		public LocateCredentialsEventArgs(DataSource dataSource, string reportPath, string promptText)
		{
			// Credentials are left null; handlers fill in UserName and Password.
			DataSource = dataSource;
			ReportPath = reportPath;
			PromptText = promptText;
		}
	}
}
