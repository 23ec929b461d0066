/*
 * Gives a drop-down editor a single action: a file-path picker labelled with the common from-file
 * caption. It opens a dialog using the data-source shared-reference title and file filter. A new
 * action list is built on every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReferenceFileActionTypeEditor : ActionDropDownTypeEditor
	{
#pragma warning disable VSTHRD010
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			return new List<TypeEditorAction>
			{
                new FilePathEditorAction(
                    CommonResources.FromFileEditorAction,
                    Resources.DataSourceSmartPanel.DataSourceSharedReferenceFileDialogTitle,
                    Resources.DataSourceSmartPanel.DataSourceSharedReferenceFileDialogFilter,
                    true)
			};
		}
#pragma warning restore VSTHRD010
	}
}
