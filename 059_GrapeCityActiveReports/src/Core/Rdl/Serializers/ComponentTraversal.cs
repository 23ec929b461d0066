/*
 * Walks a report component tree depth first, calling the action on each component before visiting
 * its children. A Tablix is walked through four fixed parts instead of its Components list. Null
 * components and null child lists are skipped, and a null action still lets the walk run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static class ComponentTraversal
    {
        public static void Traverse(IReportComponent component, Action<IReportComponent> Action)
        {
            if (component == null)
                return;
            Action?.Invoke(component);
            // Only containers have children, so any other component ends this branch.
            if (!(component is IReportComponentContainer container)) return;

            IEnumerable<IReportComponent> components = null;
            // A Tablix's children are always taken in this order: corner, column hierarchy, row
            // hierarchy, body. A null part is dropped by the null check at the start of the
            // recursive call.
            if (container is Tablix t)
                components = new IReportComponent[] {t.TablixCorner, t.TablixColumnHierarchy, t.TablixRowHierarchy, t.TablixBody};
            else
                components = container.Components;
            (components ?? Enumerable.Empty<IReportComponent>()).ForEach(c => Traverse(c, Action));
        }
    }
}
