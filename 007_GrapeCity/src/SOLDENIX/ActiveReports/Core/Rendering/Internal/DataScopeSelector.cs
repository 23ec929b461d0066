using GrapeCity.ActiveReports.Rendering;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal delegate T DataScopeSelector<T>(IDataScopeInternal scope);
}
