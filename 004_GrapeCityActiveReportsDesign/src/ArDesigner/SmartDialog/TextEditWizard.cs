/*
 * Builds the smart-panel pages shared by Label and TextBox controls: general, appearance, font,
 * format, alignment, and a summary page for text boxes. Each page adds its editors inside a
 * layout-suspending transaction and reports a user-context Guid, using the Label variant when the
 * control is a Label and the TextBox variant otherwise. The appearance page adds an angle track
 * bar only for labels, and ConverTo and ConvertFrom translate between the stored Angle value and
 * the slider's degree value. The summary page hosts a container that lays six summary editors out
 * in two columns and lays them out again on every resize.
 */
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing.Design;
using System.ComponentModel.Design;
using Res = GrapeCity.ActiveReports.Design.Properties.Resources;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static partial class TextEditWizard
	{
		private sealed class GeneralPage : ReportControlPageBase
		{
			public GeneralPage(TextEditDesigner designer)
				: base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.TextLabel, ARControl, "Text"));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.HyperLinkLabel, ARControl, "HyperLink"));
				}
			}

			/// <summary>
			/// Any control that is not a Label gets the TextBox context, not just a TextBox.
			/// </summary>
			public override Guid UserContext
			{
				get
				{
					if (ARControl is SectionReportModel.Label)
						return Win.Internal.SmartPanelContexts.SRLabelSPGeneralContext;
					else
						return Win.Internal.SmartPanelContexts.SRTextboxSPGeneralContext;
				}
			}
		}

		private sealed partial class AppearancePage : ReportControlPageBase
		{
			public AppearancePage(TextEditDesigner designer)
				: base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// The flag is read twice below: the track bar is created only for labels, and
					// it is added after the back-color editor.
					_showAngle = ARControl is SectionReportModel.Label;
					if (_showAngle)
					{
						_trackBarAngle = new TrackBarEditor(ServiceProvider, ARControl, TextEditSmartPanel.AngleLabel, ComponentProperty.Create(ARControl, "Angle"), GetTrackBarInfo(), ConverTo, ConvertFrom);
					}
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
					if (_showAngle)
						Controls.Add(_trackBarAngle);
				}
			}

			public override Guid UserContext
			{
				get
				{
					if (ARControl is SectionReportModel.Label)
						return Win.Internal.SmartPanelContexts.SRLabelSPAppearanceContext;
					else
						return Win.Internal.SmartPanelContexts.SRTextboxSPAppearanceContext;
				}
			}

			/// <summary>
			/// Maps a stored Angle value to a slider value: it divides by ten (integer division
			/// truncates toward zero), takes the remainder modulo 360 (which keeps the sign), then
			/// folds the result into -180..180. Example: 2700 gives 270, and 270 - 360 = -90; -2500
			/// gives -250, and -250 + 360 = 110; 1800 gives 180, which stays 180.
			/// </summary>
			private int ConverTo(int arg)
			{
				arg = arg / 10;
				var modResult = arg % 360;
				if (modResult < -360)
				{
					return modResult;
				}
				if (modResult < -180)
				{
					modResult += 360;
					return modResult;
				}
				if (modResult > 180 && modResult <= 360)
				{
					modResult -= 360;
					return modResult;
				}
				return modResult;
			}

			/// <summary>
			/// Converts in the other direction when the slider changes: it multiplies the degree
			/// value by ten, so a slider value of -90 is written back as -900 rather than the
			/// earlier 2700.
			/// </summary>
			private int ConvertFrom(int arg)
			{
				return arg * 10;
			}

			/// <summary>
			/// Reads the current Angle once to set the slider's starting value, using the same
			/// conversion that is handed to the editor; the -180 and 180 arguments match the range
			/// ConverTo can return.
			/// </summary>
			private TrackBarInfo GetTrackBarInfo()
			{
				ComponentProperty cp = ComponentProperty.Create(ARControl, "Angle");
				int value = ConverTo((int)cp.GetValue());
				return new TrackBarInfo(-180, 180, value, 5, "{0}");
			}
		}

		private sealed class FontPage : ReportControlPageBase
		{
			public FontPage(TextEditDesigner designer)
				: base(designer, "Font_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					object fontValue = ComponentProperty.Create(ARControl, "Font").GetValue();
					// If there is no font value, the page is left without an editor; returning
					// here still disposes the layout transaction.
					if (fontValue == null)
						return;

					// create font editor with the payload control and the current
					// value.
					FontEditor fontEditor = new FontEditor(ServiceProvider, ARControl,
						fontValue as Font ?? (Font)(fontValue as ReportControlDesignerWithFont.FontWrapper), designer.IsCodeDOM, true);

					// Change the dock to suite this situation.
					fontEditor.Dock = DockStyle.Fill;

					// add the Editor to the panel sp smart panel.
					Controls.Add(fontEditor);
				}
			}

			public override Guid UserContext
			{
				get
				{
					if (ARControl is SectionReportModel.Label)
						return Win.Internal.SmartPanelContexts.SRLabelSPFontContext;
					else
						return Win.Internal.SmartPanelContexts.SRTextboxSPFontContext;
				}
			}
		}

		private sealed class FormatPage : ReportControlPageBase
		{
			public FormatPage(TextEditDesigner designer)
				: base(designer, "Format_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new FormatEditor(ServiceProvider, ARControl, true));
					// The fourth argument is true only for TextBox controls, so labels get the
					// editor with that option turned off.
					Controls.Add(new CanGrowShrinkEditor(ServiceProvider, ARControl, Resources.CommonSmartPanel.TextBoxHeight, ARControl is SectionReportModel.TextBox, true));
					Controls.Add(new TextDirectionEditor(ServiceProvider, ARControl, true));
				}
			}

			public override Guid UserContext
			{
				get
				{
					if (ARControl is SectionReportModel.Label)
						return Win.Internal.SmartPanelContexts.SRLabelSPFormatContext;
					else
						return Win.Internal.SmartPanelContexts.SRTextboxSPFormatContext;
				}
			}
		}

		private sealed partial class AlignmentPage : ReportControlPageBase
		{
			public AlignmentPage(TextEditDesigner designer)
				: base(designer, "Alignment_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Reads the current padding once, at construction; the cast requires the
					// property value to be a PaddingEx.
					var padding = (PaddingEx)ComponentProperty.Create(ARControl, "Padding").GetValue();

					var alignmentLabel = new ControlGroupHeadingLabel(ServiceProvider);
					alignmentLabel.Text = CommonSmartPanel.AlignmentGroupHeadingLabel;

					_alignmentEditor = new AlignmentEditor(ServiceProvider, ARControl, "Alignment", "VerticalAlignment", true, true);

					var paddingLabel = new ControlGroupHeadingLabel(ServiceProvider);
					paddingLabel.Text = CommonSmartPanel.PaddingGroupHeadingLabel;

					_paddingEditor = new PaddingEditor(ServiceProvider, ARControl, padding);

					// The order of the Add calls pairs each heading label with the editor that
					// follows it.
					Controls.Add(alignmentLabel);
					Controls.Add(_alignmentEditor);
					Controls.Add(paddingLabel);
					Controls.Add(_paddingEditor);
				}
			}

			public override Guid UserContext
			{
				get
				{
					if (ARControl is SectionReportModel.Label)
						return Win.Internal.SmartPanelContexts.SRLabelSPAlignmentContext;
					else
						return Win.Internal.SmartPanelContexts.SRTextboxSPAlignmentContext;
				}
			}
		}

		private sealed partial class SummaryPage : ReportControlPageBase
		{
			public SummaryPage(TextEditDesigner designer)
				: base(designer, "Summary_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new SummaryEditControl(ServiceProvider, ARControl));
				}
			}

			public override Guid UserContext
			{
				get
				{
					// Returns the TextBox summary context whatever the control's type.
					return Win.Internal.SmartPanelContexts.SRTextboxSPSummaryContext;
				}
			}

			private sealed partial class SummaryEditControl : DesignerActionContainer
			{
				public SummaryEditControl(IServiceProvider serviceProvider, IComponent component)
					: base(serviceProvider, false)
				{
					_summaryFunc = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						TextEditSmartPanel.SummaryFuncLabel,
						component,
						"SummaryFunc");
					_summaryGroup = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						TextEditSmartPanel.SummaryGroupLabel,
						component,
						"SummaryGroup");
					_summaryRunning = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						TextEditSmartPanel.SummaryRunningLabel,
						component,
						"SummaryRunning");
					_summaryType = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						TextEditSmartPanel.SummaryTypeLabel,
						component,
						"SummaryType");
					_distinctField = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.LabelAbove,
						TextEditSmartPanel.DistinctFieldLabel,
						component,
						"DistinctField");
					// NoLabel layout means this editor has no separate label above it, which is
					// why ArrangeItems places it beside the DistinctField row instead of in a new
					// row.
					_countNullValues = new TypedValueEditor
						(
						ServiceProvider,
						LayoutStyle.NoLabel,
						TextEditSmartPanel.CountNullValues,
						component,
						"CountNullValues");

					Controls.Add(_summaryFunc);
					Controls.Add(_summaryGroup);
					Controls.Add(_summaryRunning);
					Controls.Add(_summaryType);
					Controls.Add(_distinctField);
					Controls.Add(_countNullValues);

					ArrangeItems();
				}

				/// <summary>
				/// Lays the six editors out in a two-column grid: each column is half the width
				/// minus half the gutter, and the right column starts one gutter past the end of
				/// the left one. Example: a Width of 300 and a gutter of 8 give 146-pixel columns,
				/// with the right column starting at 154. Each row starts at the Bottom of the row
				/// above it, and the container's height ends at the lower of the last row's two
				/// editors.
				/// </summary>
				private void ArrangeItems()
				{
					var gutter = LayoutUtils.GetGutter(ControlRendering, _summaryFunc, _summaryGroup);
					var combosWidth = (Width / 2) - gutter / 2;

					_summaryFunc.Width = combosWidth;
					_summaryGroup.Width = combosWidth;
					_summaryGroup.Left = _summaryFunc.Right + gutter;

					_summaryRunning.Width = combosWidth;
					_summaryRunning.Left = 0;
					_summaryRunning.Top = _summaryFunc.Bottom;

					_summaryType.Width = combosWidth;
					_summaryType.Left = _summaryRunning.Right + gutter;
					_summaryType.Top = _summaryGroup.Bottom;

					_distinctField.Width = combosWidth;
					_distinctField.Left = 0;
					_distinctField.Top = _summaryRunning.Bottom;

					_countNullValues.Width = combosWidth;
					_countNullValues.Left = _distinctField.Right + gutter;
					// Puts this editor's top edge at the vertical midpoint of the DistinctField
					// row; for example, a row from 80 to 120 places it at 100.
					_countNullValues.Top = (_distinctField.Top + _distinctField.Bottom) / 2;

					Height = Math.Max(_distinctField.Bottom, _countNullValues.Bottom);
				}

				/// <summary>
				/// Lays the grid out again after the base handling, so the column widths follow the
				/// panel's width.
				/// </summary>
				protected override void OnResize(EventArgs e)
				{
					base.OnResize(e);

					ArrangeItems();
				}
			}
		}
	}
}
