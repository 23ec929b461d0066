// Stand-in for the chart's string table (declared nowhere): the chart reads its message strings by number from hidden
// data that the tree does not hold. It holds no strings and decodes nothing: every lookup reads null.
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static class ResourceStringTable
	{
		internal static string GetResourceString(int id) => null;
	}
}
