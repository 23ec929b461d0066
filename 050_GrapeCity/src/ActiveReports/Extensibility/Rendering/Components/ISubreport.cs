namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a report item container that composes multiple reports.
	/// </summary>
	public interface ISubreport : IReportItem
	{
		/// <summary>
		/// Gets the applied NoRows message.
		/// </summary>
		string NoRowsMessage { get; }

		/// <summary>
		/// Gets a boolean value indicating if the Subreport encountered an error during processing.
		/// </summary>
		bool ProcessedWithError { get; }

		/// <summary>
		/// Gets or sets the applied report instance.
		/// </summary>
		IReport Report { get; }

		/// <summary>
		/// Gets a boolean value indicating if the subreport has any rows of data.
		/// </summary>
		bool NoRows { get; }

		/// <summary>
		/// Gets a text box containing the NoRows message.
		/// </summary>
		ITextBox NoRowsTextBox { get; }

		/// <summary>
		/// Gets a text box containing the error message.
		/// </summary>
		ITextBox ErrorTextBox { get; }

		/// <summary>
		/// Gets the page name.
		/// </summary>
		string PageName { get; }
	}
}
