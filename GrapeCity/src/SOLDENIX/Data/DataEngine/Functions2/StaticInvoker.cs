using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// One function of the FunctionLookup table: calls the static method of that name on the
	/// registered type, choosing the overload that fits the arguments. Written from its callers,
	/// under the name they use.
	/// </summary>
	internal sealed class StaticInvoker
	{
		public MethodNameFilter Filter2;

		public string name;

		public object InvokeTarget(object[] args) => DynamicDispatch.InvokeStatic(name, Filter2.type, args);
	}
}
