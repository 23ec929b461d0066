using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Configuration
{
    /// <summary>
    /// Defines a type alias of the custom report item that is inherited from the GrapeCity.ActiveReports.Design.ReportItemDesigner.
    /// </summary>
    public class CustomDesignerConfig
    {
        public readonly string ReportItemTypeName;
        public readonly Type DesignerType;
        public readonly string BitmapResource;
        public readonly IDictionary<string, ExpressionInfo> StyleDefaults;
        /// <summary>
        /// Internal so that only the defaults or code in this assembly decide toolbox visibility.
        /// </summary>
        internal readonly bool ToolboxVisible;

        /// <summary>
        /// Creates an instance for the given report item type, designer type and resource name. Don't use this constructor.
        /// It is intended for XML serialization.
        /// </summary>
        public CustomDesignerConfig(string reportItemTypeName, Type designerType, string bitmapResource,
            IDictionary<string, ExpressionInfo> styleDefaults = null, bool toolboxVisible = true)
        {
            ReportItemTypeName = reportItemTypeName;
            DesignerType = designerType;
            BitmapResource = bitmapResource;
            StyleDefaults = styleDefaults;
            ToolboxVisible = toolboxVisible;
        }
    }
}
