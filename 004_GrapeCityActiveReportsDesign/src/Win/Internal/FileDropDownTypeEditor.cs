/*
 * Drop-down editor with one action, which opens a file dialog using the title and filter texts for
 * shared data source references.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FileDropDownTypeEditor : ActionDropDownTypeEditor
	{
		#region overrides

		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
		{
			// The list is built anew on each call; this action passes true as its last argument,
			// where the subreport and style sheet editors pass false.
			return new List<TypeEditorAction>
			{
				new FileOpenEditorAction(
					CommonResources.FromFileEditorAction,
					DataSourceSmartPanel.DataSourceSharedReferenceFileDialogTitle,
					DataSourceSmartPanel.DataSourceSharedReferenceFileDialogFilter,
					true)
			};
		}

		#endregion
	}
}
