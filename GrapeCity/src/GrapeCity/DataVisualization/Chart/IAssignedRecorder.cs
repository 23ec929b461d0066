/*
 * Reads and writes values addressed by a path of string keys, returning a PropertyValueResult on
 * read.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAssignedRecorder
	{
		PropertyValueResult GetValue(List<string> path);

		void SetValue(List<string> path, object value);
	}
}
