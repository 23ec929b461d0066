/*
 * Builds the smart-panel pages for a subreport control: a General page with the shared
 * name/visibility/tag/enabled editor plus a report-name editor, and a Format page with the
 * can-grow/can-shrink editor. Each page passes a panel key to its base class and reports a fixed
 * user-context Guid. Editors are added inside a layout-suspending transaction, so layout runs once
 * after all of them are in place.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Windows.Forms;


namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class SubReportWizard
	{
		private sealed class GeneralPage : ReportControlPageBase
		{
			public GeneralPage(ReportControlDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false));
					Controls.Add(new ReportNameEditor(ServiceProvider, ARControl));
				}
			}

			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.SRSubReportSPGeneralContext; }
			}
		}

		private sealed partial class ReportNameEditor : DesignerActionContainer
		{
			public ReportNameEditor(IServiceProvider serviceProvider, ARControl arControl)
				: base(serviceProvider, false)
			{
				_reportNameEditor = new TypedValueEditor
					(
					ServiceProvider,
					LayoutStyle.LabelAbove,
					Resources.SubreportSmartPanel.ReportNameLabel,
					arControl,
					"ReportName");
				// Adds one pixel of bottom padding to the editor's existing padding; the +
				// operator on Padding sums each side.
				_reportNameEditor.Padding += new Padding(0, 0, 0, 1);
				Controls.Add(_reportNameEditor);

				ArrangeItems();
			}

			/// <summary>
			/// Stretches the editor to the container's width, then sets the container's height to
			/// end at the editor's bottom edge, so the container's height follows the editor's.
			/// </summary>
			private void ArrangeItems()
			{
				_reportNameEditor.Width = Width;
				Height = _reportNameEditor.Bottom;
			}

			/// <summary>
			/// Re-runs the layout after the base handling, so the editor's width keeps matching the
			/// panel whenever it is resized.
			/// </summary>
			protected override void OnResize(EventArgs e)
			{
				base.OnResize(e);

				ArrangeItems();
			}
		}

		private sealed class FormatPage : ReportControlPageBase
		{
			public FormatPage(ReportControlDesigner designer)
				: base(designer, "Format_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new CanGrowShrinkEditor(ServiceProvider, ARControl, Resources.CommonSmartPanel.SubReportHeight));
				}
			}

			public override Guid UserContext
			{
				get { return Win.Internal.SmartPanelContexts.SRSubReportSPFormatContext; }
			}
		}
	}
}
