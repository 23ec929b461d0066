/*
 * A plain WinForms Panel that implements IPanelEx and is hidden from the toolbox.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    [ToolboxItem(false)]
    public class PanelEx : Panel, IPanelEx
    {
        public PanelEx()
        {
        }
    }
}
