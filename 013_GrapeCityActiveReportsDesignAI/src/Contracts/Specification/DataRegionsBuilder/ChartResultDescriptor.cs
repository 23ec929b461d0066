/*
 * Wraps a ChartOutputModel as a result descriptor tagged DataRegionBuilderType.Chart, so a caller
 * that reads the tag can cast DataRegions to this type and read Model.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public sealed class ChartResultDescriptor : BaseResultDescriptor
    {
        public ChartResultDescriptor(ChartOutputModel model) : base(DataRegionBuilderType.Chart)
        {
            Model = model;
        }

        public ChartOutputModel Model { get; }
    }
}
