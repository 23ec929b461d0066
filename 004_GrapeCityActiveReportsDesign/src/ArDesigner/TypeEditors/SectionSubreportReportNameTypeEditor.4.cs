/*
 * Supplies the drop-down editor for a section subreport's report name, which offers one action:
 * opening a subreport from a file, shown with a caption and a default file filter taken from the
 * shared resources.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    internal class SectionSubreportReportNameTypeEditor : ActionDropDownTypeEditor
    {
        /// <summary>
        /// Each call builds a new one-item list, so the drop-down always shows exactly this single
        /// file-open action whatever the context.
        /// </summary>
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            DesignerServiceLocator.GetService<SectionReport>(context);
            return new List<TypeEditorAction>
            {
                new OpenFileTypeEditorAction(CommonResources.FromFileEditorAction,CommonResources.OpenSubreportFromFileCaption, CommonResources.DefaultFilter, false),
            };
        }
    }
}
