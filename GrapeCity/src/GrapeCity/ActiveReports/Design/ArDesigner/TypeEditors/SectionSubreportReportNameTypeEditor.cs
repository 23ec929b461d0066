/*
 * Supplies the drop-down actions for a section subreport's report name: one action that picks a
 * file path through a file dialog using the default filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal class SectionSubreportReportNameTypeEditor : ActionDropDownTypeEditor
	{
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider serviceProvider)
		{
			DesignerServiceHelper.GetService<SectionReport>(context);
			// A new list holding that single action is built on every call.
			return new List<TypeEditorAction> {
				new FilePathEditorAction(
					CommonResources.FromFileEditorAction,
					CommonResources.OpenSubreportFromFileCaption,
					CommonResources.DefaultFilter,
					false
				)
			};
		}
	}
}
