/*
 * Runs a data-region build in two stages: the subclass's BuilderCore produces raw data, then
 * DataTransformer converts it into a result descriptor for the requested builder type and
 * ResultFilter drops tables or tablixes that fail validation. The transformer is created lazily on
 * first read unless a subclass assigns one through the protected setter. A TaskCanceledException
 * becomes an empty descriptor marked TimedOut, and any other exception becomes an empty descriptor
 * marked Failed with the exception message, so callers get a result object instead of an exception
 * from the build itself.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.DataTransformer;
using GrapeCity.ActiveReports.Design.AI.Core.Helpers;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;
using System;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder
{
    public abstract class DataRegionsBuilderBase : IDataRegionsBuilder
    {
        private IDataTransformer? _dataTransformer;

        public IDataTransformer DataTransformer
        {
            get
            {
                // The first read creates the default transformer, and later reads reuse it.
                _dataTransformer ??= CreateDataTransformer();
                return _dataTransformer;
            }
            protected set => _dataTransformer = value;
        }
        public abstract IDataRegionsBuilderCore BuilderCore { get; }

        public async Task<DataRegionsResult> BuildDataRegionsAsync(BuildSettings buildSettings)
        {
            // BuilderCore is abstract, so a subclass that returns null from it is rejected here
            // before any work starts.
            if (BuilderCore is null)
            {
                throw new ArgumentException(nameof(BuilderCore));
            }

            if (DataTransformer is null)
            {
                throw new ArgumentException(nameof(DataTransformer));
            }

            try
            {
                var data = await BuilderCore.BuildDataRegionsAsync(buildSettings);
                // The raw data is converted for the requested builder type, and then invalid
                // tables or tablixes are removed in place before the result is wrapped.
                var result = DataTransformer.Convert(data, buildSettings.DataRegionBuilderType);
                return new DataRegionsResult(result.FilterResults());
            }
            catch (TaskCanceledException)
            {
                // This handler must come before the general Exception handler because
                // TaskCanceledException derives from Exception. Both error paths still return a
                // descriptor of the requested type.
                var result = DataTransformer.CreateEmptyResultDescriptor(buildSettings.DataRegionBuilderType);
                return new DataRegionsResult(result, BuilderResult.TimedOut);
            }
            catch (Exception ex)
            {
                var result = DataTransformer.CreateEmptyResultDescriptor(buildSettings.DataRegionBuilderType);
                return new DataRegionsResult(result, BuilderResult.Failed, ex.Message);
            }
        }

        private IDataTransformer CreateDataTransformer()
        {
            return new DataRegionTransformer();
        }
    }
}
