/*
 * Edits the settings of a web API request (URL, GET or POST method, request body and HTTP headers)
 * by binding panel controls to a WebApiViewModel. The constructor stores the view model, builds
 * the controls and then calls BindToModel, which links each control to a view-model property or to
 * SelectParameterCommand. The headers button opens a dialog that edits the view model's headers
 * directly, with a snapshot kept so a cancelled dialog can be undone.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ViewerInternal = GrapeCity.ActiveReports.Viewer.Common.Internal;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  partial class WebApiRequestEditor : BindingPanel
  {
    public WebApiRequestEditor(WebApiViewModel viewModel, ControlFactory style)
        : base(style)
    {
      // The view model is stored before InitializeComponent and BindToModel run, because the
      // bindings read both _viewModel and the controls that InitializeComponent creates.
      _viewModel = viewModel;
      InitializeComponent();
      BindToModel();
    }

    public void BindToModel()
    {
      // Clearing first means a repeated call replaces the bindings instead of adding a second set
      // to the same controls.
      ClearBindings();
      // Each radio button writes only its own method into Method, ignoring the passed value, and
      // is checked when Method equals that method. The body box and its parameter link are enabled
      // only for POST, so a GET request has no editable body. Each parameter link sends the caret
      // position of its text box with the target property; for example, a caret at 12 in the URL
      // box gives ParameterLink(12, Url).
      AddBindings(
        ViewerInternal.BindingExtensions.Bind(
            this,
            _viewModel,
            m => m.Method,
            (a, b) => _bodyTextBox.Enabled = b == HttpMethod.Post),
        ViewerInternal.BindingExtensions.TwoWayBind(
              _viewModel,
              _urlTextBox,
              m => m.Url,
              (Action<WebApiViewModel, string>)((a, b) => a.Url = b),
              new ViewerInternal.TextBoxAdapter(_urlTextBox, true)),
        ViewerInternal.BindingExtensions.TwoWayBind(
              _viewModel,
              _bodyTextBox,
              m => m.RequestBody,
              (Action<WebApiViewModel, string>)((a, b) => a.RequestBody = b),
              new ViewerInternal.TextBoxAdapter(_bodyTextBox, true)),
        ViewerInternal.BindingExtensions.TwoWayBind(
              _viewModel,
              _getRadioButton,
              m => m.Method,
              (Action<WebApiViewModel, HttpMethod>)((a, b) => a.Method = HttpMethod.Get),
              new ViewerInternal.RadioConditionAdapter<HttpMethod>(
                _getRadioButton,
                a => _viewModel.Method == HttpMethod.Get,
                (Func<bool, HttpMethod>)(a => !a ? HttpMethod.Post : HttpMethod.Get))),
            ViewerInternal.BindingExtensions.TwoWayBind(
                _viewModel,
                _postRadioButton,
                m => m.Method,
                (Action<WebApiViewModel, HttpMethod>)((a, b) => a.Method = HttpMethod.Post),
                new ViewerInternal.RadioConditionAdapter<HttpMethod>(
                  _postRadioButton,
                  a => _viewModel.Method == HttpMethod.Post,
                  (Func<bool, HttpMethod>)(a => !a ? HttpMethod.Get : HttpMethod.Post))),
            ViewerInternal.BindingExtensions.Bind(
              _urlParamLinkLabel,
              _viewModel.SelectParameterCommand,
              (Func<ParameterLink>)(
                () => new ParameterLink(_urlTextBox.SelectionStart, WebApiProperties.Url))),
            ViewerInternal.BindingExtensions.Bind(
              _bodyParamLinkLabel,
              _viewModel.SelectParameterCommand,
              (Func<ParameterLink>)(
                () => new ParameterLink(_bodyTextBox.SelectionStart, WebApiProperties.RequestBody))),
        ViewerInternal.BindingExtensions.Bind(
              this,
              _viewModel,
              m => m.Method,
              (a, b) => _bodyParamLinkLabel.Enabled = b == HttpMethod.Post)
        );
    }

    private void HttpHeadersbtn_Click(object sender, EventArgs e)
    {
      // Copies rather than references are taken, so edits the dialog makes to the existing header
      // objects do not reach the snapshot.
      List<HttpHeader> list = new List<HttpHeader>();

      foreach (HttpHeader httpHeader in _viewModel.HttpHeaders)
      {
        list.Add(new HttpHeader()
        {
          Value = httpHeader.Value,
          Name = httpHeader.Name
        });
      }
      // The dialog receives the view model itself, so its changes apply immediately.
      HttpHeadersForm headersForm = new HttpHeadersForm(_viewModel);
      headersForm.StartPosition = FormStartPosition.CenterParent;
      // Any result other than OK swaps in a fresh collection built from the snapshot, restoring
      // the headers as they were before the dialog opened.
      if (headersForm.ShowDialog(this) != DialogResult.OK)
        _viewModel.HttpHeaders = new ObservableCollection<HttpHeader>(list);
    }
  }
}
