/*
 * Builds the three-step smart-panel wizard, General, Appearance and Layout, for a detail section
 * edited through a ReportSectionDesigner. The pages derive from DetailPageBase, which forwards to
 * ReportSectionPageBase with true for setExplorerCurrentNodeToDesignerElement by default. Unlike
 * the control wizards, the editors bind by property name to the page's Section rather than to a
 * report control. The Layout page groups related settings into SmartPanelControlWithColumn rows.
 * Each row's column count matches the number of editors added to it, followed by a grow/shrink
 * editor for the section height.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Tools;
using System;
using System.Windows.Forms;
using ARSecRep = GrapeCity.ActiveReports.SectionReportModel;
using DesignerLayout = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
  internal static class DetailWizard
  {
    /// <summary>
    /// Injects into DetailSmartPanel and CommonSmartPanel before any of their titles, icons or
    /// labels are used.
    /// </summary>
    static DetailWizard()
    {
      GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
        typeof(DetailSmartPanel),
        typeof(CommonSmartPanel)
        );
    }
    /// <summary>
    /// The steps appear in the order they are added; each page is built eagerly here.
    /// </summary>
    public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
    {
      var sp = designer.Component.Site;
      var wiz = new WizardGroup(null, null, sp);
      wiz.Steps.Add(new WizardStep(wiz, new GeneralPage(designer), DetailSmartPanel.DetailSmartPanelGeneralPageTitle, DetailSmartPanel.DetailSmartPanelGeneralTitle, DetailSmartPanel.General_16));
      wiz.Steps.Add(new WizardStep(wiz, new AppearancePage(designer), DetailSmartPanel.DetailSmartPanelAppearancePageTitle, DetailSmartPanel.DetailSmartPanelAppearanceTitle, DetailSmartPanel.Appearance_16));
      wiz.Steps.Add(new WizardStep(wiz, new LayoutPage(designer), DetailSmartPanel.DetailSmartPanelLayoutPageTitle, DetailSmartPanel.DetailSmartPanelLayoutTitle, DetailSmartPanel.Layout_16));
      return wiz;
    }
    #region Common
    private class DetailPageBase : ReportSectionPageBase
    {
      /// <summary>
      /// The short form always asks for the explorer's current node to be set to the designer
      /// element.
      /// </summary>
      protected DetailPageBase(ReportSectionDesigner designer)
        : this(designer, true)
      {
      }

      protected DetailPageBase(ReportSectionDesigner designer, bool setExplorerCurrentNodeToDesignerElement)
        : base(designer, setExplorerCurrentNodeToDesignerElement)
      {
      }
    }
    #endregion Common

    private sealed class GeneralPage : DetailPageBase
    {
      public GeneralPage(ReportSectionDesigner designer)
        : base(designer)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // Binds to Section, the section behind the designer, and passes false as the editor's
          // last argument.
          Controls.Add(new NameVisibilityTagEnabledEditor(ServiceProvider, Section, false));
        }
      }

      public override Guid UserContext { get { return SmartPanelContexts.SRDetailSPGeneralContext; } }
    }

    private sealed class AppearancePage : DetailPageBase
    {
      public AppearancePage(ReportSectionDesigner designer)
        : base(designer)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // The detail section's BackColor is the only setting on this page.
          Controls.Add(new TypedValueEditor(
            ServiceProvider,
            DesignerLayout.LabelAbove,
            CommonSmartPanel.SectionBasedBackgroundColorLabel,
            Section,
            "BackColor"
            ));
        }
      }

      public override Guid UserContext { get { return SmartPanelContexts.SRDetailSPAppearanceContext; } }
    }

    private sealed class LayoutPage : DetailPageBase
    {
      public LayoutPage(ReportSectionDesigner designer)
        : base(designer)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          // Three columns for the three column settings added below: count, spacing and direction.
          SmartPanelControlWithColumn columnsContainer = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
          columnsContainer.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.LabelAbove, DetailSmartPanel.ColumnCount, Section, "ColumnCount"));
          columnsContainer.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.LabelAbove, DetailSmartPanel.ColumnSpacing, Section, "ColumnSpacing"));
          columnsContainer.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.LabelAbove, DetailSmartPanel.ColumnDirection, Section, "ColumnDirection"));
          Controls.Add(columnsContainer);

          // Two columns hold NewPage and NewColumn side by side.
          SmartPanelControlWithColumn newPages = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
          newPages.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
          newPages.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.LabelAbove, DetailSmartPanel.NewColumn, Section, "NewColumn"));
          Controls.Add(newPages);

          SmartPanelControlWithColumn keeps = new SmartPanelControlWithColumn(ServiceProvider, Section, 2);
          // KeepTogether and RepeatToFill use the NoLabel layout; the resource text is still
          // passed to each editor.
          keeps.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.NoLabel, CommonSmartPanel.SectionKeepTogether, Section, "KeepTogether"));
          keeps.Controls.Add(new TypedValueEditor(ServiceProvider, DesignerLayout.NoLabel, DetailSmartPanel.RepeatToFill, Section, "RepeatToFill"));
          Controls.Add(keeps);

          // Added last, below the three rows, with the SectionHeight text passed to the editor.
          Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, DetailSmartPanel.SectionHeight));
        }
      }

      /// <summary>
      /// Each detail page returns its own context GUID from SmartPanelContexts.
      /// </summary>
      public override Guid UserContext { get { return SmartPanelContexts.SRDetailSPLayoutContext; } }
    }
  }
}
