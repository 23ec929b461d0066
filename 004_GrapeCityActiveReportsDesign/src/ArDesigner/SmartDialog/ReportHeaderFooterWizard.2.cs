/*
 * Builds the General, Appearance and Layout pages of the smart dialog for a report header or
 * footer section. Each page's constructor adds property editors bound to the designer's Section
 * while a SuspendLayoutTransaction is open. Each page's UserContext returns a header context when
 * Section is a ReportHeader and a footer context otherwise. The Layout page differs by section
 * type: a header gets only NewPage, while a footer also gets KeepTogether and PrintAtBottom.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class ReportHeaderFooterWizard
	{
		private sealed class GeneralPage : ReportSectionPageBase
		{
			public GeneralPage(ReportSectionDesigner designer) : base(designer)
			{
				using(new SuspendLayoutTransaction(this, true))
				{
					// The editor is built from ServiceProvider and Section supplied by the base
					// class, so these must already be set when the base constructor returns.
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
				}
			}

			public override Guid UserContext
			{
				get
				{
					// Any section that is not a ReportHeader, not only a ReportFooter, falls
					// through to the footer context.
					if(Section is ReportHeader)
					{
						return SmartPanelContexts.SRReportHeaderSPGeneralContext;
					}
					else
					{
						return SmartPanelContexts.SRReportFooterSPGeneralContext;
					}
				}
			}
		}

		private sealed class AppearancePage : ReportSectionPageBase
		{
			public AppearancePage(ReportSectionDesigner designer) : base(designer)
			{
				using(new SuspendLayoutTransaction(this, true))
				{
					// The edited property is named by the string "BackColor", so it must match the
					// property name on the section exactly.
					Controls.Add(new TypedValueEditor(
									 ServiceProvider,
									 LayoutStyle.LabelAbove,
									 CommonSmartPanel.SectionBasedBackgroundColorLabel,
									 Section,
									 "BackColor"
								 ));
				}
			}

			public override Guid UserContext
			{
				get
				{
					if(Section is ReportHeader)
					{
						return SmartPanelContexts.SRReportHeaderSPAppearanceContext;
					}
					else
					{
						return SmartPanelContexts.SRReportFooterSPAppearanceContext;
					}
				}
			}
		}

		private sealed partial class LayoutPage : ReportSectionPageBase
		{
			public LayoutPage(ReportSectionDesigner designer) : base(designer)
			{
				using(new SuspendLayoutTransaction(this, true))
				{
					// The type test is done once and cached, so UserContext uses the same answer
					// that chose which editors to build.
					_isReportHeader = Section is ReportHeader;
					if( _isReportHeader )
					{
						Controls.Add(new TypedValueEditor(
										 ServiceProvider,
										 LayoutStyle.LabelAbove,
										 CommonSmartPanel.NewPage,
										 Section,
										 "NewPage"
									 ));
					}
					else
					{
						// Only footers get this panel, which holds NewPage, KeepTogether and
						// PrintAtBottom; a header shows NewPage alone.
						var panel = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
						panel.Controls.Add(new TypedValueEditor(
											   ServiceProvider,
											   LayoutStyle.LabelAbove,
											   CommonSmartPanel.NewPage,
											   Section,
											   "NewPage"
										   ));
						panel.Controls.Add(new TypedValueEditor(
											   ServiceProvider,
											   LayoutStyle.NoLabel,
											   CommonSmartPanel.SectionKeepTogether,
											   Section,
											   "KeepTogether"
										   ));
						panel.Controls.Add(new TypedValueEditor(
											   ServiceProvider,
											   LayoutStyle.NoLabel,
											   ReportHeaderFooterSmartPanel.PrintAtBottomText,
											   Section,
											   "PrintAtBottom"
										   ));
						// The panel is attached to the page only after all three editors are in
						// it.
						Controls.Add(panel);
					}
				}
			}

			public override Guid UserContext
			{
				get
				{
					if(_isReportHeader)
						return SmartPanelContexts.SRReportHeaderSPLayoutContext;
					else 
						return SmartPanelContexts.SRReportFooterSPLayoutContext;
				}
			}
		}
	}
}
