/*
 * Property editor that reports a modal edit style but returns the incoming value unchanged, so
 * using it leaves the property as it was.
 */
using System;
using System.Drawing.Design;
using ComponentModel = System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal sealed class SubreportReportNameTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ComponentModel.ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;
        public override object EditValue(ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) => value;
    }
}
