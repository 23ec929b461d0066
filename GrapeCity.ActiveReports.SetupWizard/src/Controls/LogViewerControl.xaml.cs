/*
 * Code-behind for a log viewer control. When its ViewModel dependency property is set to a
 * non-null value, that value becomes the control's DataContext, so the XAML bindings resolve
 * against that model. Shared styles are applied to its resources after InitializeComponent.
 */
using System.Windows;

namespace GrapeCity.ActiveReports.SetupWizard.Controls
{
    public partial class LogViewerControl
    {
        public LogViewerControl()
        {
            InitializeComponent();
            Resources.ApplyStyle();
        }

        public LogViewerViewModel ViewModel
        {
            get { return (LogViewerViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(LogViewerViewModel), typeof(LogViewerControl),
                new PropertyMetadata(OnViewModelChanged));

        private static void OnViewModelChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting ViewModel to null leaves the previous DataContext in place.
            if (d is LogViewerControl control && e.NewValue != null)
            {
                control.DataContext = e.NewValue;
            }
        }
    }
}
