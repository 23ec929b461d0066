/*
 * A base panel that owns one view model at a time. Setting ViewModel clears the current bindings,
 * stores the new value, then lets the derived class bind it through OnSetViewModel.
 */
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract partial class ViewModelHostBase<TViewModel> : BindingPanel where TViewModel : ActiveModel
	{
		private TViewModel _viewModel;

		protected ViewModelHostBase(ControlFactory ui) : base(ui)
		{
		}

		protected abstract void OnSetViewModel(TViewModel viewModel);

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TViewModel ViewModel
		{
			get
			{
				return this._viewModel;
			}
			set
			{
				// The object casts force a reference comparison, ignoring any == operator on the
				// view model type, so assigning the same instance again does nothing.
				if ((object)this._viewModel == (object)value)
				{
					return;
				}

				// Bindings to the old model are cleared before the swap; a null value is stored
				// and passed on as well.
				this.ClearBindings();
				this._viewModel = value;
				this.OnSetViewModel(_viewModel);
			}
		}
	}
}
