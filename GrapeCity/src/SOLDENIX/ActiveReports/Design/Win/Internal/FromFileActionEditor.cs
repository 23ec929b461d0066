/*
 * Drop-down editor whose single action is a file-path picker. It uses the data-source smart
 * panel's shared-reference dialog title and file filter, with a label from the common resources;
 * its last argument is passed as true.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A drop-down UITypeEditor that offers picking a shared data source reference file.
    /// </summary>
    internal class FromFileActionEditor : ActionDropDownTypeEditor
    {
        /// <inheritdoc/>
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, System.IServiceProvider provider)
        {
            // A new list is built on each call, so no action object is shared between edits.
            return new List<TypeEditorAction>()
            {
                new FilePathEditorAction(CommonResources.FromFileEditorAction, DataSourceSmartPanel.DataSourceSharedReferenceFileDialogTitle, DataSourceSmartPanel.DataSourceSharedReferenceFileDialogFilter, true)
            };
        }
    }
}
