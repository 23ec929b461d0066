/*
 * Builds the four-step smart-panel wizard for a check box report control edited through a
 * TextEditDesigner. CreateWizard uses the site of the designer's control as the WizardGroup's
 * service provider. It then adds the General, Appearance, Font and Alignment steps in that order,
 * each with titles and an icon from CheckBoxSmartPanel. Every page derives from
 * ReportControlPageBase, adds editors bound by property name to ARControl inside a
 * SuspendLayoutTransaction, and reports its own SmartPanelContexts GUID. The static constructor
 * runs before CreateWizard first touches the class, so the resource injection is done before any
 * title or label is read.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Document.Drawing;
using DesignerLayout = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
  internal static class CheckBoxWizard
  {
    /// <summary>
    /// Injects into the CheckBoxSmartPanel and CommonSmartPanel resource types before any of their
    /// members are read by the pages below.
    /// </summary>
    static CheckBoxWizard()
    {
      GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
        typeof(CheckBoxSmartPanel),
        typeof(CommonSmartPanel)
        );
    }
    /// <summary>
    /// The order of the Steps.Add calls is the order in which the steps appear; each page is built
    /// eagerly here, not when its step is first shown.
    /// </summary>
    public static IWizardNavigator CreateWizard(TextEditDesigner designer)
    {
      // The control is reached through its designer and cast to IComponent only to get its Site,
      // which serves as the service provider for the whole wizard.
      var sp = ((IComponent)designer.Control).Site;
      var wiz = new WizardGroup(null, null, sp);
      wiz.Steps.Add(new WizardStep(wiz, new GeneralPage(designer), CheckBoxSmartPanel.CheckBoxSmartPanelGeneralPageTitle, CheckBoxSmartPanel.CheckBoxSmartPanelGeneralTitle, CheckBoxSmartPanel.General_16));
      wiz.Steps.Add(new WizardStep(wiz, new AppearancePage(designer), CheckBoxSmartPanel.CheckBoxSmartPanelAppearancePageTitle, CheckBoxSmartPanel.CheckBoxSmartPanelAppearanceTitle, CheckBoxSmartPanel.Appearance_16));
      wiz.Steps.Add(new WizardStep(wiz, new FontPage(designer), CheckBoxSmartPanel.CheckBoxSmartPanelFontPageTitle, CheckBoxSmartPanel.CheckBoxSmartPanelFontTitle, CheckBoxSmartPanel.Font_16));
      wiz.Steps.Add(new WizardStep(wiz, new AlignmentPage(designer), CheckBoxSmartPanel.CheckBoxSmartPanelAlignmentPageTitle, CheckBoxSmartPanel.CheckBoxSmartPanelAlignmentTitle, CheckBoxSmartPanel.Alignment_16));
      return wiz;
    }
    private sealed class GeneralPage : ReportControlPageBase
    {
      /// <summary>
      /// The panel name passed to the base is the page identifier; the other pages pass their own
      /// panel names.
      /// </summary>
      public GeneralPage(TextEditDesigner designer)
        : base(designer, "General_Panel")
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // Name, visibility, tag and data field share one combined editor, so they sit together
          // at the top of the page.
          Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, ARControl));
          // The Text property is bound by name, so the string must match the property on the
          // control.
          Controls.Add(
            new TypedValueEditor(
              ServiceProvider,
              DesignerLayout.LabelAbove,
              CommonSmartPanel.TextLabel,
              ARControl,
              "Text"
              )
            );
          // Check alignment and checked state go in one nested container that lays the two side by
          // side.
          Controls.Add(new CheckEditor(ServiceProvider, ARControl));
        }
      }

      /// <summary>
      /// Each page returns a distinct context GUID, which keeps the four steps apart.
      /// </summary>
      public override Guid UserContext { get { return SmartPanelContexts.SRCheckBoxSPGeneralContext; } }

      /// <summary>
      /// Places the CheckAlignment editor on the left half and the Checked editor on the right
      /// half, and sizes itself to fit both.
      /// </summary>
      private sealed class CheckEditor : DesignerActionContainer
      {
        private TypedValueEditor _checkAlignmentEditor;
        private TypedValueEditor _checkedEditor;

        public CheckEditor(IServiceProvider serviceProvider, ARControl control)
          : base(serviceProvider, false)
        {
          _checkAlignmentEditor = new TypedValueEditor(
            ServiceProvider,
            DesignerLayout.LabelAbove,
            CheckBoxSmartPanel.CheckAlignmentLabel,
            control,
            "CheckAlignment"
            );
          _checkedEditor = new TypedValueEditor(
            ServiceProvider,
            DesignerLayout.NoLabel,
            CheckBoxSmartPanel.CheckedText,
            control,
            "Checked"
            );
          // Both editors must be in Controls before ArrangeItems runs, because it reads their
          // bounds.
          Controls.Add(_checkAlignmentEditor);
          Controls.Add(_checkedEditor);
          ArrangeItems();
        }
        /// <summary>
        /// Splits the width around the gutter with integer division: for Width 300 and gutter 8,
        /// each editor gets 150 - 4 = 146, and Checked starts at the alignment editor's Right + 8.
        /// </summary>
        private void ArrangeItems()
        {
          var gutter = LayoutUtils.GetGutter(ControlRendering, _checkAlignmentEditor, _checkedEditor);
          int width = Width / 2 - gutter / 2;
          _checkAlignmentEditor.Width = width;
          _checkedEditor.Left = _checkAlignmentEditor.Right + gutter;
          _checkedEditor.Width = width;
          // The Checked editor has no label, so it is dropped to the vertical midpoint of the
          // labelled editor: Top 0 and Bottom 40 put it at 20.
          _checkedEditor.Top = (_checkAlignmentEditor.Top + _checkAlignmentEditor.Bottom) / 2;
          // The container takes the height of whichever editor extends lower, so neither is
          // clipped.
          Height = Math.Max(_checkAlignmentEditor.Bottom, _checkedEditor.Bottom);
        }
        /// <summary>
        /// The split depends on Width, so every resize recomputes the positions after the base
        /// handling.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
          base.OnResize(e);
          ArrangeItems();
        }
      }
    }

    /// <summary>
    /// Offers only the background color, bound to BackColor.
    /// </summary>
    private sealed class AppearancePage : ReportControlPageBase
    {
      public AppearancePage(TextEditDesigner designer)
        : base(designer, "Appearance_Panel")
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          Controls.Add(
            new TypedValueEditor(
              ServiceProvider,
              DesignerLayout.LabelAbove,
              CommonSmartPanel.SectionBasedBackgroundColorLabel,
              ARControl,
              "BackColor"
              )
            );
        }
      }

      public override Guid UserContext { get { return SmartPanelContexts.SRCheckBoxSPAppearanceContext; } }
    }

    private sealed class FontPage : ReportControlPageBase
    {
      public FontPage(TextEditDesigner designer)
        : base(designer, "Font_Panel")
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // Reads the current Font value through ComponentProperty rather than from the control
          // directly.
          var fontProperty = ComponentProperty.Create(ARControl, "Font").GetValue();

          // With no font value the page stays empty; returning inside the using block still
          // disposes the layout transaction.
          if (fontProperty == null)
          {
            return;
          }

          // The value may be a Font or a FontWrapper. A Font is used directly, otherwise the
          // wrapper is converted by the explicit cast. IsCodeDOM is passed through to the editor.
          FontEditor fontEditor = new FontEditor(ServiceProvider, ARControl,
            fontProperty as Font ??
            (Font)(fontProperty as ReportControlDesignerWithFont.FontWrapper),
            designer.IsCodeDOM, true);

          // Fills the page, since the font editor is its only control.
          fontEditor.Dock = DockStyle.Fill;
          Controls.Add(fontEditor);
        }
      }

      public override Guid UserContext { get { return SmartPanelContexts.SRCheckBoxSPFontContext; } }
    }

    private sealed class AlignmentPage : ReportControlPageBase
    {
      /// <summary>
      /// Kept in a field, as is the padding editor; the constructor builds both.
      /// </summary>
      private readonly AlignmentEditor _alignmentEditor;
      private PaddingEditor _paddingEditor;

      #region AlignmentPage Overrides
      public override Guid UserContext { get { return SmartPanelContexts.SRCheckBoxSPAlignmentContext; } }
      #endregion
      public AlignmentPage(TextEditDesigner designer)
        : base(designer, "Alignment_Panel")
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // The current Padding is read once and cast to PaddingEx, then handed to PaddingEditor
          // as its starting value.
          PaddingEx myPadding = ((PaddingEx)ComponentProperty.Create(
            ARControl,
            "Padding").GetValue());
          ControlGroupHeadingLabel alignH1Label = new ControlGroupHeadingLabel(ServiceProvider);
          alignH1Label.Text = CommonSmartPanel.AlignmentGroupHeadingLabel;
          // Built with null and false for its optional settings.
          _alignmentEditor = new AlignmentEditor(
            ServiceProvider,
            ARControl,
            null,
            null,
            false,
            false);
          ControlGroupHeadingLabel ppH1Label = new ControlGroupHeadingLabel(ServiceProvider);
          ppH1Label.Text = CommonSmartPanel.PaddingGroupHeadingLabel;
          _paddingEditor = new PaddingEditor(
            ServiceProvider,
            ARControl,
            myPadding);
          // Each heading is added directly before the editor it labels.
          Controls.Add(alignH1Label);
          Controls.Add(_alignmentEditor);
          Controls.Add(ppH1Label);
          Controls.Add(_paddingEditor);
        }
      }
    }
  }
}
