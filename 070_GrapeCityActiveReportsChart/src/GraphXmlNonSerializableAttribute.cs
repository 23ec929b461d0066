using System;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents the attribute that explicitly denotes the properties that should neither be serialized
	/// from ActiveReports chart component nor from the ChartGraphXml class that represents chart entity.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class GraphXmlNonSerializableAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the GraphXmlNonSerializableAttribute class.
		/// </summary>
		public GraphXmlNonSerializableAttribute()
		{
		}
	}
}
