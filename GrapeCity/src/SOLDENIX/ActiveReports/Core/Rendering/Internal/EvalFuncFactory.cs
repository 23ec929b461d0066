/*
 * Builds EvalFunc instances. New(value) returns one that ignores the scope, always yields that
 * value and reports IsConst true. New(selector) wraps a DataScopeSelector delegate that runs with
 * the given scope on every Invoke and reports IsConst false.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal static class EvalFuncFactory
{
	public static GrapeCity.ActiveReports.Rendering.Components.EvalFunc<T> New<T>(T value) => new ConstEvalFunc<T>(value);

	public static GrapeCity.ActiveReports.Rendering.Components.EvalFunc<T> New<T>(DataScopeSelector<T> func) => new DelegateEvalFunc<T>(func);

	private class ConstEvalFunc<T0> : GrapeCity.ActiveReports.Rendering.Components.EvalFunc<T0>
	{
		private readonly T0 _value;

		public ConstEvalFunc(T0 value) { _value = value; }

		/// <summary>
		/// The scope is not read, so any scope, including null, gives the stored value.
		/// </summary>
		public override T0 Invoke(GrapeCity.ActiveReports.Rendering.IDataScopeInternal scope) => _value;

		public override bool IsConst => true;
	}

	private class DelegateEvalFunc<T0> : GrapeCity.ActiveReports.Rendering.Components.EvalFunc<T0>
	{
		private readonly DataScopeSelector<T0> _func;

		public DelegateEvalFunc(DataScopeSelector<T0> func) { _func = func; }

		public override T0 Invoke(GrapeCity.ActiveReports.Rendering.IDataScopeInternal scope) => _func(scope);

		public override bool IsConst => false;
	}
}
