namespace GrapeCity.ActiveReports.Design.AI.Ollama.Configuration
{
	/// <summary>
	/// Provides configuration options for working with Ollama.
	/// </summary>
	public sealed class OllamaConfiguration
	{
		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		public string? Model { get; set; }

		/// <summary>
		/// Gets or sets the endpoint.
		/// </summary>
		public string? Endpoint { get; set; }

		/// <summary>
		/// Gets or sets the timeout.
		/// </summary>
		public int Timeout { get; set; } = 90000;
	}
}
