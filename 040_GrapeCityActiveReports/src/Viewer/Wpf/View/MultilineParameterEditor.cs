using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// User control using a TextBox allowing input of multiple lines
    /// </summary>
    [DesignTimeVisible(false)]
    public class MultilineParameterEditor : Control
    {
        /// <summary>
        /// Initializes a new instance of the MultilineParameterEditor class.
        /// </summary>
        public MultilineParameterEditor()
        {
            // Only a style key is set; the multi-line text box comes entirely from the default
            // template.
            DefaultStyleKey = typeof(MultilineParameterEditor);
        }
    }
}
