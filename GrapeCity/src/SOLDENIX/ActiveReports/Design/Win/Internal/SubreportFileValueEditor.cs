/*
 * Drop-down editor for a subreport's file reference that offers a from-file action only for
 * reports that are not server reports, and no actions otherwise.
 */
using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SubreportFileValueEditor : ActionDropDownTypeEditor
	{
		/// <inheritdoc />
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context,
			IServiceProvider provider)
		{
			// The context must supply a PageReport service for this lookup to reach its report.
			var report = DesignerServiceHelper.GetService<PageReport>(context).Report;
			var result = new List<TypeEditorAction>();
			if (!ReportServerHelper.IsServerReport(report))
			{
				result.Add(new
					FilePathEditorAction(CommonResources.FromFileEditorAction,
						CommonResources.OpenSubreportFromFileCaption,
						CommonResources.OpenSubreportDialogFilter,
						false));
			}

			return result;
		}
	}
}
