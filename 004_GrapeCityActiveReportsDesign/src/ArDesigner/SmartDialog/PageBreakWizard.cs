using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	/// <summary>
	/// The page break wizard has only a General page; its other settings are not edited here.
	/// </summary>
	internal static class PageBreakWizard
	{
		/// <summary>
		/// Represents the General page of the page break smart panel.
		/// </summary>
		private sealed class GeneralPage : ReportControlPageBase
		{
			/// <summary>
			/// Initializes an instance of the GeneralPage class.
			/// </summary>
			/// <param name="designer">
			/// An instance of the <see cref="ReportControlDesigner"/> that establishes context, 
			/// and provides metadata about the report page break component.</param>
			public GeneralPage(ReportControlDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this))
				{
					// This editor takes an extra boolean that the line and picture pages do not
					// pass, so the page break version of the editor differs from theirs.
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, true, false));
					// Location is edited by property name, so the string must match the page break
					// control's property.
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Location, ARControl, "Location"));
				}
			}

			/// <summary>
			/// Gets the UserContext of the current page.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					return SmartPanelContexts.SRPageBreakSPGeneralContext;
				}
			}
		}
	}
}
