namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	///<summary>
	///Represents custom property.
	///</summary>
	///<remarks>Pairs a custom property-name and custom property-value.</remarks>
	public sealed class CustomProperty
	{
		private readonly string _name;
		private readonly object _value;

		/// <summary>
		/// Constructs a CustomProperty object.
		/// </summary>
		/// <param name="name">The name of the object.</param>
		/// <param name="value">The value associated with the name.</param>
		public CustomProperty(string name, object value)
		{
			// Name and value are stored as given and never change afterwards; null is accepted for
			// either.
			_name = name;
			_value = value;
		}

		/// <summary>
		/// Gets the name associated with this CustomProperty object.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the value associated with the name.
		/// </summary>
		public object Value
		{
			get { return _value; }
		}

	}
}
