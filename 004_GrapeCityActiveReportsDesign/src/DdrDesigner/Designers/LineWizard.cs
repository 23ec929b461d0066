/*
 * Builds the smart-panel wizard for a line report item as one wizard group with three steps:
 * general, visibility and navigation. Each step pairs a page with title strings and an icon from
 * the line resource class. Each page creates one editor from the page's service provider and
 * report item, and adds it while layout is suspended. Each page also returns its own fixed GUID as
 * its user context.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.Windows.Forms;

using ToolsEmbeddedResourceManager = GrapeCity.ActiveReports.Tools.EmbeddedResourceManager;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class LineWizard
    {
        /// <summary>
        /// A static constructor runs before the first instance is made or any static member is
        /// used, so InjectTo gets the line resource type before CreateHomePageWizard reads any of
        /// its strings or icons.
        /// </summary>
        static LineWizard()
        {
            ToolsEmbeddedResourceManager.InjectTo(typeof(Resources.SmartPanels.Line));
        }
        public LineWizard()
        {
        }

        public static IWizardNavigator CreateHomePageWizard(LineDesigner designer)
        {
            // The report item's site is the service provider handed to the group.
            IServiceProvider provider = designer.ReportItem.Site;
            WizardGroup group = new WizardGroup(null, null, provider);
            // Steps are added in this order, so General is first in the group's step list,
            // followed by Visibility and Navigation.
            group.Steps.Add(new WizardStep(group, new GeneralPage(designer), Resources.SmartPanels.Line.LineSmartPanelGeneralPageTitle, Resources.SmartPanels.Line.LineSmartPanelGeneralTitle, Resources.SmartPanels.Line.LineGeneral_16));
            group.Steps.Add(new WizardStep(group, new VisibilityPage(designer), Resources.SmartPanels.Line.LineSmartPanelVisibilityPageTitle, Resources.SmartPanels.Line.LineSmartPanelVisibilityTitle, Resources.SmartPanels.Line.Visibility_16));
            group.Steps.Add(new WizardStep(group, new NavigationPage(designer), Resources.SmartPanels.Line.LineSmartPanelNavigationPageTitle, Resources.SmartPanels.Line.LineSmartPanelNavigationTitle, Resources.SmartPanels.Line.Navigation_16));
            // The concrete WizardGroup is returned only through its IWizardNavigator interface.
            return group;
        }

        /// <summary>
        /// Restricts the designer to LineDesigner; the two-argument constructor passes true for
        /// useStackLayoutManager.
        /// </summary>
        private class LinePageBase : ReportItemPageBase
        {
            protected LinePageBase(LineDesigner designer, string panelName) : this(designer, true, panelName)
            {
            }

            protected LinePageBase(LineDesigner designer, bool useStackLayoutManager, string panelName) : base(designer, useStackLayoutManager, panelName)
            {
            }
        }
        private sealed class GeneralPage : LinePageBase
        {
            private readonly ReportItemNameEditor _reportItemNameRepeatWithEditor;

            public GeneralPage(LineDesigner designer)
                : base(designer, "General_Panel")
            {
                _reportItemNameRepeatWithEditor = new ReportItemNameEditor(ServiceProvider, ReportItem);
                // The editor is added inside this using block, so layout stays suspended while it
                // is added and the transaction ends when the block exits.
                using (new Controls.SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(_reportItemNameRepeatWithEditor);
                }
            }

            public override Guid UserContext => Win.Internal.SmartPanelContexts.LineSPGeneralContext;
        }
        private class VisibilityPage : LinePageBase
        {
            private VisibilityEditor _visibilityEditor;

            public VisibilityPage(LineDesigner designer)
                : base(designer, "Visibility_Panel")
            {
                // The editor edits a wrapper that pairs the item's Visibility value with the item
                // itself.
                _visibilityEditor = new VisibilityEditor(ServiceProvider, new Tools.VisibilityWrapper(this.ReportItem.Visibility, this.ReportItem));
                using (new Controls.SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(_visibilityEditor);
                }
            }

            public override Guid UserContext => Win.Internal.SmartPanelContexts.LineSPVisibilityContext;
        }
        /// <summary>
        /// Derives from ReportItemPageBase directly, so it accepts any ReportItemDesigner rather
        /// than only a LineDesigner.
        /// </summary>
        private class NavigationPage : ReportItemPageBase
        {
            private DocumentMapLabelAndBookmarkId _documentMapLabelAndBookmarkId;
            public NavigationPage(ReportItemDesigner designer) : base(designer, true, "Navigation_Panel")
            {
                _documentMapLabelAndBookmarkId = new DocumentMapLabelAndBookmarkId(this.ServiceProvider, this.ReportItem);
                using (new Controls.SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(_documentMapLabelAndBookmarkId);
                }
            }

            public override Guid UserContext => Win.Internal.SmartPanelContexts.LineSPNavigationContext;
        }
    }
}
