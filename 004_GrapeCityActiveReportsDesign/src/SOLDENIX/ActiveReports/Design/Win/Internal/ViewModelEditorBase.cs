/*
 * Abstract panel for editing a single ActiveModel. Assigning a different ViewModel clears the
 * existing bindings, stores the new model, which may be null, and calls OnSetViewModel so
 * subclasses can bind to it.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal abstract partial class ViewModelEditorBase<T> : BindingPanelBase
        where T : ActiveModel
    {
        protected ViewModelEditorBase(BindingContext ui)
            : base(ui)
        {
        }
        /// <remarks> ViewModel can be null </remarks>
        public T ViewModel
        {
            get => _viewModel;
            set
            {
                // Assigning the same instance returns early, which avoids tearing the bindings
                // down and rebuilding them.
                if (_viewModel == value)
                    return;
                ClearBindings();
                _viewModel = value;
                OnSetViewModel(_viewModel);
            }
        }
    }
}
