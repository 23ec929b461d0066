/*
 * Holds the Gemini model name, API key and HTTP timeout in milliseconds, with a default timeout of
 * 90000.
 */
namespace GrapeCity.ActiveReports.Design.AI.Google.Configuration
{
    public sealed class GeminiConfiguration
    {
        public string Model { get; set; }

        public string ApiKey { get; set; }

        public int Timeout { get; set; } = 90000;
    }
}
