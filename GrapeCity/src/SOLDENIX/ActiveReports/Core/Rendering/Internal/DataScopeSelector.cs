/*
 * Delegate that computes a value of type T from a data scope.
 */
using GrapeCity.ActiveReports.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal delegate T DataScopeSelector<T>(IDataScopeInternal scope);
}
