/*
 * A tab control whose tab header can be hidden. TabAppearance adds a None value that draws like
 * Normal; while None is set outside design mode, the window procedure keeps the header out of the
 * page area adjustment. AddTabPage wraps the given controls in a DesignerActionContainer that
 * fills a new page, and GetDesiredSize asks those containers for the height.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    /// <summary>
    /// MS TabControl has no ability to hide the tab header
    /// </summary>
    internal class TabControlEx : TabControl, ILayoutElement
    {
        private const int TCM_ADJUSTRECT = 0x1328;

        private readonly IServiceProvider _serviceProvider;
        private TabAppearanceEx _tabAppearance;

        public TabControlEx(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public TabAppearanceEx TabAppearance
        {
            get => _tabAppearance;
            set
            {
                _tabAppearance = value;
                // None uses the Normal appearance and differs only in WndProc; a value outside the
                // enumeration throws InvalidOperationException.
                switch (value)
                {
                    case TabAppearanceEx.Normal:
                    case TabAppearanceEx.None:
                        Appearance = System.Windows.Forms.TabAppearance.Normal;
                        break;
                    case TabAppearanceEx.Buttons:
                        Appearance = System.Windows.Forms.TabAppearance.Buttons;
                        break;
                    case TabAppearanceEx.FlatButtons:
                        Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == TCM_ADJUSTRECT)
            {
                // Answering the rectangle adjustment message without the base handling keeps the
                // page area from being shrunk for the header, so the pages cover it. In the
                // designer the base handling runs and the header still shows.
                if (!DesignMode && _tabAppearance == TabAppearanceEx.None)
                {
                    m.Result = (IntPtr)1;
                    return; // do nothing here - hide the tab header
                }
            }
            base.WndProc(ref m);
        }

        public virtual Size GetDesiredSize(Size availableSize)
        {
            // Keeps the available width and takes the height of the tallest container. This needs
            // at least one page, with a DesignerActionContainer on each, as AddTabPage builds
            // them; Max and First throw otherwise.
            int maxTabHeaderHeight = TabPages.OfType<TabPage>().Max(
                tp => tp.Controls.OfType<DesignerActionContainer>().First().GetDesiredSize(availableSize).Height);
            var size = availableSize;
            size.Height = maxTabHeaderHeight;
            return size;
        }

        public TabPage AddTabPage(string text, params Control[] controls)
        {
            var tabPage = new TabPage(text);
            var designerActionContainer = new DesignerActionContainer(_serviceProvider) { Dock = DockStyle.Fill };
            foreach (var control in controls)
                designerActionContainer.Controls.Add(control);
            tabPage.Controls.Add(designerActionContainer);
            TabPages.Add(tabPage);
            return tabPage;
        }
    }
}
