/*
 * Exposes Gemini as a data-regions builder. Settings arrive either as a raw NameValueCollection or
 * as GeminiConfiguration options copied into one. The first read of BuilderCore wires a Semantic
 * Kernel, the execution-settings factory and the prompt factory into a GeminiBuilderCore. The
 * kernel's HTTP handler gets the current BuildSettings lazily, through a lambda that reads
 * builderCore's GetBuildSettingsFunc. That function is set only when a build call runs, so the
 * kernel can be built before any request exists.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;
using GrapeCity.ActiveReports.Design.AI.Google.I;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Google.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.Google
{
    public sealed class GeminiDataRegionsBuilder : DataRegionsBuilderBase
    {
        private IDataRegionsBuilderCore? _core;
        private NameValueCollection _settings;

        public GeminiDataRegionsBuilder(NameValueCollection settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The attribute selects this constructor when ActivatorUtilities creates the builder.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public GeminiDataRegionsBuilder(IOptions<GeminiConfiguration> settings)
        {
            // Timeout is stored as text, and KernelFactory parses it back. Endpoint is not copied
            // from the options, so builders created this way never set a custom address.
            _settings = new NameValueCollection();
            _settings.Add("Model", settings.Value.Model);
            _settings.Add("ApiKey", settings.Value.ApiKey);
            _settings.Add("Timeout", settings.Value.Timeout.ToString());
        }

        /// <summary>
        /// Model and ApiKey are validated inside KernelFactory.Build, so missing values throw on
        /// the first access to BuilderCore, not in either constructor.
        /// </summary>
        private IDataRegionsBuilderCore CreateBuilderCore()
        {
            IKernelBuilder kernelBuilder = Kernel.CreateBuilder();
            GeminiBuilderCore builderCore = new GeminiBuilderCore();

            var semanticKernelBuilderCore = new SemanticKernelBuilderCore(
                KernelFactory.Build(kernelBuilder, _settings, () => builderCore.GetBuildSettingsFunc?.Invoke()),
                ExecutionSettingsFactory.Build,
                PromptFactory.CreatePrompt);

            builderCore.Configure(semanticKernelBuilderCore);
            return builderCore;
        }

        public override IDataRegionsBuilderCore BuilderCore 
        { 
            get
            {
                // The core is cached, so the kernel and HttpClient are built once per builder. If
                // creation throws, _core stays null and the next read tries again.
                if (_core is null)
                    _core = CreateBuilderCore();
                return _core;
            }
        }
    }
}
