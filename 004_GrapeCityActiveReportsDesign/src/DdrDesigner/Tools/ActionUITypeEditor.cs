/*
 * Edits a component's action in a modal dialog by running the component's property item provider
 * Edit command, then reads the updated Action back from the instance. When the context, a
 * component instance or a provider is missing, it falls back to the base editor, which returns the
 * value unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class ActionUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context,
            IServiceProvider? serviceProvider,
            object? value)
        {
            if (context == null)
            {
                return base.EditValue(context, serviceProvider, value);
            }
            if (context.Instance == null || !(context.Instance is IComponent))
            {
                return base.EditValue(context, serviceProvider, value);
            }
            var provider = PropertyItemProvider.Create((IComponent)context.Instance);
            if (provider == null)
            {
                return base.EditValue(context, serviceProvider, value);
            }
            // The command's output is discarded, and the new value is read from the instance
            // afterwards, so the edit must have been applied to the component itself.
            provider.ExecuteCommand(ReportCommands.Edit, new int[1], out _);
            var reportItem = context.Instance as ReportItem;
            if (reportItem == null)
            {
                // A non-ReportItem component has no Action to read back, so the incoming value is
                // returned as it was.
                return value;
            }
            return reportItem.Action;
        }
    }
}
