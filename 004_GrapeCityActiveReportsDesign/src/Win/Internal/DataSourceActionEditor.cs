/*
 * Supplies a drop-down type editor whose action list holds exactly one file-browse action,
 * labelled from common resources and using a data-source shared-reference dialog title and filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class DataSourceActionEditor : ActionDropDownTypeEditor
    {
        protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
        {
            // A fresh list is built on each call, so the single action is recreated whenever the
            // editor asks for its actions.
            var actions = new List<TypeEditorAction>()
            {
                new FileBrowseAction(
                    CommonResources.FromFileEditorAction,
                    Resources.SmartPanels.DataSource.DataSourceSharedReferenceFileDialogTitle,
                    Resources.SmartPanels.DataSource.DataSourceSharedReferenceFileDialogFilter,
                    true)
            };
            return actions;
        }
    }
}
