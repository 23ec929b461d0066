using System;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// A static property of a registered type in the FunctionLookup table, readable as a name or
	/// called as a function; a call's arguments are not used. Written from its callers, under the
	/// name they use.
	/// </summary>
	internal sealed class NullaryFunctionWrapper
	{
		public Func<object, object> Callback;

		public object InvokeWithArguments(object[] args) => Callback(null);

		public object InvokeWithoutArguments() => Callback(null);
	}
}
