using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class ExplorerView : UserControl, IObservableColorableControl, IColorableControl, IIconicControl
    {
    }
}
