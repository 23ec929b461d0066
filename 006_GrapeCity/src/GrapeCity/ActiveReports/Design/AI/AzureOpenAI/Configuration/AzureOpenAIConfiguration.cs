namespace GrapeCity.ActiveReports.Design.AI.AzureOpenAI.Configuration
{
    /// <summary>
    /// The Azure OpenAI connector's settings (declared nowhere; written from the builder that flattens them into its
    /// settings collection). Timeout is in milliseconds.
    /// </summary>
    public sealed class AzureOpenAIConfiguration
    {
        public string DeploymentName { get; set; }

        public string Model { get; set; }

        public string ApiKey { get; set; }

        public string Endpoint { get; set; }

        public int Timeout { get; set; } = 90000;
    }
}
