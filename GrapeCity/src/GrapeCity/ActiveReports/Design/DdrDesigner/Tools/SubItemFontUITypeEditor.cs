using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Provides a modal font editor for sub items.
    /// </summary>
    internal sealed class SubItemFontUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gets the style in which to edit the value of the item.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that indicates the context in which the item has to be edited.</param>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The font is edited in a modal dialog rather than in a drop-down.
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Gets the value of the specified edit style for the item.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that indicates the context in which the item has to be edited.</param>
        /// <param name="provider">An <see cref="IServiceProvider"/> that this editor can use to obtain services.</param>
        /// <param name="value">The value of the item to edit.</param>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Every early exit falls back to the base editor, which returns the value unchanged.
            if (context == null || provider == null)
                return base.EditValue(context, provider, value);

            // Setup for change.
            if (!(provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService editorService))
            { // Early exit if can't get the editor service.
                return base.EditValue(context, provider, value);
            }

            if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) is IUIService uiService))
            { // Early exit if can't get the UI service.
                return base.EditValue(context, provider, value);
            }

            if (context.Instance == null)
            { // Early exit if couldn't get the actual report item.
                return base.EditValue(context, provider, value);
            }

            // An instance that has its own type descriptor is passed as the style source.
            // Otherwise the style designer is looked up from the designer of the report component.
            var styleDesigner = context.Instance as System.ComponentModel.ICustomTypeDescriptor ?? GetStyleDesigner(context);
            var editor = styleDesigner == null ? new FontEditorForm(context) : new FontEditorForm(context, styleDesigner);
            // The dialog result is ignored and the original value is returned, so any font change
            // has to be applied by the form itself.
            uiService.ShowDialog(editor);
            return base.EditValue(context, provider, value);
        }

        private static StyleDesigner GetStyleDesigner(ITypeDescriptorContext context)
        {
            if (context.Instance is PageReportModel.ReportComponent ci)
            {
                var host = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
                // This gives null when there is no designer host or the designer is not a
                // ReportComponentDesigner, and then the form is built from the context alone.
                ReportComponentDesigner designer = host?.GetDesigner(ci) as ReportComponentDesigner;
                return designer?.StyleDesigner;
            }
            return null;
        }

    }
}
