/*
 * Builds the property pages for a formatted text report item. The pages are nested classes that
 * share one base, which passes the designer, a true flag and a panel style id to
 * ReportItemPageBase and reports a fixed user context. Each concrete page fills itself in its
 * constructor by adding one or two editor controls inside a SuspendLayoutTransaction scope. The
 * editors are built from the page's ServiceProvider and ReportItem, and the appearance page also
 * uses the designer's StyleDesigner. The pages keep no state of their own beyond what the base
 * exposes.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    internal static class FormattedTextWizard
    {
        private class FormattedTextPageBase : ReportItemPageBase
        {
            protected FormattedTextPageBase(ReportItemDesigner _designer, string styleId) : base(_designer, true, styleId)
            {
            }

            /// <summary>
            /// Every page derived from this base returns the same context Guid, so all five pages
            /// share one user context.
            /// </summary>
            public override Guid UserContext
            {
                get
                {
                    return SmartPanelContexts.FormattedTextSPContext;
                }
            }
        }

        private sealed class GeneralPage : FormattedTextPageBase
        {
            public GeneralPage(ReportItemDesigner _designer) : base(_designer, "General_Panel")
            {
                // The using block disposes the transaction right after the editor is added, so the
                // transaction covers only this Controls.Add call.
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, ReportItem));
                }

            }
        }

        private sealed class VisibilityPage : FormattedTextPageBase
        {
            public VisibilityPage(ReportItemDesigner _designer) : base(_designer, "Visibility_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The visibility editor gets a wrapper that pairs the item's Visibility with
                    // the item itself, not the bare Visibility value.
                    Controls.Add(new VisibilityEditor(ServiceProvider, new Tools.VisibilityWrapper(ReportItem.Visibility, ReportItem)));
                }
            }
        }

        private sealed class NavigationPage : FormattedTextPageBase
        {
            public NavigationPage(ReportItemDesigner _designer) : base(_designer, "Navigation_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new DocumentMapLabelAndBookmarkId(ServiceProvider, ReportItem));
                }
            }
        }

        private sealed class AppearancePage : FormattedTextPageBase
        {
            public AppearancePage(ReportItemDesigner _designer) : base(_designer, "Appearance_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Both style editors work through the same StyleDesigner and report item, and
                    // the background editor is added before the border editor.
                    Controls.Add(new StyleBackgroundEditor(ServiceProvider, _designer.StyleDesigner, _designer.ReportItem));
                    Controls.Add(new StyleBorderEditor(ServiceProvider, _designer.StyleDesigner, _designer.ReportItem));
                }

            }
        }

        private sealed class DataOutputPage : FormattedTextPageBase
        {
            public DataOutputPage(ReportItemDesigner _designer) : base(_designer, "DataOutput_Panel")
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    Controls.Add(new ElementNameAndOutputEditor(ServiceProvider, ReportItem, true, true));
                }
            }
        }
    }
}
