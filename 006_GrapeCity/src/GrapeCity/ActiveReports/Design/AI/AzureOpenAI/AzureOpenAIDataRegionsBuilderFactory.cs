namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI
{
    using DataRegionsBuilder.Specification;
    using System.Collections.Specialized;
    using Contracts.Specification.DataRegionsBuilder;

    /// <summary>
    /// Represents a data regions builder factory.
    /// </summary>
    public sealed class AzureOpenAIDataRegionsBuilderFactory : IDataRegionsBuilderFactory
    {
        /// <inheritdoc/>
        public IDataRegionsBuilder Create(NameValueCollection settings) => new AzureOpenAIDataRegionsBuilder(settings);
    }
}
