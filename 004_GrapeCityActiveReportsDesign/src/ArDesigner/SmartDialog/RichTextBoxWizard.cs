/*
 * Builds the smart-panel pages for a rich text box: General, Appearance and Format. General adds
 * the name/visibility/tag/data-field editor and a nested container that puts MaxLength and
 * AutoReplaceFields side by side. Format stacks a Multiline toggle under the can-grow/shrink
 * editor. The nested container and FormatPage both place their children by hand in an ArrangeItems
 * method. Each calls ArrangeItems once after adding its children, then again on every resize or
 * layout event so positions follow size changes.
 */
using AR.DataViews.CommandDesigner.Wizard;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class RichTextBoxWizard
	{
		#region Pages

		/// <summary>
		/// General Page
		/// </summary>
		private sealed class GeneralPage : ReportControlPageBase
		{
			public GeneralPage(ReportRichEditDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
					Controls.Add(new AutoReplaceFieldsMaxLengthEditor(ServiceProvider, ARControl));
				}
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRRichTextBoxSPGeneralContext; }
			}
			#endregion
			/// <summary>
			/// A two-column container: MaxLength sits on the left with its label above, and
			/// AutoReplaceFields sits on the right.
			/// </summary>
			private sealed class AutoReplaceFieldsMaxLengthEditor : DesignerActionContainer
			{
				// fields
				private readonly Control _maxLength;
				/// <summary>
				/// Both fields are read-only and set once in the constructor, which ArrangeItems
				/// relies on when it uses them without null checks.
				/// </summary>
				private readonly Control _autoReplaceFields;

				public AutoReplaceFieldsMaxLengthEditor(IServiceProvider serviceProvider, ARControl ARControl)
				: base(serviceProvider, false)
				{

					// create controls
					_maxLength = new TypedValueEditor(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						RichTextBoxSmartPanel.MaxLengthLabel,
						ARControl,
						"MaxLength");
					// AutoReplaceFields uses LayoutStyle.NoLabel, unlike MaxLength, so its text is
					// not laid out as a separate label above it.
					_autoReplaceFields = new TypedValueEditor(
						ServiceProvider,
						LayoutStyle.NoLabel,
						RichTextBoxSmartPanel.AutoReplaceFieldsText,
						ARControl,
						"AutoReplaceFields");

					// add them
					Controls.Add(_maxLength);
					// Both controls must be added and assigned before ArrangeItems runs, because
					// it reads their bounds.
					Controls.Add(_autoReplaceFields);

					// arrange items
					ArrangeItems();
				}

				/// <summary>
				/// Splits the width into two equal columns with a gutter between them, then puts
				/// the second editor's top at the first editor's vertical midpoint. For example,
				/// with Width 201 and gutter 7, each column is 100 - 3 = 97 wide; if MaxLength
				/// starts at Left 0, AutoReplaceFields starts at 104 and ends at 201. If MaxLength
				/// spans Top 0 to Bottom 40, AutoReplaceFields gets Top 20, and the container
				/// height is set to 40.
				/// </summary>
				private void ArrangeItems()
				{
					int gutter = LayoutUtils.GetGutter(
						ControlRendering,
						_maxLength,
						_autoReplaceFields);

					// set width
					int width = Width / 2 - gutter / 2;
					_maxLength.Width = width;
					_autoReplaceFields.Left = _maxLength.Right + gutter;
					_autoReplaceFields.Width = width;

					// center autoReplaceFields vertically
					_autoReplaceFields.Top = (_maxLength.Top + _maxLength.Bottom) / 2;

					// set height
					Height = _maxLength.Bottom;
				}

				/// <summary>
				/// The base resize handling runs first, then the columns are recomputed for the new
				/// Width.
				/// </summary>
				protected override void OnResize(System.EventArgs e)
				{
					base.OnResize(e);
					ArrangeItems();
				}
			} // widget
		} // GeneralPage

		/// <summary>
		/// Appearance Page
		/// </summary>
		private sealed class AppearancePage : ReportControlPageBase
		{
			public AppearancePage(ReportRichEditDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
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
				get { return SmartPanelContexts.SRRichTextBoxSPAppearanceContext; }
			}
			#endregion
		} // AppearancePage

		/// <summary>
		/// Format page
		/// </summary>
		private sealed partial class FormatPage : ReportControlPageBase
		{
			public FormatPage(ReportRichEditDesigner designer)
				: base(designer, "Format_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The can-grow/shrink editor shows the rich-text height heading, and Multiline
					// is a NoLabel property editor shown beneath it.
					_canGrowShrinkEditor = new CanGrowShrinkEditor(
						ServiceProvider,
						ARControl,
						RichTextBoxSmartPanel.RichTextBoxTextHeightGroupHeading);

					_multiline = new TypedValueEditor(
						ServiceProvider,
						LayoutStyle.NoLabel,
						CommonSmartPanel.Multiline,
						ARControl,
						"Multiline");

					Controls.Add(_canGrowShrinkEditor);
					Controls.Add(_multiline);

					// Positions are set once here; OnLayout sets them again whenever the page lays
					// out.
					ArrangeItems();
				}
			}

			/// <summary>
			/// Puts Multiline directly under the can-grow/shrink editor, one gap apart. For
			/// example, if that editor's Bottom is 60 and the gap is 6, Multiline's Top becomes 66.
			/// </summary>
			private void ArrangeItems()
			{
				// Returns early while neither editor has been assigned, so a layout pass that runs
				// before the constructor body finishes does nothing.
				if (_canGrowShrinkEditor == null && _multiline == null)
					return;

				int gap = LayoutUtils.GetGap(ControlRendering, _multiline, _canGrowShrinkEditor);

				_multiline.Top = _canGrowShrinkEditor.Bottom + gap;
			}

			/// <summary>
			/// Calls base.OnLayout first so that the Top set afterwards by ArrangeItems is the
			/// final value.
			/// </summary>
			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				ArrangeItems();
			}

			#region IRuntimeAccessibilityInfo Members
			public override Guid UserContext
			{
				get { return SmartPanelContexts.SRRichTextBoxSPFormatContext; }
			}
			#endregion
		} // FormatPage

		#endregion
	} // RichTextBoxWizard
}
