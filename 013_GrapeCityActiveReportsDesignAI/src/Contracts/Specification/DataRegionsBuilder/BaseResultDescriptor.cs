/*
 * Abstract base for the result descriptors. The protected constructor lets only derived
 * descriptors set the DataRegionBuilderType tag, and each derived descriptor passes a fixed value,
 * so callers read the tag to know which model type the result holds.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public abstract class BaseResultDescriptor
    {
        protected BaseResultDescriptor(DataRegionBuilderType dataRegionBuilderType)
        {
            DataRegionBuilderType = dataRegionBuilderType;
        }

        public DataRegionBuilderType DataRegionBuilderType { get; }
    }
}
