/*
 * Shows the result of an operation held in DataContext as a ProductState, and switches between a
 * success tip and a warning tip.
 */
using System.Windows.Controls;

namespace SyneNor.UI
{
    public partial class OperationResultPage : UserControl
    {
        public OperationResultPage()
        {
            InitializeComponent();
        }

        internal ProductState? Result
        {
            get { return DataContext as ProductState; }
            set 
            { 
                DataContext = value;
                RefreshVisibility();
            }
        }

        internal void RefreshVisibility()
        {
            var result = Result;
            // Only a result with StatusCode.None changes the tips and text; null or failed results
            // leave the page as it was.
            if (result == null || result.Level != StatusCode.None)
            {
                return;
            }

            SuccessTip.Visibility = System.Windows.Visibility.Hidden;
            WarningTip.Visibility = System.Windows.Visibility.Hidden;
            OperationResultText.Text = StringResources.GetString("Output_ActivateSuccess");
            // The Bit4 channel flag picks the warning tip over the success tip, and exactly one
            // tip is shown.
            if ((result.Channel & FeatureFlags.Bit4) != 0)
            {
                WarningTip.Visibility = System.Windows.Visibility.Visible;
                SuccessTip.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                SuccessTip.Visibility = System.Windows.Visibility.Visible;
                WarningTip.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
