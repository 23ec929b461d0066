using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Data;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Evaluates a value within a data scope; IsConst lets callers evaluate once and reuse the
	/// result.
	/// </summary>
	public abstract class EvalFunc<T>
	{
		/// <summary>
		///	Evaluates the function.
		/// </summary>
		public abstract T Invoke(IDataScopeInternal scope);

		/// <summary>
		///	Returns <code>true</code> if the function always returns the same values (constant).
		/// </summary>
		public abstract bool IsConst { get; }
	}
}
