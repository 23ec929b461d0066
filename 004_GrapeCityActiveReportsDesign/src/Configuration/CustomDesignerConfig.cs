using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	/// <summary>
	/// Registers one designer for a report item type name found in the report definition.
	/// </summary>
	public class CustomDesignerConfig
	{
		public readonly string ReportItemTypeName;
		public readonly Type DesignerType;
		public readonly string BitmapResource;
		public readonly IDictionary<string, ExpressionInfo> StyleDefaults;
		internal readonly bool ToolboxVisible;

		/// <summary>
		/// Creates new instance of CustomDesignerConfig
		/// </summary>
		/// <param name="reportItemTypeName">The name of report item type in the rdl that can be associated with this designer</param>
		/// <param name="designerType">The type of designer responsible for displaying report item in design time</param>
		/// <param name="bitmapResource">The resource of bitmap which should be used as a icon in a Toolbox for a particular report item annotated with this configuration</param>
		/// <param name="styleDefaults">Style expressions used as a default styles if they are not set</param>
		/// <param name="toolboxVisible">Indicates whether should this CustomReportItem be visible in ReportItems Toolbox</param>
		public CustomDesignerConfig(
			string reportItemTypeName,
			Type designerType,
			string bitmapResource,
			IDictionary<string, ExpressionInfo> styleDefaults = null,
			bool toolboxVisible = true)
		{
			ReportItemTypeName = reportItemTypeName;
			DesignerType = designerType;
			BitmapResource = bitmapResource;
			// May stay null; GetStyleDefaultsForDesigner then returns null for this designer.
			StyleDefaults = styleDefaults;
			ToolboxVisible = toolboxVisible;
		}
	}
}
