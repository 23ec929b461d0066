/*
 * Declares a single asynchronous operation that takes BuildSettings and yields a string result for
 * the caller to await.
 */
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core
{
	public interface IDataRegionsBuilderCore
	{
		Task<string> BuildDataRegionsAsync(BuildSettings buildSettings);
	}
}
