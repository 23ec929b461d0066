namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a parameter passed to the drillthrough report.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public struct DrillthroughParameter
	{
		private readonly string name;
		private readonly object value;
		private readonly bool omit;

		/// <summary>
		/// Creates a report parameter to pass to a drillthrough report.
		/// </summary>
		public DrillthroughParameter(string name, object value, bool omit)
		{
			// A null name becomes an empty string, so Name is never null for instances made by
			// this constructor.
			if (name == null)
			{
				// Replace null string by the empty string to have a valid dictionary key.
				name = string.Empty;
			}
			this.name = name;
			this.value = value;
			this.omit = omit;
		}

		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Value of the parameter.
		/// </summary>
		public object Value
		{
			get { return value; }
		}

		/// <summary>
		/// Specifies if the parameter should be omitted from the drillthrough.
		/// </summary>
		public bool Omit
		{
			get { return omit; }
		}
	}
}
