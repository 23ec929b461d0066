/*
 * Helps property editors in the report designer find the design context they run in. GetService
 * finds services through the context's container, or else through the designer host of the
 * context's parent. The other helpers build on it. FindReportItem uses the edited instance first,
 * then the primary selection. GetEditableItem falls back further, to the property grid's selected
 * object.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class DesignContextHelpers
    {
        /// <summary>
        /// The runtime type name is compared as a string, so only that exact internal grid view
        /// type matches, not a subclass.
        /// </summary>
        internal static bool IsSystemPropertyGridView(this IWindowsFormsEditorService editorService) => editorService.GetType().ToString().Equals("System.Windows.Forms.PropertyGridInternal.PropertyGridView");

        internal static string GetRelativePath(string fullPath, ITypeDescriptorContext context)
        {
            var reportPath = DesignerUtilities.GetReportPath(GetService<IDesignerHost>(context));
            // With no report path, the full path comes back unchanged; otherwise it becomes
            // relative to the report file's directory.
            return !string.IsNullOrEmpty(reportPath) ? DesignerUtilities.GetPathRelativeTo(fullPath, System.IO.Path.GetDirectoryName(reportPath)) : fullPath;
        }

        internal static object GetEditableItem(ITypeDescriptorContext context, IServiceProvider provider)
        {
            object editableItem = DesignContextHelpers.FindReportItem(context);
            if (editableItem != null)
                return editableItem;
            // The property grid fallback runs only when the provider supplies a GridItem;
            // otherwise the result is null.
            if (provider.GetService(typeof(GridItem)) == null)
                return null;
            PropertyGrid service = DesignContextHelpers.GetService<PropertyGrid>(context);
            if (service != null)
                editableItem = service.SelectedObject;
            return editableItem;
        }

        internal static GrapeCity.ActiveReports.PageReportModel.ReportItem FindReportItem(ITypeDescriptorContext context)
        {
            GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = context.Instance as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild itemChild = context.Instance as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
            if (reportItem == null && itemChild == null)
            {
                ISelectionService service = DesignContextHelpers.GetService<ISelectionService>(context);
                if (service == null)
                    return null;
                reportItem = service.PrimarySelection as GrapeCity.ActiveReports.PageReportModel.ReportItem;
                itemChild = service.PrimarySelection as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
            }
            // A child element resolves to its Parent; an instance that is itself a report item is
            // returned as is.
            if (reportItem == null && itemChild != null)
                reportItem = itemChild.Parent;
            return reportItem;
        }

        internal static T GetService<T>(ITypeDescriptorContext context) where T : class
        {
            if (context.Container != null)
                return DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(T), context) as T;
            IDesignerHost parentFromContextParent = DesignerUtilities.GetDesignerHostFromContextParent(context);
            // Returns null when no host can be found.
            return parentFromContextParent?.GetService(typeof(T)) as T;
        }
    }
}
