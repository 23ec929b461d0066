/*
 * A user control whose DialogContent dependency property, null by default, carries arbitrary
 * content for the XAML to present as the popup body. Shared styles are applied to its resources
 * after the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.ActiveReports.SetupWizard.Controls
{
    public partial class PopupDialog : UserControl
    {
        public PopupDialog()
        {
            InitializeComponent();
            Resources.ApplyStyle();
        }

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register("DialogContent", typeof(object), typeof(PopupDialog),
                new PropertyMetadata(null));

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }
    }
}
