/*
 * Builds the two-step smart-panel wizard, General and Appearance, for a cross-section box, using
 * the designer's component site as the service provider. Both pages derive from
 * CrossSectionBoxPageBase. It passes an empty panel name to ReportControlPageBase and, by default,
 * true for setExplorerCurrentNodeToDesignerElement. The Appearance page nests the background color
 * editor, and in some sections a CloseBorder editor, inside a LineSettingEditor. It then adds a
 * rounding editor that works from the designer. The Appearance step reuses the General_16 icon.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle;
using ARSecRep = GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
  internal static class CrossSectionBoxWizard
  {
    /// <summary>
    /// Injects into CrossSectionBoxSmartPanel and CommonSmartPanel before their titles and labels
    /// are read.
    /// </summary>
    static CrossSectionBoxWizard()
    {
      GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
          typeof(CrossSectionBoxSmartPanel),
          typeof(CommonSmartPanel)
          );
    }
    #region Common
    /// <summary>
    /// Common base for both pages; it differs from ReportControlPageBase only in the arguments it
    /// forwards.
    /// </summary>
    private class CrossSectionBoxPageBase : ReportControlPageBase
    {
      /// <summary>
      /// The short form always asks for the explorer's current node to be set to the designer
      /// element.
      /// </summary>
      protected CrossSectionBoxPageBase(CrossSectionBoxDesigner designer)
        : this(designer, true)
      {
      }

      /// <summary>
      /// Passes an empty string as the panel name, where the check box pages pass names such as
      /// "General_Panel".
      /// </summary>
      protected CrossSectionBoxPageBase(CrossSectionBoxDesigner designer, bool setExplorerCurrentNodeToDesignerElement)
        : base(designer, setExplorerCurrentNodeToDesignerElement, "")
      {
      }
    }
    #endregion Common

    public static IWizardNavigator CreateWizard(CrossSectionBoxDesigner designer)
    {
      // Takes the site from the designer's Component, unlike the check box wizard, which casts the
      // control.
      var sp = designer.Component.Site;
      var wiz = new WizardGroup(null, null, sp);
      wiz.Steps.Add(new WizardStep(wiz, new GeneralPage(designer), CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelGeneralPageTitle, CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelGeneralTitle, CrossSectionBoxSmartPanel.General_16));
      // Uses the General_16 icon for the Appearance step as well.
      wiz.Steps.Add(new WizardStep(wiz, new AppearancePage(designer), CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelAppearancePageTitle, CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelAppearanceTitle, CrossSectionBoxSmartPanel.General_16));
      return wiz;
    }
    private class GeneralPage : CrossSectionBoxPageBase
    {
      private readonly NameVisibilityTagEnabledEditor _nameVisibleTagEditor;
      #region GeneralPage Overrides
      public override Guid UserContext { get { return SmartPanelContexts.SRCrossSectionBoxSPGeneralContext; } }
      #endregion

      public GeneralPage(CrossSectionBoxDesigner designer)
        : base(designer)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // Name, visibility, tag and enabled share one editor; false is passed as its last
          // argument.
          _nameVisibleTagEditor = new NameVisibilityTagEnabledEditor(ServiceProvider, ARControl, false);
          Controls.Add(_nameVisibleTagEditor);
        }
      }
    }

    private class AppearancePage : CrossSectionBoxPageBase
    {
      private readonly LineSettingEditor _lineSettingEditor;
      public override Guid UserContext { get { return SmartPanelContexts.SRCrossSectionBoxSPAppearanceContext; } }

      public AppearancePage(CrossSectionBoxDesigner designer)
        : base(designer)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          _lineSettingEditor = new LineSettingEditor(
           ServiceProvider,
           ARControl);
          TypedValueEditor sectionBackgroundColorEditor = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonSmartPanel.SectionBasedBackgroundColorLabel,
                ARControl,
                "BackColor");

          // The background color editor goes into the line setting editor's own Controls, so it
          // shows inside that group instead of as a separate item on the page.
          _lineSettingEditor.Controls.Add(sectionBackgroundColorEditor);
          Controls.Add(_lineSettingEditor);
          // CloseBorder is offered only when the control's parent section is neither a
          // ReportHeader nor a PageHeader; in those two sections that editor is not shown.
          if (!(ARControl.Parent is ARSecRep.ReportHeader) && !(ARControl.Parent is ARSecRep.PageHeader))
            _lineSettingEditor.Controls.Add(
            new TypedValueEditor(
              ServiceProvider,
              LayoutStyle.LabelAbove, CrossSectionBoxSmartPanel.CrossSectionBoxSmartPanelAppearanceCloseBorder,
              ARControl, "CloseBorder")
            );
          // The rounding editor receives the designer itself rather than ARControl, and is added
          // after the line settings group.
          RectangleRoundingsEditor rectRoundness =
            new RectangleRoundingsEditor(
              ServiceProvider,
              designer);
          Controls.Add(rectRoundness);
        }
      }
    }
  }
}
