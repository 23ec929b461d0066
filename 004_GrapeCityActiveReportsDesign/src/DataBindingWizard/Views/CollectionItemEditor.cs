/*
 * Serves as the base for editors that show one ActiveModel item at a time. Assigning ViewModel
 * ignores the same instance. Otherwise it clears the previous bindings, stores the new value (null
 * included) and calls OnSetViewModel, where the subclass binds to it.
 */
using GrapeCity.ActiveReports.Design;
using GrapeCity.Viewer.Common.Model;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal abstract class CollectionItemEditor<TViewModel> : DataWizardPanel where TViewModel : ActiveModel
	{
		private TViewModel _viewModel;

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public TViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				if (_viewModel == value)
				{
					return;
				}

				ClearBindings();
				_viewModel = value;
				OnSetViewModel(_viewModel);

			}
		}

		protected abstract void OnSetViewModel(TViewModel viewModel);

		protected CollectionItemEditor(DataWizardUiFactory ui) : base(ui)
		{
		}
	}
}
