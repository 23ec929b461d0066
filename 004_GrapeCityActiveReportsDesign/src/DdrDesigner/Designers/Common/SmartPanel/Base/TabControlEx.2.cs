/*
 * A tab control whose pages each host one DesignerActionContainer built by AddTabPage.
 * GetDesiredSize reports the tallest container's desired height, so the control can be sized to
 * its largest page. An extra appearance value, None, maps to the Normal appearance. At run time
 * with None set, one window message is answered directly instead of by the base control.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal partial class TabControlEx : TabControl, ILayoutElement
    {
      public TabControlEx(global::System.IServiceProvider serviceProvider) {
          this._serviceProvider = serviceProvider;
      }

        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public TabAppearanceEx TabAppearance {
            get { return this._tabAppearance; }
            // The extended value is stored so WndProc can check for None, and it is mapped onto
            // the base Appearance. A value outside the four cases throws
            // SwitchExpressionException.
            set {
                this._tabAppearance = value;
                Appearance = value switch
                {
                    TabAppearanceEx.Normal => System.Windows.Forms.TabAppearance.Normal,
                    TabAppearanceEx.Buttons => System.Windows.Forms.TabAppearance.Buttons,
                    TabAppearanceEx.FlatButtons => System.Windows.Forms.TabAppearance.FlatButtons,
                    TabAppearanceEx.None => System.Windows.Forms.TabAppearance.Normal,
                    _ => throw new SwitchExpressionException(value),
                };
            }
        }

        protected override void WndProc(ref Message m)
        {
            // This applies only outside design mode with None set. In that case this message gets
            // result 1 and skips the base handling, and every other message goes to the base
            // control.
            if (m.Msg == 0x1328)
            {
                if (!base.DesignMode)
                {
                    if (this._tabAppearance == TabAppearanceEx.None)
                    {
                        m.Result = new IntPtr(1);
                        return;
                    }
                }
            }

            base.WndProc(ref m);
        }

        public virtual Size GetDesiredSize(Size availableSize)
        {
            // The height is the maximum over pages of the first container's desired height, and
            // the available width is kept. For example, containers wanting 120 and 80 give 120. A
            // page without a container, or a control with no pages, throws
            // InvalidOperationException.
            var height = this.TabPages.OfType<TabPage>().Max((TabPage c) => c.Controls.OfType<DesignerActionContainer>().First().GetDesiredSize(availableSize).Height);
            return availableSize with {Height = height};
        }

        public TabPage AddTabPage(string title, params Control[] elements)
        {
            TabPage page = new TabPage(title);
            // The container fills the page and receives the elements in the order given. The page
            // is returned so the caller can adjust it further.
            DesignerActionContainer container = new DesignerActionContainer(this._serviceProvider) {Dock = DockStyle.Fill};
            foreach (var element in elements)
            {
                container.Controls.Add(element);
            }

            page.Controls.Add(container);
            this.TabPages.Add(page);
            return page;
        }
    }
}
