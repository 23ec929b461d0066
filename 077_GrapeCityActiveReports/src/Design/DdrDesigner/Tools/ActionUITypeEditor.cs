/*
 * Opens a modal dialog that edits a report item's action from the property grid. It runs the Edit
 * command through a PropertyItemProvider built for the component being edited, then reads the
 * action back from that component.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal sealed class ActionUITypeEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A missing context, or an instance that is not an IComponent, falls back to the base
            // editor.
            if (context == null)
                return base.EditValue(context, provider, value);
            if (context.Instance == null || !(context.Instance is IComponent))
                return base.EditValue(context, provider, value);
            PropertyItemProvider item = PropertyItemProvider.Create((IComponent)context.Instance);
            System.Collections.ICollection selected;
            // The command changes the component itself, so the result is read from the instance
            // afterwards and the out collection is ignored.
            item.ExecuteCommand(ComponentCommand.Edit, new int[1], out selected);
            ReportItem propertyOwner = context.Instance as ReportItem;
            // A component that is not a ReportItem keeps the value it was given.
            if (propertyOwner == null)
                return value;
            return propertyOwner.Action;
        }
    }
}
