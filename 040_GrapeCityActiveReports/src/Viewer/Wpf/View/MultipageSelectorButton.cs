using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// Button with a dropdown box for selecting the display format of multiple pages.
    /// </summary>
    [DesignTimeVisible(false)]
    public class MultipageSelectorButton : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the MultipageSelectorButton class.
        /// </summary>
        public MultipageSelectorButton()
        {
            // Only the style key is set; the look comes from the template.
            DefaultStyleKey = typeof(MultipageSelectorButton);
        }

        /// <summary>
        /// Gets or sets the value that represents the style.
        /// </summary>
        public Style ButtonStyleKey
        {
            get { return (Style)GetValue(ButtonStyleKeyProperty); }
            set { SetValue(ButtonStyleKeyProperty, value); }
        }

        /// <exclude/>
        public static readonly DependencyProperty ButtonStyleKeyProperty =
            DependencyProperty.Register("ButtonStyleKey", typeof(Style), typeof(MultipageSelectorButton), new PropertyMetadata(null));

        /// <summary>
        /// Called when a System.Windows.Controls.Control.Template is applied to this instance of
        /// the System.Windows.Controls.Control class.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This template part is required: without it the button cannot report a choice, so
            // applying the template throws.
            var control = GetTemplateChild("MultipageSelectorControl") as GridSizeEditor;
            if(control == null)
                throw new System.Exception("GridSizeEditor control not found");
            control.Selected += (sender, args) =>
            {
                // The view model is read at selection time, so a DataContext change later is
                // picked up; without a toolbar model the choice is ignored.
                var viewModel = DataContext as ToolbarViewModel;
                // Choosing a grid always switches to paged view with the selected rows and
                // columns, e.g. 2 rows by 3 columns shows six pages.
                viewModel?.SetViewType.Execute(new ViewTypeParameters(ViewType.MultiPage, control.SelectedRowCount, control.SelectedColumnCount));
            };
        }
    }
}
