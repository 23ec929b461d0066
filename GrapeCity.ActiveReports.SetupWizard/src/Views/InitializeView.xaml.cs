/*
 * Code-behind for the initialization view: it loads the XAML content, then passes the view's
 * resource dictionary to StyleExtension.ApplyStyle.
 */
using GrapeCity.ActiveReports.SetupWizard.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.SetupWizard.Views
{
    /// <summary>
    /// Interaction logic for InitializeView.xaml
    /// </summary>
    public partial class InitializeView : UserControl
    {
        public InitializeView()
        {
            InitializeComponent();
            StyleExtension.ApplyStyle(Resources);
        }
    }
}
