using System;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// The type that FunctionLookup registers and the method names it keeps of it. Written from
	/// its callers, under the name they use.
	/// </summary>
	internal sealed class MethodNameFilter
	{
		public string[] names;

		public Type type;

		/// <summary>
		/// Names compare ignoring case, as the function table does.
		/// </summary>
		public bool MatchesMethodName(MethodInfo method) => names.Contains(method.Name, StringComparer.OrdinalIgnoreCase);
	}
}
