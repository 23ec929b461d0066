namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Hosts a custom report type, which must be registered with the report at run time.
	/// </summary>
	public interface ICustomReportItem : IInteractiveItem
	{
		/// <summary>
		/// The extended report item instance
		/// </summary>
		CustomData CustomData { get;}

		/// <summary>
		/// A string value that is derived from the content of the custom-reportItem element.
		/// </summary>
		string DataElementValue { get; }
	}
}
