using System;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes
{
	/// <summary>
	///  Implements the properties and methods of a ReportItem.
	/// </summary>
	public sealed class ReportItem
	{
		/// <summary>
		/// Default constructor for the ReportItem class.
		/// </summary>
		/// <param name="name">The name of the object to return.</param>
		/// <param name="value">The value for the returned object.</param>
		internal ReportItem(string name, object value)
		{
			// Assigned once; both setters are private, so an item never changes after it is built.
			Value = value;
			Name = name;
		}

		/// <summary>
		/// Value for the object with the specified name.
		/// </summary>
		public object Value { get; private set; }

		/// <summary>
		/// Name of the object to return.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the value of the field with the specified name.
		/// </summary>
		/// <param name="name">Name of the report item property.</param>
		/// <returns>Report item property value.</returns>
		[IndexerName("Properties")]
		public object this[string name]
		{
			get
			{
				// Only Value and Name are recognised, matched without regard to case; any other
				// name gives null.
				if (string.Equals(name, "Value", StringComparison.OrdinalIgnoreCase))
				{
					return Value;
				}

				if (string.Equals(name, "Name", StringComparison.OrdinalIgnoreCase))
				{
					return Name;
				}

				return null;
			}
		}
	}
}
