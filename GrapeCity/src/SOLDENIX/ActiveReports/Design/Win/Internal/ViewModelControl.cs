/*
 * Abstract panel that holds one view model. Assigning a different instance disposes the bindings
 * made for the old model, then calls OnSetViewModel so the subclass can bind the new one.
 */
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Design.Win;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract class ViewModelControl<T> : BindingPanelBase where T : ActiveModel
    {
        private T _viewModel;
        public T ViewModel
        {
            get => _viewModel;
            set
            {
                // Assigning the same instance does nothing, so existing bindings are not rebuilt.
                if (ReferenceEquals(_viewModel, value)) return;
                ClearBindings();
                _viewModel = value;
                OnSetViewModel(_viewModel);
            }
        }

        protected ViewModelControl(ControlFactory ui) : base(ui)
        {
        }

        /// <summary>
        /// Also called with null, for example when CollectionEditorPanel has no selected item.
        /// Bindings added here are cleared on the next change.
        /// </summary>
        protected abstract void OnSetViewModel(T value);
    }
}
