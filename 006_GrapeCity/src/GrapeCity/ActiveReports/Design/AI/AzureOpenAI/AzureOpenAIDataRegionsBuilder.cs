namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI
{
    using Core.DataRegionsBuilder.Core;
    using Contracts.Specification.DataRegionsBuilder;
    using Contracts.Types.DataRegionsBuilder;
    using System.Collections.Specialized;
    using Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Options;
    using Core.DataRegionsBuilder;
    using Helpers;

    /// <summary>
    /// Represents a data regions builder that uses an Azure OpenAI service.
    /// </summary>
    public sealed class AzureOpenAIDataRegionsBuilder : DataRegionsBuilderBase
    {
        /// <summary>
        /// Instance of a builder core.
        /// </summary>
        private IDataRegionsBuilderCore _core;

        /// <summary>
        /// Settings dictionary for the builder.
        /// </summary>
        private NameValueCollection _settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureOpenAIDataRegionsBuilder"/> class.
        /// </summary>
        /// <param name="settings">Settings for a builder to use.</param>
        public AzureOpenAIDataRegionsBuilder(NameValueCollection settings) => _settings = settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="AzureOpenAIDataRegionsBuilder"/> class.
        /// </summary>
        /// <param name="settings">Settings for a builder to use.</param>
        [ActivatorUtilitiesConstructor]
        public AzureOpenAIDataRegionsBuilder(IOptions<AzureOpenAIConfiguration> settings)
        {
            // The configured values are copied into a fresh collection so both constructors feed
            // the same kernel setup; keys must match the names KernelFactory and SettingsValidator
            // read.
            _settings = new();
            _settings.Add("DeploymentName", settings.Value.DeploymentName);
            _settings.Add("Model", settings.Value.Model);
            _settings.Add("ApiKey", settings.Value.ApiKey);
            _settings.Add("Endpoint", settings.Value.Endpoint);
            // Timeout is stored as text and parsed back as milliseconds in KernelFactory; a value
            // that fails to parse falls back to 90000.
            _settings.Add("Timeout", settings.Value.Timeout.ToString());
        }

        /// <summary>
        /// Create instance of the OpenAI builder core.
        /// </summary>
        /// <returns>Instance of the OpenAI builder core.</returns>
        private IDataRegionsBuilderCore CreateBuilderCore()
            => new SemanticKernelBuilderCore(
                KernelFactory.Build(Microsoft.SemanticKernel.Kernel.CreateBuilder(), _settings),
                ExecutionSettingsFactory.Build,
                PromptFactory.CreatePrompt);

        /// <inheritdoc/>
        public override IDataRegionsBuilderCore BuilderCore => _core ??= CreateBuilderCore();
    }
}
