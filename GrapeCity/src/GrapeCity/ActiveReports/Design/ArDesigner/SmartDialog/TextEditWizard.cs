/*
 * Builds the smart-panel wizard for a section-report Label or TextBox. CreateWizard picks Label-
 * or TextBox-specific page titles and adds general, appearance, font, format and alignment pages,
 * plus a summary page only when the control is not a Label. Each page derives from
 * ReportControlPageBase, fills itself with editors bound by property name to ARControl, and
 * returns a Label- or TextBox-specific UserContext id. On Labels the appearance page converts the
 * stored Angle, which is ten times the slider value, into degrees in -180..180. The summary page
 * places six editors in a two-column grid that is recomputed on every resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Design.Win;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Label = GrapeCity.ActiveReports.SectionReportModel.Label;
using TextBox = GrapeCity.ActiveReports.SectionReportModel.TextBox;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;

using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
	internal static class TextEditWizard
	{
		/// <summary>
		/// Runs once, before the first CreateWizard call, so the InjectTo call on the two resource
		/// classes the pages read from has finished before any title or label is used.
		/// </summary>
		static TextEditWizard()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources.TextEditSmartPanel), typeof(Resources.CommonSmartPanel));
		}

		/// <summary>
		/// The group and every page use the control's Site as their service provider. Steps are
		/// added in the order they are shown.
		/// </summary>
		public static IWizardNavigator CreateWizard(TextEditDesigner ted)
		{
			IServiceProvider serviceProvider = ((IComponent)ted.Control).Site;
			WizardGroup boundsSmartPanel = new WizardGroup(null, null, serviceProvider);

			// Any control that is not a Label, not only a TextBox, gets the TextBox titles and the
			// summary page.
			bool isLabel = ted.Control is Label;

			string textEditControlName = isLabel ? Resources.TextEditSmartPanel.LabelSmartPanelGeneralPageTitle : Resources.TextEditSmartPanel.TextBoxSmartPanelGeneralPageTitle;
			string textEditControlAppearanceName = isLabel ? Resources.TextEditSmartPanel.LabelSmartPanelAppearancePageTitle : Resources.TextEditSmartPanel.TextBoxSmartPanelAppearancePageTitle;
			string textEditControlFontName = isLabel ? Resources.TextEditSmartPanel.LabelSmartPanelFontPageTitle : Resources.TextEditSmartPanel.TextBoxSmartPanelFontPageTitle;
			string textEditControlFormatName = isLabel ? Resources.TextEditSmartPanel.LabelSmartPanelFormatPageTitle : Resources.TextEditSmartPanel.TextBoxSmartPanelFormatPageTitle;
			string textAndImageReportItemAlignmentName = isLabel ? Resources.TextEditSmartPanel.LabelSmartPanelAlignmentPageTitle : Resources.TextEditSmartPanel.TextBoxSmartPanelAlignmentPageTitle;

			boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new GeneralPage(ted),
				textEditControlName, Resources.TextEditSmartPanel.TextEditSmartPanelGeneralTitle, Resources.TextEditSmartPanel.General_16));
			boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new AppearancePage(ted),
				textEditControlAppearanceName, Resources.TextEditSmartPanel.TextEditSmartPanelAppearanceTitle, Resources.TextEditSmartPanel.Appearance_16));
			boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new FontPage(ted),
				textEditControlFontName, Resources.TextEditSmartPanel.TextEditSmartPanelFontTitle, Resources.TextEditSmartPanel.Font_16));
			boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new FormatPage(ted),
				textEditControlFormatName, Resources.TextEditSmartPanel.TextEditSmartPanelFormatTitle, Resources.TextEditSmartPanel.Format_16));
			boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new AlignmentPage(ted),
				textAndImageReportItemAlignmentName, Resources.TextEditSmartPanel.TextEditSmartPanelAlignmentTitle, Resources.TextEditSmartPanel.Alignment_16));

			// Labels end with five steps; every other control gets a sixth step for the
			// SummaryFunc, SummaryGroup and related properties.
			if (!isLabel)
			{
				boundsSmartPanel.Steps.Add(new WizardStep(boundsSmartPanel, new SummaryPage(ted),
					Resources.TextEditSmartPanel.TextBoxSmartPanelSummaryPageTitle, Resources.TextEditSmartPanel.TextBoxSmartPanelSummaryTitle, Resources.TextEditSmartPanel.Summary_16));
			}

			return boundsSmartPanel;
		}

		/// <summary>
		/// Stacks the NameVisibilityTagDataFieldEditor, then editors for Text and HyperLink, each
		/// with its label above.
		/// </summary>
		private sealed class GeneralPage : ReportControlPageBase
		{
			public GeneralPage(TextEditDesigner designer)
			  : base(designer, "General_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.TextLabel, ARControl, "Text"));
					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.HyperLinkLabel, ARControl, "HyperLink"));
				}
			}

			public override Guid UserContext
			{
				get
				{
					// Uses the same Label test as CreateWizard, so any other control gets the
					// TextBox context.
					return ARControl is Label ? SmartPanelContexts.SRLabelSPGeneralContext : SmartPanelContexts.SRTextboxSPGeneralContext;
				}
			}
		}

		/// <summary>
		/// Shows a background-colour editor for every control and an angle slider only for Labels.
		/// </summary>
		private sealed class AppearancePage : ReportControlPageBase
		{
			private bool _showAngle;
			private TrackBarEditor _trackBarAngle;

			public AppearancePage(TextEditDesigner designer)
			  : base(designer, "Appearance_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					_showAngle = ARControl is Label;

					// The slider is built before the back-colour editor but added after it, so it
					// comes second in the Controls order.
					if (_showAngle)
					{
						_trackBarAngle = new TrackBarEditor(ServiceProvider, ARControl, Resources.TextEditSmartPanel.AngleLabel,
						   ComponentProperty.Create(ARControl, "Angle"), GetTrackBarInfo(), ConverTo, ConvertFrom);
					}

					Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.CommonSmartPanel.SectionBasedBackgroundColorLabel, ARControl, "BackColor"));
					if (_showAngle)
					{
						Controls.Add(_trackBarAngle);
					}
				}
			}

			public override Guid UserContext => ARControl is Label ? SmartPanelContexts.SRLabelSPAppearanceContext : SmartPanelContexts.SRTextboxSPAppearanceContext;

			/// <summary>
			/// Divides by 10 (truncating toward zero), reduces modulo 360 keeping the sign, then
			/// shifts values above 180 down by 360 and values below -180 up by 360. Traced: 2700
			/// gives 270, then -90; -2700 gives -270, then 90; 1800 stays 180; 2705 also gives -90.
			/// </summary>
			private int ConverTo(int angle)
			{
				angle = angle / 10;

				int result = angle % 360;

				// After the % above, result lies in -359..359, so this test comes down to result
				// >= -180.
				if (result < -360 || result >= -180)
				{
					if (result <= 360 && result > 180)
					{
						result = result - 360;
					}
				}
				else
				{
					result = result + 360;
				}

				return result;
			}

			/// <summary>
			/// Scales slider degrees back to the stored value, e.g. -90 becomes -900. A stored 2700
			/// therefore returns as -900, not 2700.
			/// </summary>
			private int ConvertFrom(int value)
			{
				return value * 10;
			}

			/// <summary>
			/// Reads Angle once, at construction, so the slider starts at the control's current
			/// angle. Its -180..180 range matches everything ConverTo can return.
			/// </summary>
			private TrackBarInfo GetTrackBarInfo()
			{
				ComponentProperty property = ComponentProperty.Create(ARControl, "Angle");
				int value = ConverTo((int)property.GetValue());
				return new TrackBarInfo(-180, 180, value, 5, "{0}");
			}
		}

		/// <summary>
		/// Holds one FontEditor that fills the page and shows colour. If the Font property returns
		/// null, the page stays empty.
		/// </summary>
		private sealed class FontPage : ReportControlPageBase
		{
			public FontPage(TextEditDesigner designer)
			  : base(designer, "Font_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					ComponentProperty prop = ComponentProperty.Create(ARControl, "Font");
					object value = prop.GetValue();
					if (value != null)
					{
						// The font argument is the value cast to Font or, failing that, to
						// FontWrapper; a value of neither type gives null.
						FontEditor fontEditor = new FontEditor(
							serviceProvider: ServiceProvider,
							owner: ARControl,
							font: value as Font ?? value as ReportControlDesignerWithFont.FontWrapper,
							isCodeDOM: designer.IsCodeDOM,
							showColor: true)
						{ Dock = DockStyle.Fill };
						Controls.Add(fontEditor);
					}
				}
			}

			public override Guid UserContext
			{
				get
				{
					return ARControl is Label ? SmartPanelContexts.SRLabelSPFontContext : SmartPanelContexts.SRTextboxSPFontContext;
				}
			}
		}

		/// <summary>
		/// Adds the FormatEditor with line and character spacing shown, the grow/shrink editor, and
		/// the text-direction editor with vertical text.
		/// </summary>
		private sealed class FormatPage : ReportControlPageBase
		{
			public FormatPage(TextEditDesigner designer)
			  : base(designer, "Format_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					Controls.Add(new FormatEditor(
					  serviceProvider: ServiceProvider,
					  arControl: ARControl,
					  showLineCharSpacing: true));

					// The fourth argument is true only for a TextBox, so a Label gets the same
					// editor with that flag off.
					Controls.Add(new CanGrowShrinkEditor(ServiceProvider, ARControl, Resources.CommonSmartPanel.TextBoxHeight, ARControl is TextBox, true));

					Controls.Add(new TextDirectionEditor(
					  serviceProvider: ServiceProvider,
					  arControl: ARControl,
					  showVerticalText: true));
				}
			}

			public override Guid UserContext
			{
				get
				{
					return (ARControl is Label ? SmartPanelContexts.SRLabelSPFormatContext : SmartPanelContexts.SRTextboxSPFormatContext);
				}
			}
		}

		/// <summary>
		/// Places each group heading directly before its editor: alignment first, then padding.
		/// </summary>
		private sealed class AlignmentPage : ReportControlPageBase
		{
			private AlignmentEditor _alignmentEditor;
			private PaddingEditor _paddingEditor;

			public AlignmentPage(TextEditDesigner designer)
			  : base(designer, "Alignment_Panel")
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					// Padding is read once here and cast to PaddingEx before it is handed to the
					// PaddingEditor.
					PaddingEx paddingSource = (PaddingEx)ComponentProperty.Create(ARControl, "Padding").GetValue();

					var lblAlignment = new ControlGroupHeadingLabel(ServiceProvider);
					lblAlignment.Text = Resources.CommonSmartPanel.AlignmentGroupHeadingLabel;

					// "Alignment" and "VerticalAlignment" name the horizontal and vertical
					// properties the editor binds to.
					_alignmentEditor = new AlignmentEditor(ServiceProvider, ARControl, "Alignment", "VerticalAlignment", true, true);

					var lblPadding = new ControlGroupHeadingLabel(ServiceProvider);
					lblPadding.Text = Resources.CommonSmartPanel.PaddingGroupHeadingLabel;

					_paddingEditor = new PaddingEditor(ServiceProvider, ARControl, paddingSource);

					Controls.Add(lblAlignment);
					Controls.Add(_alignmentEditor);
					Controls.Add(lblPadding);
					Controls.Add(_paddingEditor);
				}
			}

			public override Guid UserContext
			{
				get
				{
					return (ARControl is Label ? SmartPanelContexts.SRLabelSPAlignmentContext : SmartPanelContexts.SRTextboxSPAlignmentContext);
				}
			}
		}

		/// <summary>
		/// Created only for non-Label controls, so its context is always the TextBox summary
		/// context.
		/// </summary>
		private sealed class SummaryPage : ReportControlPageBase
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
					return SmartPanelContexts.SRTextboxSPSummaryContext;
				}
			}

			/// <summary>
			/// Arranges the editors in three rows of two: SummaryFunc | SummaryGroup,
			/// SummaryRunning | SummaryType, DistinctField | CountNullValues. CountNullValues is
			/// the only editor without a label.
			/// </summary>
			private sealed class SummaryEditControl : DesignerActionContainer
			{
				private TypedValueEditor _summaryFunc;
				private TypedValueEditor _summaryGroup;
				private TypedValueEditor _summaryRunning;
				private TypedValueEditor _summaryType;
				private TypedValueEditor _distinctField;
				private TypedValueEditor _countNullValues;

				public SummaryEditControl(IServiceProvider serviceProvider, IComponent component)
				  : base(serviceProvider, false)
				{
					_summaryFunc = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.TextEditSmartPanel.SummaryFuncLabel, component, "SummaryFunc");
					_summaryGroup = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.TextEditSmartPanel.SummaryGroupLabel, component, "SummaryGroup");
					_summaryRunning = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.TextEditSmartPanel.SummaryRunningLabel, component, "SummaryRunning");
					_summaryType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.TextEditSmartPanel.SummaryTypeLabel, component, "SummaryType");
					_distinctField = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.TextEditSmartPanel.DistinctFieldLabel, component, "DistinctField");
					_countNullValues = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.TextEditSmartPanel.CountNullValues, component, "CountNullValues");

					Controls.Add(_summaryFunc);
					Controls.Add(_summaryGroup);
					Controls.Add(_summaryRunning);
					Controls.Add(_summaryType);
					Controls.Add(_distinctField);
					Controls.Add(_countNullValues);

					// Lays the editors out once for the initial width; OnResize repeats the layout
					// for later sizes.
					ArrangeItems();
				}
				private void ArrangeItems()
				{
					int gutter = LayoutUtils.GetGutter(ControlRendering, _summaryFunc, _summaryGroup);
					// Each column gets half the width less half the gutter, with integer
					// truncation. For Width 301 and gutter 11: width = 150 - 5 = 145, and the
					// right column starts at 145 + 11 = 156 and ends at 301.
					int width = Width / 2 - gutter / 2;

					_summaryFunc.Width = width;

					_summaryGroup.Width = width;
					// Right-column editors start one gutter past the left editor's Right. The
					// first editor's Left and Top are left untouched.
					_summaryGroup.Left = _summaryFunc.Right + gutter;

					_summaryRunning.Width = width;
					_summaryRunning.Left = 0;
					// Each row starts at the bottom of the editor above it in the same column, so
					// editors of different heights never overlap.
					_summaryRunning.Top = _summaryFunc.Bottom;

					_summaryType.Width = width;
					_summaryType.Left = _summaryRunning.Right + gutter;
					_summaryType.Top = _summaryGroup.Bottom;

					_distinctField.Width = width;
					_distinctField.Left = 0;
					_distinctField.Top = _summaryRunning.Bottom;

					_countNullValues.Width = width;
					_countNullValues.Left = _distinctField.Right + gutter;
					// CountNullValues has no label, so its top is set to the vertical midpoint of
					// the DistinctField editor rather than to that editor's top.
					_countNullValues.Top = (_distinctField.Top + _distinctField.Bottom) / 2;

					// The container's height follows whichever editor in the last row ends lower.
					Height = Math.Max(_distinctField.Bottom, _countNullValues.Bottom);
				}

				/// <summary>
				/// Setting Height inside ArrangeItems can raise another resize; that second pass
				/// computes the same height, so the layout settles.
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
