/*
 * Finds localized text by using reflection to read the static non-public property of CoreResources
 * whose name equals the key.
 */
namespace GrapeCity.ActiveReports.Internal
{
	using System.Reflection;
	using GrapeCity.ActiveReports.Core.Rendering;
	using GrapeCity.ActiveReports.Export;
	using GrapeCity.ActiveReports.Extensibility.Rendering;
	using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
	using GrapeCity.ActiveReports.ReportsCore.Tools;
	using GrapeCity.ActiveReports.Theming;
	using GrapeCity.ActiveReports.Web;
	using GrapeCity.ActiveReports.Web.Design;
	using GrapeCity.ActiveReports.Web.Viewer;
	using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

	internal class LocalizedTextProvider : ILocalizedTextService
	{
		public string GetLocalizedText(string key)
		{
			// The key must match a property name exactly, case included; an unknown key or a null
			// property value returns null rather than throwing.
			var value = typeof(CoreResources)
				.GetProperty(key, BindingFlags.Static | BindingFlags.NonPublic)
				?.GetValue(null, null);
			if (value == null) return null;
			return value.ToString();
		}
	}
}
