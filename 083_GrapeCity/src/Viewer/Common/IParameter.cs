/*
 * A named parameter that can carry several values at once.
 */
using System.Collections.Generic;

namespace GrapeCity.Viewer.Common
{
	public interface IParameter
	{
		string Name { get; }
		IEnumerable<object> Values { get; }
	}
}
