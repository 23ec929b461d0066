/*
 * Builds the three-step smart-panel wizard for a rich text report control: CreateWizard wraps
 * General, Appearance and Format pages in a WizardGroup served by the control's site. Each page is
 * a ReportControlPageBase on the same designer, and it adds editors bound by name to control
 * properties such as MaxLength, AutoReplaceFields, BackColor and Multiline. The General and Format
 * pages position some editors by hand and repeat that layout on resize or layout events, so it
 * follows the panel size.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;

using System;
using Controls;
using Design.Controls;
using DdrDesigner.Services.UI.DesignerActionUI;
using DdrDesigner.Services.UI.DesignerActionUI.Controls;
using DdrDesigner.ReportViewerWinForms.UI.Controls;
using Drawing = System.Drawing;
using Win = GrapeCity.ActiveReports.Design.Win;
using IServiceProvider = System.IServiceProvider;
using SectionReportModel;
using Editor;
using Rectangle;
using Resources;
using Tools;
using Designers;
using WinForms = System.Windows.Forms;

internal static class RichTextBoxWizard
{
	/// <summary>
	/// Runs once before the class is first used, so the EmbeddedResourceManager injection between
	/// the two resource types happens before CreateWizard looks up any title or icon.
	/// </summary>
	static RichTextBoxWizard()
	{
		GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(RichTextBoxSmartPanel), typeof(CommonSmartPanel));
	}

	public static IWizardNavigator CreateWizard(ReportRichEditDesigner designer)
	{
		// The service provider comes from the site of the designed control, which is cast to
		// IComponent to reach Site.
		IServiceProvider serviceProvider = ((System.ComponentModel.IComponent)designer.Control).Site;
		var wizardGroup = new WizardGroup(null, null, serviceProvider);
		// Steps are added in display order (General, Appearance, then Format), each with a page
		// title, a heading and an icon.
		wizardGroup.Steps.Add(new WizardStep(wizardGroup, new GeneralPage(designer), RichTextBoxSmartPanel.RichTextBoxSmartPanelGeneralPageTitle, RichTextBoxSmartPanel.RichTextBoxSmartPanelGeneralTitle, RichTextBoxSmartPanel.General_16));
		wizardGroup.Steps.Add(new WizardStep(wizardGroup, new AppearancePage(designer), RichTextBoxSmartPanel.RichTextBoxSmartPanelAppearancePageTitle,
			RichTextBoxSmartPanel.RichTextBoxSmartPanelAppearanceTitle, RichTextBoxSmartPanel.Appearance_16));
		wizardGroup.Steps.Add(new WizardStep(wizardGroup, new FormatPage(designer), RichTextBoxSmartPanel.RichTextBoxSmartPanelFormatPageTitle,
			RichTextBoxSmartPanel.RichTextBoxSmartPanelFormatTitle, RichTextBoxSmartPanel.Format_16));
		return wizardGroup;
	}

	private sealed class GeneralPage : ReportControlPageBase
	{
		public GeneralPage(ReportRichEditDesigner designer) : base(designer, "General_Panel")
		{
			using (new SuspendLayoutTransaction(this, true))
			{
                Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
				Controls.Add(new AutoReplaceFieldsMaxLengthEditor(ServiceProvider, ARControl));
			}
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.SRRichTextBoxSPGeneralContext;

		/// <summary>
		/// Lays out the MaxLength editor and the AutoReplaceFields editor side by side in one row.
		/// </summary>
		private sealed class AutoReplaceFieldsMaxLengthEditor : DesignerActionContainer
		{
			
			private readonly TypedValueEditor _autoReplaceFields;
			private readonly TypedValueEditor _maxLength;
	
			public AutoReplaceFieldsMaxLengthEditor(IServiceProvider serviceProvider, ARControl arControl)	: base(serviceProvider, false)
			{
				_maxLength = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, RichTextBoxSmartPanel.MaxLengthLabel, arControl, "MaxLength");
				_autoReplaceFields = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, RichTextBoxSmartPanel.AutoReplaceFieldsText, arControl, "AutoReplaceFields");

				Controls.Add(_maxLength);
				Controls.Add(_autoReplaceFields);
				ArrangeItems();
			}

			/// <summary>
			/// Splits the width into two equal columns around the gutter: for Width 200 and gutter
			/// 10, each editor is 200/2 - 10/2 = 95 wide, and the second starts 10 past the first's
			/// right edge. Integer division rounds down, so odd sizes can leave a pixel or two
			/// spare.
			/// </summary>
			private void ArrangeItems()
			{
				var gap = LayoutUtils.GetGutter(ControlRendering, _maxLength, _autoReplaceFields);
				var width = Width / 2 - gap / 2;
				_maxLength.Width = width;
				_autoReplaceFields.Left = _maxLength.Right + gap;
				_autoReplaceFields.Width = width;
				// The unlabelled editor drops to the vertical midpoint of the labelled MaxLength
				// editor, so it sits level with that editor's lower half rather than beside its
				// label.
				_autoReplaceFields.Top = (_maxLength.Top + _maxLength.Bottom) / 2;
				// The container ends at the MaxLength editor's bottom edge.
				Height = _maxLength.Bottom;
			}

			/// <summary>
			/// Re-running the layout on resize keeps both columns at half the new width.
			/// </summary>
			protected override void OnResize(EventArgs e)
			{
				base.OnResize(e);
				ArrangeItems();
			}
		}
	}

	private sealed class AppearancePage : ReportControlPageBase
	{
		public AppearancePage(ReportRichEditDesigner designer) : base(designer, "Appearance_Panel")
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel,
					ARControl, "BackColor"));
			}
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.SRRichTextBoxSPAppearanceContext;
	}

	private sealed class FormatPage : ReportControlPageBase
	{
		private readonly CanGrowShrinkEditor _canGrowShrinkEditor;
		private readonly TypedValueEditor _multiline;

		public FormatPage(ReportRichEditDesigner designer) : base(designer, "Format_Panel")
		{
			using (new SuspendLayoutTransaction(this, true))
			{
				_canGrowShrinkEditor = new CanGrowShrinkEditor(ServiceProvider, ARControl,
					RichTextBoxSmartPanel.RichTextBoxTextHeightGroupHeading);
				_multiline = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.Multiline, ARControl,
					"Multiline");

				Controls.Add(_canGrowShrinkEditor);
				Controls.Add(_multiline);
				ArrangeItems();
			}
		}

		/// <summary>
		/// Stacks the Multiline editor one gap below the grow/shrink editor. The early return when
		/// neither field is assigned covers layout events raised before the constructor has created
		/// them.
		/// </summary>
		private void ArrangeItems()
		{
			if (_canGrowShrinkEditor == null && _multiline == null)
				return;
			var gap = LayoutUtils.GetGap(ControlRendering,
				_multiline, _canGrowShrinkEditor);
			_multiline.Top = _canGrowShrinkEditor.Bottom + gap;
		}

		protected override void OnLayout(WinForms.LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			ArrangeItems();
		}

		public override Guid UserContext => Win.Internal.SmartPanelContexts.SRRichTextBoxSPFormatContext;
	}
}
