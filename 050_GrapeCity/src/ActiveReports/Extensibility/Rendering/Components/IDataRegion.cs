namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// This interface represents a generic data region within the layout 
	/// </summary>
	public interface IDataRegion : IOverflowItem, ISectionRegion, IPageRegion
	{
		/// <summary>
		/// Name of a dataset referenced by this data region.
		/// </summary>
		string DataSetName { get; }

		/// <summary>
		/// Returns the message that the user defines via the NoRows property, 
		/// if there are no rows of data to display.
		/// </summary>
		string NoRowsMessage { get; }

		/// <summary>
		/// Returns whether the dataset has at least one row of data to display.
		/// </summary>
		bool NoRows{ get; }

		/// <summary>
		/// Returns a TextBox that consists of the message that the user defined via 
		/// the NoRows property, if there are no rows of data to display.
		/// </summary>
		ITextBox NoRowsTextBox { get; }
	}
}
