/*
 * Follows the AnnotationLayerViewModel set as DataContext and moves its PropertyChanged
 * subscription whenever the context changes. On each context change, and whenever the view model
 * reports that Items changed, it clears the Canvas named "LayoutRoot" in its template. Nothing
 * here adds children back to that canvas.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    internal class AnnotationsLayerView : Control
    {
        public AnnotationsLayerView()
        {
            this.DefaultStyleKey = typeof(AnnotationsLayerView);
            DataContextChanged += AnnotationsLayerView_DataContextChanged;
        }

        private void AnnotationsLayerView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old view model stops a replaced view model from still
            // clearing this view.
            if (e.OldValue is AnnotationLayerViewModel oldViewModel)
            {
                oldViewModel.PropertyChanged -= OnViewModelOnPropertyChanged;
            }

            if (DataContext is AnnotationLayerViewModel viewModel)
            {
                viewModel.PropertyChanged += OnViewModelOnPropertyChanged;
            }

            AnnotationsChanged();
        }

        private void OnViewModelOnPropertyChanged(object? o, PropertyChangedEventArgs args)
        {
            // Changes to other view-model properties are ignored.
            if (args.PropertyName == nameof(AnnotationLayerViewModel.Items))
                AnnotationsChanged();
        }

        private void AnnotationsChanged()
        {
            // Before the template is applied, the canvas is not found and nothing is cleared.
            if (GetTemplateChild("LayoutRoot") is not Canvas layout)
                return;
            layout.Children.Clear();
        }
    }
}
