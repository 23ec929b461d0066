/*
 * Data field tied to an original field that produces a list of step values from a minimum and a
 * maximum.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBinDataField : IDataField, IEquatable<IDataField>
	{
		IDataField originalField();
		List<double> toSteps(double minimum, double maximum);
	}
}
