/*
 * Code-behind for the main wizard window: after loading its XAML it puts the wizard styles in
 * place, and its left-button handler lets the user drag the window.
 */
using GrapeCity.ActiveReports.SetupWizard.Views;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.SetupWizard
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            this.Resources.ApplyStyle();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
