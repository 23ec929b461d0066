using System.Collections;
using System.Data;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents an object that contains field values
	/// </summary>
	public interface IListDataSource
	{
		/// <summary>
		/// Retrieves a field value.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		/// <param name="ordinal">The position of the field.</param>
		/// <returns>An object containing a value.</returns>
		object GetValue(string fieldName, int ordinal);
		/// <summary>
		/// Retrieves the position of a field.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		/// <returns>An integer representing the position.</returns>
		int GetOrdinal(string fieldName);

		/// <summary>
		/// Retrieves the data in the object.
		/// </summary>
		/// <value> The list that contains the data. </value>
		/// <remarks>This property is implemented for IListDataSource interface. Implemnetor of this 
		/// interface shuould implement one of the propertu: List /DataReader.</remarks>
		IList List { get; }
		/// <summary>
		/// Retrives the data reader class in the object.
		/// </summary>
		/// <value> The data reader containing the data. </value>
		/// <remarks>This property is implemented for IListDataSource interface. Implemnetor of this 
		/// interface shuould implement one of the propertu: List /DataReader.</remarks>
		IDataReader DataReader { get; }
	}
}
