/*
 * Resolves message text by looking up a static non-public CoreResources property by name through
 * reflection. The expression evaluation error message becomes empty when errors are hidden.
 */
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using System.Reflection;

namespace GrapeCity.ActiveReports.ReportsCore
{
	internal class LocalizedMessageService : ILocalizedTextService
	{
		private readonly ErrorsRenderingMode _errorsRenderingMode;

		public LocalizedMessageService(ErrorsRenderingMode errorsRenderingMode)
		{
			_errorsRenderingMode = errorsRenderingMode;
		}

		public string GetLocalizedText(string resourceName)
		{
			if (resourceName == "ExpressionEvaluationErrorMessage" && _errorsRenderingMode == ErrorsRenderingMode.HideErrors)
			{
				return string.Empty;
			}
			// An unknown resource name makes GetProperty return null, so the GetValue call throws.
			var msg = typeof(CoreResources)
				.GetProperty(resourceName, BindingFlags.NonPublic | BindingFlags.Static)
				.GetValue(null, null);
			return msg?.ToString();
		}
	}
}
