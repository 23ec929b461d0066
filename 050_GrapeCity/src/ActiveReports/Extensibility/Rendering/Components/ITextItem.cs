namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a report item to display data.
	/// </summary>
	public interface ITextItem : IReportItem
	{
		/// <summary>
		/// DataElementStyle and DataElementName override those specified on the report.
		/// </summary>
		DataElementStyle DataElementStyle { get; }

		/// <summary>
		/// Value of this report item.
		/// </summary>
		object Value { get; }

		/// <summary>
		/// Value of the ValueExpression or CheckBox if applicable.
		/// </summary>
		string ContentValue { get; }
	}
}
