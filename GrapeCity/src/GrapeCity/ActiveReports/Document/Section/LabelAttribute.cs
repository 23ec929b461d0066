namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Attribute class enabled to define a different label
	/// rather than the default label in the PropertyGrid view.
	/// </summary>
	public class LabelAttribute : System.Attribute
	{
		private string label;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelAttribute"/> class.
		/// </summary>
		/// <param name="label">A label string to set.</param>
		public LabelAttribute(string label)
		{
			// Stored as given; null is not rejected.
			this.label = label;
		}

		/// <summary>
		/// Gets or sets a label string.
		/// </summary>
		/// <value>
		/// The string for overriding.
		/// </value>
		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}
	}
}
