namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Represents a single cell of output within a table, matrix, list, chart, or
	/// <see cref="CustomData"/> renderer.
	/// </summary>
	/// <remarks>
	/// <p>
	/// For static cells, this class is only a holder of
	/// <see cref="T:DataValue" /> objects. All other properties are 
	/// available through metadata (items like the Value property 
	/// of a <c>Textbox</c> are <see cref="T:DataValue" /> objects).</p>
	/// <p> Actions with defined instances (for example, the name of a TalkingPoints
	/// action item) are sent to the cell and are not sent 
	/// <see cref="T:DataValue" /> objects.
	/// </p>
	/// <p>For dynamic cells, this class provides access to the evaluated
	/// <see cref="T:CustomProperty" /> and actions that vary per cell.</p>
	/// </remarks>
	/// <threadsafety static="true" instance="false" />
	public abstract class DataCell
	{
		/// <summary>
		/// Gets a collection of instances of values or <see cref="T:DataValue" />,
		/// with associated names used in the report definition.
		/// </summary>
		public abstract DataValueCollection DataValues { get; }
	}
}
