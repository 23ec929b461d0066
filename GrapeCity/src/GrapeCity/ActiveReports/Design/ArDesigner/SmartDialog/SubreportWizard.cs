/*
 * Builds the two-step smart-panel wizard for a subreport control. The General page holds the name,
 * visibility, tag and enabled editor plus a report name editor. The Format page holds the
 * grow/shrink editor under the subreport height heading. CreateWizard takes the service provider
 * from the designed control's site and adds the steps in that order.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using Drawing = System.Drawing;
using WinForms = System.Windows.Forms;
using IServiceProvider = System.IServiceProvider;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.Resources;
using WinDesigner = GrapeCity.ActiveReports.Design.Win;
using ReportControlDesigner = GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportControlDesigner;
using SmartPanelContexts = GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;

internal static class SubReportWizard
{
	/// <summary>
	/// Runs once before first use, so EmbeddedResourceManager has linked SubreportSmartPanel with
	/// CommonSmartPanel before CreateWizard reads any titles or icons.
	/// </summary>
	static SubReportWizard()
	{
		EmbeddedResourceManager.InjectTo(typeof(SubreportSmartPanel), typeof(CommonSmartPanel));
	}

	public static IWizardNavigator CreateWizard(ReportControlDesigner designer)
	{
		var serviceProvider = ((System.ComponentModel.IComponent)designer.Control).Site;
		var wizardGroup = new WizardGroup(null, null, serviceProvider);

		wizardGroup.Steps.Add(new WizardStep(wizardGroup, new GeneralPage(designer), SubreportSmartPanel.SubReportGeneralPageTitle, SubreportSmartPanel.SubReportGeneralTitle, SubreportSmartPanel.General_16));
		wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FormatPage(designer), SubreportSmartPanel.SubReportFormatPageTitle, SubreportSmartPanel.SubReportFormatTitle, SubreportSmartPanel.Format_16));


		return wizardGroup;
	}

	private sealed class GeneralPage : ReportControlPageBase
	{
		public GeneralPage(ReportControlDesigner designer) : base(designer, "General_Panel")
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false));
				Controls.Add(new ReportNameEditor(ServiceProvider, ARControl));
			}
		}

		/// <summary>
		/// Each page reports its own smart-panel context Guid through UserContext.
		/// </summary>
		public override Guid UserContext => SmartPanelContexts.SRSubReportSPGeneralContext;
	}

	/// <summary>
	/// Wraps the ReportName editor in a container: the editor fills the container's width, and the
	/// container's height follows the editor's bottom edge.
	/// </summary>
	private sealed class ReportNameEditor : DesignerActionContainer
	{
		private readonly TypedValueEditor _reportNameEditor;
		private readonly ButtonEx _openFromServerBtn;

		public ReportNameEditor(IServiceProvider serviceProvider, ARControl arControl) : base(serviceProvider, false)
		{
			_reportNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, SubreportSmartPanel.ReportNameLabel, arControl, "ReportName");
			// Adding this Padding raises only the bottom padding by one pixel and leaves the other
			// sides unchanged.
			_reportNameEditor.Padding += new WinForms.Padding(0, 0, 0, 1);
			Controls.Add(_reportNameEditor);
			ArrangeItems();
		}

		private void ArrangeItems()
		{
			_reportNameEditor.Width = Width;
			Height = _reportNameEditor.Bottom;
		}

		/// <summary>
		/// The editor's width is copied from the container, so each resize must run ArrangeItems
		/// again, or the editor keeps its old width.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ArrangeItems();
		}
	}

	private sealed class FormatPage : ReportControlPageBase
	{
		public FormatPage(ReportControlDesigner designer) : base(designer, "Format_Panel")
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				// CommonSmartPanel.SubReportHeight serves as the heading text for the grow/shrink
				// options.
				Controls.Add(new CanGrowShrinkEditor(ServiceProvider, ARControl, CommonSmartPanel.SubReportHeight));
			}
		}

		public override Guid UserContext => SmartPanelContexts.SRSubReportSPFormatContext;
	}
}
