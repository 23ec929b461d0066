/*
 * Finds services and report items from a type descriptor context for the editors. GetService looks
 * through the context when it has a container, and otherwise through a designer host reached from
 * the context's parent. FindReportItem uses the context instance, or the primary selection when
 * the instance is neither an item nor an item child; a child resolves to its parent.
 * GetEditableItem adds a last fallback to the property grid's selected object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class EditorServiceHelper
    {
        internal static bool IsSystemPropertyGridView(this IWindowsFormsEditorService service)
        {
            // True only for that exact type name, matched as a full string.
            return service.GetType().ToString().Equals("System.Windows.Forms.PropertyGridInternal.PropertyGridView");
        }

        internal static string GetRelativePath(string path, ITypeDescriptorContext context)
        {
            // When the report path is null or empty, the path comes back unchanged; otherwise it
            // is made relative to the report's folder.
            string reportPath = DesignerUtilities.GetReportPath(GetService<IDesignerHost>(context));
            if (string.IsNullOrEmpty(reportPath))
            {
                return path;
            }
            return DesignerUtilities.GetPathRelativeTo(path, System.IO.Path.GetDirectoryName(reportPath));
        }

        internal static object GetEditableItem(ITypeDescriptorContext context, IServiceProvider provider)
        {
            object item = FindReportItem(context);
            if (item != null)
            {
                return item;
            }
            // The property grid fallback is tried only when the provider supplies a GridItem.
            if (provider.GetService(typeof(GridItem)) == null)
            {
                return null;
            }
            var propertyGrid = GetService<PropertyGrid>(context);
            if (propertyGrid != null)
            {
                item = propertyGrid.SelectedObject;
            }
            return item;
        }

        internal static ReportItem FindReportItem(ITypeDescriptorContext context)
        {
            ReportItem reportItem = context.Instance as ReportItem;
            IReportItemChild child = context.Instance as IReportItemChild;
            // The selection service is consulted only when the instance is neither a report item
            // nor an item child.
            if (reportItem == null)
            {
                if (child == null)
                {
                    var selectionService = GetService<ISelectionService>(context);
                    if (selectionService == null)
                    {
                        return null;
                    }
                    reportItem = selectionService.PrimarySelection as ReportItem;
                    child = selectionService.PrimarySelection as IReportItemChild;
                }
            }
            // A child found on either route yields its parent item.
            if (reportItem == null && child != null)
            {
                reportItem = child.Parent;
            }
            return reportItem;
        }

        internal static T GetService<T>(ITypeDescriptorContext context) where T : class
        {
            // A context with a container is queried directly; otherwise the host is reached
            // through the context's parent, and null results at either step give null.
            if (context.Container is not null)
                return DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(T), context) as T;
            return DesignerUtilities.GetDesignerHostFromContextParent(context)?.GetService(typeof(T)) as T;
        }
    }
}
