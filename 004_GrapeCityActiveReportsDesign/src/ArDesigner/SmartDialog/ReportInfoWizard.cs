/*
 * Builds the smart-panel pages for a report-info control. There are six nested page types:
 * General, Appearance, Font, Format, Alignment and Summary. Each derives from
 * ReportControlPageBase with its own panel key and fills itself in its constructor with editors
 * bound by property name to ARControl. Every constructor adds its editors inside a
 * SuspendLayoutTransaction scope that is disposed at the end of the block. Each page identifies
 * itself through UserContext with its own Guid from SmartPanelContexts.
 */
using System;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static class ReportInfoWizard
	{
		#region Pages

		/// <summary>
		/// General Page
		/// </summary>
		private sealed class GeneralPage : ReportControlPageBase
		{
			/// <summary>
			/// A single combined editor covers name, visibility, tag and enabled state; its final
			/// flag is passed through as false.
			/// </summary>
			public GeneralPage(ReportControlDesigner designer)
				: base(designer, "General_Panel")
			{
				// Children are added inside this using scope, so the transaction is disposed even
				// if an editor constructor throws.
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false));
				}
			}

			#region IRuntimeAccessibilityInfo Members
			/// <summary>
			/// A fixed context Guid that tells this page apart from the other five report-info
			/// pages.
			/// </summary>
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPGeneralContext; }
			}
			#endregion
		} // GeneralPage

		/// <summary>
		/// AppearancePage
		/// </summary>
		private sealed class AppearancePage : ReportControlPageBase
		{
			public AppearancePage(ReportControlDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The background colour is edited through a generic editor found by the
					// property name "BackColor", with its label placed above the value.
					Controls.Add(
						new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							CommonSmartPanel.SectionBasedBackgroundColorLabel,
							ARControl,
							"BackColor"
						)
					);
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPAppearanceContext; }
			}
			#endregion
		} // AppearancePage

		/// <summary>
		/// Font Page
		/// </summary>
		private sealed class FontPage : ReportControlPageBase
		{
			public FontPage(ReportControlDesignerWithFont designer)
				: base(designer, "Font_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Reads the current Font value by property name, so the same code works for
					// any control type that exposes a property named "Font".
					object font = ComponentProperty.Create(ARControl, "Font").GetValue();
					// A null font returns from the constructor and leaves the page empty; the
					// using block still disposes the layout transaction on the way out.
					if (font == null)
						return;
					// The value is either a Font (here the ActiveReports document Font, from the
					// Document.Drawing import) or a FontWrapper. The wrapper is turned into a Font
					// by an explicit cast when the "as Font" test yields null.
					FontEditor editor = new FontEditor(
						ServiceProvider,
						ARControl,
						font as Font ?? (Font)(font as ReportControlDesignerWithFont.FontWrapper),
						designer.IsCodeDOM,
						true
					);
					// Fill docking makes the font editor take the whole page instead of keeping
					// its own size.
					editor.Dock = System.Windows.Forms.DockStyle.Fill;
					Controls.Add(editor);
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPFontContext; }
			}
			#endregion
		} // FontPage

		/// <summary>
		/// Format page
		/// </summary>
		private sealed class FormatPage : ReportControlPageBase
		{
			public FormatPage(ReportControlDesigner designer)
				: base(designer, "Format_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Four editors are added in a fixed order: format string, format,
					// can-grow/shrink (with the text-height heading) and text direction.
					Controls.Add(
						new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							ReportInfoSmartPanel.FormatStringLabel,
							ARControl,
							"FormatString"
						)
					);
					// This format editor gets false as its last argument, matching the flag given
					// to the general-page editor.
					Controls.Add(new FormatEditor(ServiceProvider, ARControl, false));
					Controls.Add(
						new CanGrowShrinkEditor(
							ServiceProvider,
							ARControl,
							ReportInfoSmartPanel.ReportInfoTextHeightGroupHeading));
					Controls.Add(new TextDirectionEditor(ServiceProvider, ARControl, false));
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPFormatContext; }
			}
			#endregion
		} // FormatPage

		/// <summary>
		/// Alignment Page
		/// </summary>
		private sealed class AlignmentPage : ReportControlPageBase
		{
			public AlignmentPage(ReportControlDesigner designer)
				: base(designer, "Alignment_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// A heading label is added ahead of the alignment editor so the group gets its
					// caption from CommonSmartPanel.
					ControlGroupHeadingLabel lblAlignmentGroup 
						= new ControlGroupHeadingLabel(ServiceProvider);
					lblAlignmentGroup.Text = CommonSmartPanel.AlignmentGroupHeadingLabel;
					Controls.Add(lblAlignmentGroup);

					// One editor handles both axes: the horizontal property is named "Alignment"
					// and the vertical one "VerticalAlignment", followed by the flags true and
					// false.
					Controls.Add(
						new AlignmentEditor(
							ServiceProvider,
							ARControl,
							"Alignment",
							"VerticalAlignment",
							true,
							false
						)
					);
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPAlignmentContext; }
			}
			#endregion
		} // AlignmentPage

		/// <summary>
		/// Summary Page
		/// </summary>
		private sealed class SummaryPage : ReportControlPageBase
		{
			public SummaryPage(ReportControlDesigner designer)
				: base(designer, "Summary_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Both summary properties use labels from TextEditSmartPanel resources, so
					// they read the same as the text-box panel.
					Controls.Add(
						new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							TextEditSmartPanel.SummaryGroupLabel,
							ARControl,
							"SummaryGroup"
						)
					);
					Controls.Add(
						new TypedValueEditor(
							ServiceProvider,
							LayoutStyle.LabelAbove,
							TextEditSmartPanel.SummaryRunningLabel,
							ARControl,
							"SummaryRunning"
						)
					);
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRReportInfoSPSummaryContext; }
			}
			#endregion
		} // SummaryPage

		#endregion

	} // ReportInfoWizard
}
