/*
 * Provides the OpenAI-backed data region builder and keeps its settings as a name/value
 * collection, whether they arrive directly from the factory or through dependency-injection
 * options. The builder core wraps a Semantic Kernel and takes the execution-settings and prompt
 * factories as callbacks. It is created on the first read of BuilderCore and then reused, so bad
 * settings surface at that point, not in a constructor.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Core.DataRegionsBuilder.Core;
using GrapeCity.ActiveReports.Design.AI.OpenAI.Configuration;
using GrapeCity.ActiveReports.Design.AI.OpenAI.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.SemanticKernel;

namespace GrapeCity.ActiveReports.Design.AI.OpenAI
{
    public sealed class OpenAIDataRegionsBuilder : DataRegionsBuilderBase
    {
        public OpenAIDataRegionsBuilder(NameValueCollection settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The options path copies only Model, ApiKey and Timeout. No Endpoint is set, so the
        /// default service address applies.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public OpenAIDataRegionsBuilder(IOptions<OpenAIConfiguration> settings)
        {
            _settings = new NameValueCollection();
            _settings.Add("Model", settings.Value.Model);
            _settings.Add("ApiKey", settings.Value.ApiKey);
            _settings.Add("Timeout", settings.Value.Timeout.ToString());
        }

        private IDataRegionsBuilderCore CreateBuilderCore()
        {
            return new SemanticKernelBuilderCore(
                kernel: KernelFactory.Build(Kernel.CreateBuilder(), _settings),
                getPromptExecutionSettings: ExecutionSettingsFactory.Build,
                getPrompt: PromptFactory.CreatePrompt);
        }

        private IDataRegionsBuilderCore _core;
        private NameValueCollection _settings;

        public override IDataRegionsBuilderCore BuilderCore
        {
            get
            {
                if (_core == null)
                {
                    _core = CreateBuilderCore();
                }

                return _core;
            }
        }
    }
}
