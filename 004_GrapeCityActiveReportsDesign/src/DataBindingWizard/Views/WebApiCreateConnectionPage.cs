/*
 * Builds the wizard page where a Web API data source is set up: a URL box, a GET/POST choice, a
 * request body box and a button that opens the HTTP headers dialog. The constructor lays out the
 * controls first and then binds them to the WebApiConnectionViewModel, which holds the URL, body,
 * method and header list. Both insert-parameter links pass the view model's parameter command the
 * caret position of their text box and the field it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	internal class WebApiCreateConnectionPage : DataWizardPanel
	{
		private TextBox _urlTextBox;
		private TextBox _bodyTextBox;
		private Button _httpHeadersbtn;
		private RadioButton _getRadioButton;
		private RadioButton _postRadioButton;
		private LinkLabel _urlParamLinkLabel;
		private LinkLabel _bodyParamLinkLabel;
		private readonly WebApiConnectionViewModel _viewModel;
		/// <summary>
		/// The controls must exist before BindToModel runs, because every binding captures the text
		/// boxes, radio buttons and links that InitializeComponent creates.
		/// </summary>
		public WebApiCreateConnectionPage(WebApiConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// The request body box and its parameter link are enabled only while Method is Post. Each
		/// radio button shows as checked when Method equals its own value.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			AddBindings(this.Bind(_viewModel, m => m.Method, (model, method) => _bodyTextBox.Enabled = method == HttpMethod.Post),
				_viewModel.TwoWayBind(_urlTextBox, m => m.Url, (t, v) => t.Url = v, new TextBoxAdapter(_urlTextBox)),
				_viewModel.TwoWayBind(_bodyTextBox, m => m.RequestBody, (t, v) => t.RequestBody = v, new TextBoxAdapter(_bodyTextBox)),
				_viewModel.TwoWayBind(_getRadioButton, m => m.Method, (t, v) => { t.Method = HttpMethod.Get; }, new RadioConditionAdapter<HttpMethod>(_getRadioButton, (value) => _viewModel.Method == HttpMethod.Get, (value) => value == false ? HttpMethod.Post : HttpMethod.Get)),
				_viewModel.TwoWayBind(_postRadioButton, m => m.Method, (t, v) => { t.Method = HttpMethod.Post; }, new RadioConditionAdapter<HttpMethod>(_postRadioButton, (value) => _viewModel.Method == HttpMethod.Post, (value) => value == false ? HttpMethod.Get : HttpMethod.Post)),
				_urlParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new WebApiOptions(_urlTextBox.SelectionStart, WebApiProperties.Url)),
				_bodyParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new WebApiOptions(_bodyTextBox.SelectionStart, WebApiProperties.RequestBody)),
				this.Bind(_viewModel, m => m.Method,
					(model, method) => _bodyParamLinkLabel.Enabled = method == HttpMethod.Post));
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			//
			// _url
			//
			_urlParamLinkLabel = DataWizardUiFactory.Link(
				DataBindingWizardResources.InsertParameter,
				l =>
				{
					l.TabIndex = 1;
				});
			var tlpUrl = DataWizardUiFactory.TableLayoutEditors(new ColumnStyle[] { DataWizardUiFactory.Column(125 - ViewSettings.GroupPaddings.Left), DataWizardUiFactory.ColumnFill(), DataWizardUiFactory.ColumnAuto() },
				new Control[]
				{
					DataWizardUiFactory.Label (DataBindingWizardResources.UrlCaption),
					_urlTextBox = DataWizardUiFactory.FocusedTextBox(t =>
					{
						t.TabIndex = 0;
					}),
					_urlParamLinkLabel
				});
			//
			// _getRadioButton
			//
			_getRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.GetMethod);
			_getRadioButton.Dock = DockStyle.Left;
			_getRadioButton.Checked = true;
			_getRadioButton.TabIndex = 3;
			//
			// _postRadioButton
			//
			_postRadioButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.PostMethod);
			_postRadioButton.Dock = DockStyle.Left;
			_postRadioButton.Checked = false;
			_postRadioButton.TabIndex = 5;
			var lblBody = DataWizardUiFactory.Label(DataBindingWizardResources.HttpRequestBody);
			_bodyTextBox = DataWizardUiFactory.TextBox(x =>
			{
				x.AcceptsReturn = true;
				x.Multiline = true;
				x.TabIndex = 6;
				x.WordWrap = true;
			}, true);
			_bodyParamLinkLabel = DataWizardUiFactory.Link(
				DataBindingWizardResources.InsertParameter,
				x =>
				{
					x.TabIndex = 7;
				});
			var tlpMethod = DataWizardUiFactory.TableLayoutEditors(new ColumnStyle[] { DataWizardUiFactory.Column(125 - ViewSettings.GroupPaddings.Left), DataWizardUiFactory.ColumnFill(), DataWizardUiFactory.ColumnAuto() },
					new Control[]
					{
						_getRadioButton,
						_postRadioButton,
					},
					new Control[]
					{
						lblBody,
						_bodyTextBox,
						_bodyParamLinkLabel,
					});
			tlpMethod.RowStyles.Add(new RowStyle(SizeType.Absolute, 180F));
			tlpMethod.SetRowSpan(_bodyTextBox, 2);
			//
			// _httpHeadersbtn
			//
			_httpHeadersbtn = DataWizardUiFactory.WideButton(DataBindingWizardResources.HttpHeaders);
			_httpHeadersbtn.Click += HttpHeadersbtn_Click;
			_httpHeadersbtn.TabIndex = 8;
			var methodGroup = DataWizardUiFactory.Group(DataBindingWizardResources.HttpMethod, tlpMethod);
			var panel = DataWizardUiFactory.VStack(
				DataWizardUiFactory.Header(DataBindingWizardResources.WebApiConnectionTitle),
				DataWizardUiFactory.Group(DataBindingWizardResources.GeneralGroupTitle, tlpUrl),
				methodGroup,
				_httpHeadersbtn);
			Controls.Add(panel);
			ResumeLayout(true);
		}

		private void HttpHeadersbtn_Click(object sender, System.EventArgs e)
		{
			// Each header's Name and Value are copied before the dialog opens, because the dialog
			// is given the live view model. A result other than OK swaps in a new collection built
			// from these copies.
			List<HttpHeaderViewModel> clone = new List<HttpHeaderViewModel>();

			foreach (var originHeader in _viewModel.HttpHeaders)
			{
				clone.Add(new HttpHeaderViewModel { Value = originHeader.Value, Name = originHeader.Name });
			}
			var form = new HttpHeadersForm(_viewModel);
			form.StartPosition = FormStartPosition.CenterParent;
			var result = form.ShowDialog(this);
			if (result != DialogResult.OK)
				_viewModel.HttpHeaders = new ObservableCollection<HttpHeaderViewModel>(clone);
		}
	}
}
