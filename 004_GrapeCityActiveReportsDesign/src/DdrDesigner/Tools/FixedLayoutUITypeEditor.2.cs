/*
 * Provides a modal editor for a page's fixed-layout setting. It shows no dialog of its own;
 * instead it runs the report's Properties command through a provider built for the page's parent,
 * then reads the setting back.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing.Design;
    using GrapeCity.ActiveReports.Design.DdrDesigner;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    internal sealed class FixedLayoutUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Instances other than PageDescriptor fall back to the base editor's behaviour.
            if (context.Instance == null || !(context.Instance is PageDescriptor))
            {
                return base.EditValue(context, provider, value);
            }

            var pageDescriptor = context.Instance as PageDescriptor;
            ICollection tempVar;
            // The command is called with a one-element int array holding zero, and its output
            // collection is not used.
            PropertyItemProvider.Create(pageDescriptor.Parent).
                ExecuteCommand(ReportCommands.Properties, new int[1], out tempVar);

            // The result is whatever FixedLayout holds after the command returns, not the incoming
            // value.
            return pageDescriptor.FixedLayout;
        }
    }
}
