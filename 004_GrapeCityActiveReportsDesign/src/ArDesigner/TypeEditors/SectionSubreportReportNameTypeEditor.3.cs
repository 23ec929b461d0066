/*
 * Gives the drop-down editor for a section subreport's report name a single file-open action,
 * built from shared resource strings for its label, dialog caption and file filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal class SectionSubreportReportNameTypeEditor : ActionDropDownTypeEditor
	{
		/// <summary>
		/// Builds a new action list on each call; the context and service provider are not passed
		/// to the action it creates.
		/// </summary>
		protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider serviceProvider)
		{
			ContextServiceHelper.GetService<GrapeCity.ActiveReports.SectionReport>(context);
			return new List<TypeEditorAction>
			{
				new FileOpenEditorAction(CommonResources.FromFileEditorAction, CommonResources.OpenSubreportFromFileCaption, CommonResources.DefaultFilter, false),
			};
		}
	}
}
