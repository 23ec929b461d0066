/*
 * Checks that the Ollama settings contain the values KernelFactory needs before it uses them.
 * Model is checked before Endpoint, so when both are missing, only Model is reported.
 */
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes;
using GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.Exceptions;

namespace GrapeCity.ActiveReports.Design.AI.Ollama.Internal
{
	internal static class SettingsValidator
	{
		internal static void Validate(NameValueCollection settings)
		{
			// Null, empty and whitespace-only values are all rejected.
			if (string.IsNullOrWhiteSpace(settings["Model"]))
			{
				throw new AIDataRegionException(AIDataRegionErrorCode.OllamaMissingModelSetting, "Model");
			}

			if (string.IsNullOrWhiteSpace(settings["Endpoint"]))
			{
				throw new AIDataRegionException(AIDataRegionErrorCode.OllamaMissingModelSetting, "Endpoint");
			}
		}
	}
}
