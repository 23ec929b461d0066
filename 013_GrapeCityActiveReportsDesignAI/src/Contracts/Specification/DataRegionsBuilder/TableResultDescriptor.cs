/*
 * Wraps a TableOutputModel as a result descriptor tagged DataRegionBuilderType.Table, so a caller
 * that reads the tag can cast DataRegions to this type and read Model.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public sealed class TableResultDescriptor : BaseResultDescriptor
    {
        public TableResultDescriptor(TableOutputModel model) : base(DataRegionBuilderType.Table)
        {
            Model = model;
        }

        public TableOutputModel Model { get; }
    }
}
