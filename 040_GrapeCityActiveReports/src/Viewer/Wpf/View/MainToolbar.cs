/*
 * Keeps the toolbar's page-number text box in step with a ToolbarViewModel taken from the
 * DataContext. Each DataContext change disposes the old subscriptions and, for a ToolbarViewModel,
 * listens for focus requests, page or count changes and paged-scrolling changes. The text box
 * found in OnApplyTemplate is focused and selected on request, reloads its bound text when it
 * loses focus or the page changes, and turns the mouse wheel into next and previous page commands.
 * The zoom combo box is disabled while paged scrolling is on, and Dispose releases the
 * subscriptions and the buttons' command adapter events.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.ActiveReports.Converters;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;

using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace GrapeCity.ActiveReports.Viewer.Wpf.View
{
    /// <summary>
    /// Toolbar control of paged report viewer. This toolbar controls viewing parameters, just like ViewModel.
    /// </summary>
    [TemplatePart(Name = CurPageTextArea, Type = typeof(TextBox)), TemplatePart(Name = ZoomComboBox, Type = typeof(ZoomComboBox))]
    [DesignTimeVisible(false)]

    public class MainToolbar : Control, System.IDisposable
    {
        /// <summary>
        /// Names of template parts looked up in OnApplyTemplate and in the IsPagedScrolling
        /// handler; they must match element names in the control template.
        /// </summary>
        private const string CurPageTextArea = "CurPageTextArea";
        private const string ZoomComboBox = "ZoomComboBox";
        /// <summary>
        /// Cached in OnApplyTemplate and null until a template is applied, which the view-model
        /// handlers check before touching it.
        /// </summary>
        private TextBox _curPage;

        /// <summary>
        /// Initializes a new instance of the MainToolbar class.
        /// </summary>
        public MainToolbar()
        {
            DefaultStyleKey = typeof(MainToolbar);
            // In the designer no DataContext handler is attached, so no view model is ever picked
            // up.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Clear resources.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
            // Walks this control and all its visual descendants; only buttons whose Command is a
            // CommandAdapter are unsubscribed, and the rest are skipped.
            foreach (var button in this.GetAllVisualChildrenAndSelf<ButtonBase>())
                ((button.Command as CommandAdapter))?.UnSubscribeEvents();
        }

        /// <summary>
        /// Called when a System.Windows.Controls.Control.Template is applied to this
        /// instance of the System.Windows.Controls.Control class.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must provide a TextBox with this name, because the three event hookups
            // below dereference it.
            _curPage = GetTemplateChild(CurPageTextArea) as TextBox;
            _curPage.LostFocus += OnCurPageLostFocus;
            _curPage.LostKeyboardFocus += OnCurLostKeyboardFocus;
            _curPage.MouseWheel += OnCurMouseWheel;
            // Applies a focus request that arrived before the template existed.
            if (_viewModel != null && _viewModel.PageNumberHasFocus)
            {
                _curPage.Focus();
                _curPage.SelectAll();
            }
        }
        
        /// <summary>
        /// Reloads the bound page text, which drops any typed but uncommitted value, then clears
        /// the view model's focus flag.
        /// </summary>
        private void OnCurPageLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            UpdateText();
            _viewModel.PageNumberHasFocus = false;
        }

        private void OnCurLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs keyboardFocusChangedEventArgs)
        {
            UpdateText();
            _viewModel.PageNumberHasFocus = false;
        }

        void OnCurMouseWheel(object sender, MouseWheelEventArgs args)
        {
            // A negative Delta, usually a wheel turned toward the user, moves forward a page; a
            // Delta of zero or more moves back. Each command runs only if CanExecute allows it.
            if (args.Delta < 0)
            {
                if (_viewModel.GoNextPage.CanExecute(null))
                    _viewModel.GoNextPage.Execute(null);
            }
            else
            {
                if (_viewModel.GoPreviousPage.CanExecute(null))
                    _viewModel.GoPreviousPage.Execute(null);
            }
        }
        
        private void UpdateText()
        {
            if (_curPage == null)
                return;
            // UpdateTarget copies the source value into Text and overwrites whatever is currently
            // shown.
            var textBindingExpression = _curPage.GetBindingExpression(TextBox.TextProperty);
            if (textBindingExpression != null)
                textBindingExpression.UpdateTarget();
        }

        private ToolbarViewModel _viewModel;
        private DisposablesCollection _disposables = new DisposablesCollection();
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A DataContext of another type also drops the old subscriptions and clears the
            // cached view model.
            _viewModel = DataContext as ToolbarViewModel;
            // Old subscriptions are released before the null check, so a null DataContext still
            // stops notifications from the previous view model.
            _disposables.Dispose();
            _disposables = new DisposablesCollection();
            if (_viewModel == null)
                return;

            // Only a change to true acts, and only once the template's text box exists.
            _disposables.Add(_viewModel.Listen(m => m.PageNumberHasFocus, () =>
            {
                if (_curPage != null)
                {
                    if (_viewModel.PageNumberHasFocus)
                    {
                        _curPage.Focus();
                        _curPage.SelectAll();
                    }
                }
            }));

            // A new page or page count reloads the text, so an edit in progress is replaced by the
            // current page.
            _disposables.Add(_viewModel.Listen(m => m.CurrentPageAndCount, UpdateText));

            _disposables.Add(_viewModel.Listen(m => m.IsPagedScrolling, () =>
            {
                // Looked up on every change rather than cached; if the template has no such part,
                // the change is ignored.
                var viewSelectorControl = GetTemplateChild(ZoomComboBox) as ZoomComboBox;
                if(viewSelectorControl != null)
                    viewSelectorControl.IsEnabled = !_viewModel.IsPagedScrolling;
            }));
        }
    }
}
