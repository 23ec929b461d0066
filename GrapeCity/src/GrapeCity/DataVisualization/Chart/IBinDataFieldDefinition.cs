/*
 * Data field definition that yields its IBinDataField and can be compared with other definitions.
 */
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBinDataFieldDefinition : IDataFieldDefinition, IEquatable<IDataFieldDefinition>
	{
		IBinDataField binDataField();
	}
}
