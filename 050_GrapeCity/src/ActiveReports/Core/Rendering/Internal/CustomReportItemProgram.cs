/*
 * Compiles every custom property of a custom report item into an evaluator keyed by the property
 * name, so each value can be evaluated later against the current data through the base program's
 * expression compilation.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Program to build/retrieve/update/render <see cref="T:GrapeCity.ActiveReports.PageReportModel.CustomReportItem" /> instance
	/// </summary>
	/// <seealso cref="T:GrapeCity.ActiveReports.Rendering.Components.ReportItemProgram`1" />
	internal sealed class CustomReportItemProgram : ReportItemProgram<CustomReportItem>
	{
		/// <summary>
		/// Keys are the custom property names; Dictionary.Add throws on a duplicate name, so two
		/// properties sharing a name stop construction.
		/// </summary>
		public readonly System.Collections.Generic.Dictionary<string, EvalFunc<object>> CustomProperties = new System.Collections.Generic.Dictionary<string, EvalFunc<object>>();

		public CustomReportItemProgram(IProgramServices services, CustomReportItem item, Content dataContent, StyleProgram style = null) : base(services, item, dataContent, style)
		{
			// A null item or a null property collection leaves the dictionary empty.
			if (item?.CustomProperties != null)
			{
				foreach (CustomPropertyDefinition customProperty in item.CustomProperties)
				{
					CustomProperties.Add(customProperty.Name, CompileExpression<object>(customProperty.Value));
				}
			}
		}
	}
}
