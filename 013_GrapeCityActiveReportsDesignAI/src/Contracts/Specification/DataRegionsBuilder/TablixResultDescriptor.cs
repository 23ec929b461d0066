/*
 * Wraps a TablixOutputModel as a result descriptor tagged DataRegionBuilderType.Tablix, so a
 * caller that reads the tag can cast DataRegions to this type and read Model.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public sealed class TablixResultDescriptor : BaseResultDescriptor
    {
        public TablixResultDescriptor(TablixOutputModel model) : base(DataRegionBuilderType.Tablix)
        {
            Model = model;
        }

        public TablixOutputModel Model { get; }
    }
}
