/*
 * A control whose only behavior is setting DefaultStyleKey to its own type, so its look comes
 * entirely from the matching theme style.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    [DesignTimeVisible(false)]
    public class BooleanParameterEditor : Control
    {
        public BooleanParameterEditor()
        {
            DefaultStyleKey = typeof(BooleanParameterEditor);
        }
    }
}
