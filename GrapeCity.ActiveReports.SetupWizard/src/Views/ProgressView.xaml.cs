/*
 * Code-behind for the progress view: it loads the XAML content, then passes the view's resource
 * dictionary to StyleExtension.ApplyStyle.
 */
using GrapeCity.ActiveReports.SetupWizard.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.SetupWizard.Views
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml
    /// </summary>
    public partial class ProgressView : UserControl
    {
        public ProgressView()
        {
            InitializeComponent();
            StyleExtension.ApplyStyle(Resources);
        }
    }
}
