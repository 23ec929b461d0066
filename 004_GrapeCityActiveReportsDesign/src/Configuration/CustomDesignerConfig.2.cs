/*
 * Immutable record that pairs a custom report item type name with its designer type, toolbox
 * bitmap resource, optional style defaults and toolbox visibility, for
 * CustomDesignerConfigurationDictionary to index.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	public class CustomDesignerConfig
	{
		public readonly string ReportItemTypeName;
		public readonly Type DesignerType;
		public readonly string BitmapResource;
		public readonly IDictionary<string, ExpressionInfo> StyleDefaults;
		internal readonly bool ToolboxVisible;

		public CustomDesignerConfig(string reportItemTypeName, Type designerType, string bitmapResource,
									IDictionary<string, ExpressionInfo> styleDefaults = null, bool toolboxVisible = true)
		{
			this.ReportItemTypeName = reportItemTypeName;
			this.DesignerType = designerType;
			this.BitmapResource = bitmapResource;
			// StyleDefaults stays null when omitted, and the dictionary stores that null as it is.
			this.StyleDefaults = styleDefaults;
			this.ToolboxVisible = toolboxVisible;
		}
	}
}
