/*
 * Holds the model, API key and millisecond timeout (default 90,000, i.e. 90 seconds) for the
 * OpenAI builder.
 */
namespace GrapeCity.ActiveReports.Design.AI.OpenAI.Configuration
{
    public sealed class OpenAIConfiguration
    {
        public string Model { get; set; }

        public string ApiKey { get; set; }

        public int Timeout { get; set; } = 90_000;
    }
}
