/*
 * A tab control whose pages each wrap their controls in a fill-docked DesignerActionContainer; its
 * desired height is that of the tallest page's container. An extra None appearance is shown as
 * Normal. At run time the control answers TCM_ADJUSTRECT itself instead of letting the native
 * control adjust the page rectangle.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class TabControlEx : TabControl, ILayoutElement
    {
        private readonly System.IServiceProvider _serviceProvider;
        private TabAppearanceEx _tabAppearance;

        public TabControlEx(System.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TabAppearanceEx TabAppearance
        {
            get => _tabAppearance;
            set
            {
                _tabAppearance = value;
                // Unlisted enum values throw InvalidOperationException after the field has already
                // been stored.
                switch (value)
                {
                    case TabAppearanceEx.Normal:
                        Appearance = System.Windows.Forms.TabAppearance.Normal;
                        break;
                    case TabAppearanceEx.Buttons:
                        Appearance = System.Windows.Forms.TabAppearance.Buttons;
                        break;
                    case TabAppearanceEx.FlatButtons:
                        Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
                        break;
                    case TabAppearanceEx.None:
                        //! Visual Studio Designer fails on unknown TabAppearance value. Using default value instead.
                        Appearance = System.Windows.Forms.TabAppearance.Normal;
                        break;
                    default:
                        throw new System.InvalidOperationException();
                }
            }
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            const int TCM_ADJUSTRECT = 0x1328;
            if (m.Msg == TCM_ADJUSTRECT)
            {
                // In design mode the message always reaches the native control, whatever the
                // appearance.
                if (!DesignMode)
                {
                    if (_tabAppearance == TabAppearanceEx.None)
                    {
                        // Returning 1 without calling the base skips the native rectangle
                        // adjustment for the tab strip.
                        m.Result = (System.IntPtr)1;
                        return;
                    }
                }
            }

            base.WndProc(ref m);
        }

        public virtual System.Drawing.Size GetDesiredSize(System.Drawing.Size availableSize)
        {
            // Needs at least one page, since Max throws on an empty sequence, and each page needs
            // a DesignerActionContainer, as AddTabPage creates. For pages measuring 80 and 120,
            // the result keeps the available width with height 120.
            int maxHeight = TabPages.OfType<TabPage>()
                .Max(x => x.Controls.OfType<DesignerActionContainer>().First().GetDesiredSize(availableSize).Height);
            return availableSize with { Height = maxHeight };
        }

        public TabPage AddTabPage(string title, params Control[] controls)
        {
            var page = new TabPage(title);

            // GetDesiredSize looks for this container on each page, so pages added by other means
            // must carry one too.
            var panel = new DesignerActionContainer(_serviceProvider)
            {
                Dock = DockStyle.Fill
            };
            foreach (var control in controls)
            {
                panel.Controls.Add(control);
            }

            page.Controls.Add(panel);
            TabPages.Add(page);

            return page;
        }
    }
}
