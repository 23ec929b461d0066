/*
 * Maps one sequence to another sequence of the same element type.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using System.Collections.Generic;

	internal delegate IEnumerable<T> SequenceTransform<T>(IEnumerable<T> input);
}
