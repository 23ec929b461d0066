/*
 * A user control that only sets DefaultStyleKey to its own type, so its content comes from the
 * matching theme style.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [DesignTimeVisible(false)]
    public class ByValueFilter : UserControl
    {
        public ByValueFilter()
        {
            DefaultStyleKey = typeof(ByValueFilter);
        }
    }
}
