/*
 * Bundles a builder's answer: the descriptor holding the generated model, an outcome flag and an
 * optional message.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder
{
    public sealed class DataRegionsResult
    {
        /// <summary>
        /// Runs the two-argument form first and then sets Message. This is the only constructor
        /// that sets Message, so it stays null otherwise.
        /// </summary>
        public DataRegionsResult(BaseResultDescriptor dataRegions, BuilderResult builderResult, string message) : this(dataRegions, builderResult)
        {
            Message = message;
        }

        /// <summary>
        /// The one-argument form assumes BuilderResult.Success.
        /// </summary>
        public DataRegionsResult(BaseResultDescriptor dataRegions) : this(dataRegions, BuilderResult.Success)
        {
        }

        public DataRegionsResult(BaseResultDescriptor dataRegions, BuilderResult builderResult)
        {
            DataRegions = dataRegions;
            BuilderResult = builderResult;
        }

        public BaseResultDescriptor DataRegions { get; }
        public BuilderResult BuilderResult { get; }

        public string Message { get; }
    }
}
