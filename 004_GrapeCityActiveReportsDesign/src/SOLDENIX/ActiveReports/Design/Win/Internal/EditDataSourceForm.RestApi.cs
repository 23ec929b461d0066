/*
 * WebApiRequestPage edits a REST request on an HttpHeadersViewModel. The URL and body text boxes
 * are two-way bound to the model, and the GET/POST radio buttons set Method. The body box and the
 * body parameter link are enabled only for POST. The link labels send SelectParameterCommand the
 * caret position of their text box. The headers dialog edits the model directly, and a snapshot of
 * the headers is restored if the dialog is not confirmed.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class WebApiRequestPage : BindingPanelBase
	{
		/// <summary>
		/// _viewModel must be assigned and the controls created before BindToModel runs, because
		/// the bindings read both.
		/// </summary>
		public WebApiRequestPage(HttpHeadersViewModel viewModel, BindingContext context) : base(context)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		public void BindToModel()
		{
			// BindToModel is public, so it clears earlier bindings before adding this set again.
			ClearBindings();
			AddBindings(
				this.Bind(_viewModel,
					m => m.Method,
					(WebApiRequestPage _, HttpMethod v) =>
					{
						// With GET the body keeps its model value but cannot be edited.
						_bodyTextBox.Enabled = v == HttpMethod.Post;
					}),
				_viewModel.TwoWayBind(_urlTextBox, m => m.Url, (m, s) => m.Url = s,
					new TextBoxAdapter(_urlTextBox, true)),
				_viewModel.TwoWayBind(_bodyTextBox, m => m.RequestBody, (m, s) => m.RequestBody = s,
					new TextBoxAdapter(_bodyTextBox, true)),
				_viewModel.TwoWayBind(_getRadioButton, m => m.Method, (m, s) => { m.Method = HttpMethod.Get; },
					new RadioConditionAdapter<HttpMethod>(_getRadioButton, m => _viewModel.Method == HttpMethod.Get, v => v ? HttpMethod.Get : HttpMethod.Post)),
				_viewModel.TwoWayBind(_postRadioButton, m => m.Method, (m, s) => { m.Method = HttpMethod.Post; },
					new RadioConditionAdapter<HttpMethod>(_postRadioButton, m => _viewModel.Method == HttpMethod.Post, v => v ? HttpMethod.Post : HttpMethod.Get)),

				_urlParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new ParameterLink(_urlTextBox.SelectionStart, WebApiProperties.Url)),

				_bodyParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new ParameterLink(_bodyTextBox.SelectionStart, WebApiProperties.RequestBody)),

				this.Bind(_viewModel,
					m => m.Method,
					(WebApiRequestPage _, HttpMethod v) =>
					{
						_bodyParamLinkLabel.Enabled = v == HttpMethod.Post;
					})

				);
		}

		void HttpHeadersbtn_Click(object? sender, EventArgs e)
		{
			// The headers are copied into new objects because the dialog edits the items in
			// _viewModel in place.
			var cloned = new System.Collections.Generic.List<HttpHeader>();

			foreach (var httpHeader in _viewModel.HttpHeaders)
				cloned.Add(new HttpHeader { Value = httpHeader.Value, Name = httpHeader.Name });

			using (var form = new HttpHeadersForm(_viewModel, Ui))
			{
				form.StartPosition = FormStartPosition.CenterParent;
				// Any result other than OK, including closing the dialog, replaces the collection
				// with the copies.
				if (form.ShowDialog(this) != DialogResult.OK)
				{
					_viewModel.HttpHeaders = new System.Collections.ObjectModel.ObservableCollection<HttpHeader>(cloned);
				}
			}
		}
	}
}
