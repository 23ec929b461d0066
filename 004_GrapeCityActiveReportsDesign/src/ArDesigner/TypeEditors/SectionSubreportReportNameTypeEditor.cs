/*
 * Supplies the drop-down actions for a section subreport's report-name property by overriding
 * GetActions from ActionDropDownTypeEditor, offering one open-file action whose captions and
 * filter come from shared resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;

internal class SectionSubreportReportNameTypeEditor : ActionDropDownTypeEditor
{
	protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
	{
		SectionReport service = DesignerServiceHelper.GetService<SectionReport>(context);
		// A new list is built on each call, and it holds exactly one action whatever the context
		// or provider.
		return new List<TypeEditorAction>
		{
			new OpenFileEditorAction(CommonResources.FromFileEditorAction, CommonResources.OpenSubreportFromFileCaption, CommonResources.DefaultFilter, false)
		};
	}
}
