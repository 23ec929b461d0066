namespace GrapeCity.ActiveReports.Export.Excel.DDR.Core.Interfaces.OpenXml
{
	/// <summary>
	/// Interface to create number formats.
	/// </summary>
	public interface INumberFormat
	{

		#region Public Properties

		/// <summary>
		/// Gets a string containing the Excel number format for this style.
		/// </summary>
		string Format
		{
			get;
		}

		/// <summary>
		/// Gets the index of this style in the Excel file.
		/// </summary>
		/// <value>A zero-based index.</value>
		int Index
		{
			get;
		}

		#endregion

	}
}
