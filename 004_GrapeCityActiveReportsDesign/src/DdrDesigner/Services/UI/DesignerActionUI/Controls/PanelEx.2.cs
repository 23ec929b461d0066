/*
 * A Windows Forms panel that implements IPanelEx and is hidden from the toolbox and from editor
 * browsing.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PanelEx : Panel, IPanelEx
    {
    }
}
