/*
 * A base panel that holds one view model. Assigning the same instance does nothing. Otherwise the
 * existing bindings are cleared first, then the new model (which may be null) is stored and passed
 * to OnSetViewModel.
 */
using GrapeCity.Viewer.Common.Model;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal abstract class ViewBase<TModel> : PanelBase where TModel : ActiveModel
  {
    private TModel _viewModel;

    protected ViewBase(ControlFactory ui)
      : base(ui)
    {
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TModel ViewModel
    {
      get
      {
        return this._viewModel;
      }
      set
      {
        if ((object) this._viewModel == (object) value)
          return;
        this.ClearBindings();
        this._viewModel = value;
        this.OnSetViewModel(this._viewModel);
      }
    }

    protected abstract void OnSetViewModel(TModel model);
  }
}
