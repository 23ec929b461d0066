/*
 * Serves as the base for editors bound to one model. Assigning a different ViewModel clears the
 * current bindings and then calls OnSetViewModel so the subclass can bind the new model. Assigning
 * the same reference does nothing.
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class ViewModelEditorBase<T0> : BindableControl where T0 : ActiveModel
	{
		private T0 _viewModel;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public T0 ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				if (_viewModel == value)
					return;
				ClearBindings();
				_viewModel = value;
				OnSetViewModel(_viewModel);
			}
		}

		protected ViewModelEditorBase(DesignControlFactory ui) : base(ui)
		{
		}

		/// <summary>
		/// Runs after the field is updated, and may receive null.
		/// </summary>
		protected abstract void OnSetViewModel(T0 viewModel);
	}
}
