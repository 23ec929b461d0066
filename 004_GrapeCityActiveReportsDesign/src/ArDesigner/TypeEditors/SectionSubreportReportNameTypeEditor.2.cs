/*
 * Supplies a drop-down editor for a section subreport's report name whose only entry is an action
 * that opens a report file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal class SectionSubreportReportNameTypeEditor : ActionDropDownTypeEditor
	{
		/// <summary>
		/// The base drop-down editor calls this to fill its list; the result does not vary with
		/// context.
		/// </summary>
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, System.IServiceProvider provider)
		{
			DesignContextHelpers.GetService<SectionReport>(context);
			// A fresh one-item list per call, built from shared caption and default filter
			// resources.
			return new List<TypeEditorAction>()
            { new OpenFileEditorAction(Design.Resources.CommonResources.FromFileEditorAction, Design.Resources.CommonResources.OpenSubreportFromFileCaption, Design.Resources.CommonResources.DefaultFilter, false) };
		}
	}
}
