/*
 * Declares the conversion contract: parse a result string for a given data-region kind into a
 * descriptor, or build an empty descriptor of that kind.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.DataTransformer
{
	public interface IDataTransformer
	{
		BaseResultDescriptor Convert(string result, DataRegionBuilderType dataRegionBuilderType);
		BaseResultDescriptor CreateEmptyResultDescriptor(DataRegionBuilderType dataRegionBuilderType);
	}
}
