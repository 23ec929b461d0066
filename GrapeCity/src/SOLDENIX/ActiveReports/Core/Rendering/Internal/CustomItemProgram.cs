/*
 * Compiles each custom property of a custom report item into an evaluator, keyed by the property's
 * name.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal sealed class CustomItemProgram : ReportItemProgram<CustomReportItem> {
        public readonly Dictionary<string, EvalFunc<object>> CustomProperties = new Dictionary<string, EvalFunc<object>>();

        public CustomItemProgram(IProgramServices services, CustomReportItem item, Content content, StyleProgram style = null)
            : base(services, item, content, style, false)
        {
            // A null item or property list leaves the dictionary empty; two properties with the
            // same name would make Add throw.
            if (item != null && item.CustomProperties != null)
            {
                foreach (var c in item.CustomProperties)
                {
                    CustomProperties.Add(c.Name, CompileExpression<object>(c.Value));
                }
            }
        }
    }
}
