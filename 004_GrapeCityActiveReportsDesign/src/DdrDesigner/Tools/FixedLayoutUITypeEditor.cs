/*
 * Modal editor that, for a page descriptor, runs the Properties command on the page's parent and
 * then returns the descriptor's current FixedLayout instead of editing the value directly. Any
 * other instance falls back to the base UITypeEditor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    /// <summary>
    /// Handles the <see cref="DesignFixedLayout"/> type.
    /// </summary>
    internal sealed class FixedLayoutUITypeEditor : UITypeEditor
    {
        /// <inheritdoc />
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <inheritdoc />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((context.Instance == null) || !(context.Instance is PageDescriptor))
            {
                return base.EditValue(context, provider, value);
            }
            var pageDescriptor = context.Instance as PageDescriptor;
            var propertyProvider = PropertyItemProvider.Create(pageDescriptor.Parent);
            // The command gets the single argument 0 and its output is discarded; FixedLayout is
            // read afterwards so any change made through the command is returned.
            propertyProvider.ExecuteCommand(DesignerCommandIds.Properties, new[] { 0 }, out _);
            return pageDescriptor.FixedLayout;
        }
    }
}
