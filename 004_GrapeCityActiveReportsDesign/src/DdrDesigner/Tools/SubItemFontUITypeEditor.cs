using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Opens the modal font dialog for a sub-item of a composite item, using the instance's own
    /// type descriptor or else its style designer.
    /// </summary>
    internal sealed class SubItemFontUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Gets the editor style for a subitem of a composite reportItem
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <returns>For <see cref="FontUITypeEditor"/> returns UITypeEditorEditStyle.Modal.</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// Edits the specified value using the editor style provided by GetEditStyle.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="provider">A service provider object through which editing services can be obtained.</param>
        /// <param name="value">An instance of the value being edited.</param>
        /// <returns>The new value of the object.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The dialog opens only when the context, the editor service, the UI service and an
            // instance are all present. Otherwise the value is returned untouched.
            if (context != null && provider != null)
            {
                // requires IWindowsFormsEditorService to be available
                if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
                {
                    // gets IUIService
                    if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) is IUIService uiService)
                    {
                        // gets the component instance that is now a part of the context
                        if (context.Instance != null)
                        {
                            // An instance that is its own type descriptor is used directly.
                            // Otherwise the style designer of its report component is tried. When
                            // neither exists, the form gets only the context.
                            ICustomTypeDescriptor toolboxCustomTypeDescriptor =
                                context.Instance as ICustomTypeDescriptor ?? GetStyleDesigner(context);
                            var editor = toolboxCustomTypeDescriptor == null
                                ? new FontEditorForm(context)
                                : new FontEditorForm(context, toolboxCustomTypeDescriptor);
                            // Display the form
                            uiService.ShowDialog(editor);
                        }
                    }
                }
            }

            // The dialog edits through the descriptor rather than through the return value, so the
            // base result is returned either way.
            return base.EditValue(context, provider, value);
        }

        /// <summary>
        /// Returns null unless the instance is a report component whose designer is a
        /// ReportComponentDesigner.
        /// </summary>
        private static StyleDesigner GetStyleDesigner(ITypeDescriptorContext context)
        {
            if (context.Instance is ReportComponent rc)
            {
                if (DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) is System.ComponentModel.Design.IDesignerHost dh)
                {
                    return (dh.GetDesigner(rc) as ReportComponentDesigner)?.StyleDesigner;
                }
            }

            return default;
        }
    }
}
