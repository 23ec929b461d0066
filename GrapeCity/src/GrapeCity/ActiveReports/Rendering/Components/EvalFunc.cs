/*
 * Abstract evaluator that produces a T for a data scope and reports whether its result is
 * constant.
 */
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;


namespace GrapeCity.ActiveReports.Rendering.Components;

public abstract class EvalFunc<T>
{
	public abstract T Invoke(GrapeCity.ActiveReports.Rendering.IDataScopeInternal scope);

	public abstract bool IsConst { get; }
}
