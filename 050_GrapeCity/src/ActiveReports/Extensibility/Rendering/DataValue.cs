using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Represents a single data value with a name and value.  All report expressions are of the form
	/// ={expr}, meaning that the expression string, “expr”, will be evaluated at runtime and resolved
	/// to an actual data value, possibly within the context of things like FIelds.
	/// </summary>
	/// <remarks>
	/// For example, an expression might be: =Fields!lastname.Value.  In this case,
	/// Fields!lastname is some scoped name reference to a DataRow in the current DataSet,
	/// the value (as an object) of which would be 100, if it holds the Int32 value 100.
	/// </remarks>
	/// <threadsafety static="true" instance="false" />
	[Obsolete("Will be made internal. Must not be used.")]
	public sealed class DataValue
	{
		private readonly string _name;

		/// <summary>
		/// Constructs a DataValue with a given name and value.
		/// </summary>
		/// <param name="name">The identifier that describes a value in a report.</param>
		/// <param name="value">The arbitrary value associated with a <see cref="DataValue"/>.</param>
		public DataValue(string name, object value)
		{
			// Name and value are fixed at construction and cannot be changed afterwards.
			_name = name;
			Value = value;
		}
		/// <summary>
		/// Gets the name of a <see cref="T:DataValue"/>, which is in the
		/// report definition at that point.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the value of a <see cref="DataValue" /> .
		/// </summary>
		/// <remarks>If the value was NULL in the original DataReader column, this Value property returns DBNull.Value; 
		/// DBNull mapping must be done when going to XML. DataRegion and simple expression values may be NULL.
		/// If this value is a report expression, the expression is evaluated remotely and, if there's
		/// an error, an exception will be thrown on access to this property.
		/// </remarks>
		public object Value { get; }
	}

}
