using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.Contracts.Specification.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Specification;

namespace GrapeCity.ActiveReports.Design.AI.Ollama
{
	/// <summary>
	/// Represents the DataRegions builder factory that works with Ollama API.
	/// </summary>
	public sealed class OllamaDataRegionsBuilderFactory : IDataRegionsBuilderFactory
	{
		/// <inheritdoc />
		public IDataRegionsBuilder Create(NameValueCollection settings)
		{
			// Each call returns a new builder with its own lazily created kernel and HTTP client.
			return new OllamaDataRegionsBuilder(settings);
		}
	}
}
