/*
 * A WinForms panel that edits a web API data source model: a URL, a GET/POST radio pair, a request
 * body and an HTTP headers dialog. The constructor builds the controls first and then calls
 * BindToModel, because the bindings refer to those controls. BindToModel clears earlier bindings,
 * so calling it again rebinds without stacking handlers. The body box and its parameter link are
 * enabled only while the method is Post.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class WebApiConnectionPanel : BindableControl
	{
		private TextBox _urlTextBox;
		private TextBox _bodyTextBox;
		private Button _httpHeadersbtn;
		private RadioButton _getRadioButton;
		private RadioButton _postRadioButton;
		private LinkLabel _urlParamLinkLabel;
		private LinkLabel _bodyParamLinkLabel;
		private readonly WebApiDataSourceModel _viewModel;

		public WebApiConnectionPanel(WebApiDataSourceModel viewModel, DesignControlFactory ui) : base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		public void BindToModel()
		{
			ClearBindings();
			// Both parameter links share SelectParameterCommand. Each passes a
			// WebApiPropertyBinding that holds its own text box's caret position and the target
			// property, Url or RequestBody, so the command can tell them apart.
			AddBindings(
				this.Bind(_viewModel, m => m.Method, (model, method) => _bodyTextBox.Enabled = method == HttpMethod.Post),
				_viewModel.TwoWayBind(_urlTextBox, m => m.Url, (t, v) => t.Url = v, new TextBoxAdapter(_urlTextBox, true)),
				_viewModel.TwoWayBind(_bodyTextBox, m => m.RequestBody, (t, v) => t.RequestBody = v, new TextBoxAdapter(_bodyTextBox, true)),
				_viewModel.TwoWayBind(_getRadioButton, m => m.Method, (t, v) => t.Method = HttpMethod.Get,
					new RadioConditionAdapter<HttpMethod>(_getRadioButton, value => _viewModel.Method == HttpMethod.Get, value => value ? HttpMethod.Get : HttpMethod.Post)),
				_viewModel.TwoWayBind(_postRadioButton, m => m.Method, (t, v) => t.Method = HttpMethod.Post,
					new RadioConditionAdapter<HttpMethod>(_postRadioButton, value => _viewModel.Method == HttpMethod.Post, value => value ? HttpMethod.Post : HttpMethod.Get)),
				_urlParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new WebApiPropertyBinding(_urlTextBox.SelectionStart, WebApiProperties.Url)),
				_bodyParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => new WebApiPropertyBinding(_bodyTextBox.SelectionStart, WebApiProperties.RequestBody)),
				this.Bind(_viewModel, m => m.Method, (model, method) => _bodyParamLinkLabel.Enabled = method == HttpMethod.Post)
			);
		}

		/// <summary>
		/// The cs factory is called once per table, so the two tables never share ColumnStyle
		/// instances. Tab order runs URL box 0, URL link 1, Get 3, Post 5, body 6, body link 7,
		/// headers 8. The body box spans two rows, one of them a fixed 180 px.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			_urlParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.InsertParameter, l => l.TabIndex = 1);
			Func<ColumnStyle[]> cs = () => new[] { DesignControlFactory.Column(50), DesignControlFactory.ColumnPercent(100), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto() };
			var urlEditor = DesignControlFactory.TableLayoutEditors(cs(), new Control[][]
			{
				new Control[]
				{
					DesignControlFactory.Label(DataBindingWizardResources.UrlCaption),
					_urlTextBox = DesignControlFactory.FocusedTextBox(t => t.TabIndex = 0),
					_urlParamLinkLabel
				}
			});
			_getRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.GetMethod);
			_getRadioButton.Dock = DockStyle.Left;
			_getRadioButton.Checked = true;
			_getRadioButton.TabIndex = 3;

			_postRadioButton = DesignControlFactory.RadioButton(DataBindingWizardResources.PostMethod);
			_postRadioButton.Dock = DockStyle.Left;
			_postRadioButton.Checked = false;
			_postRadioButton.TabIndex = 5;

			var requestBodyLabel = DesignControlFactory.Label(DataBindingWizardResources.HttpRequestBody);
			_bodyTextBox = DesignControlFactory.TextBox(t =>
			{
				t.AcceptsReturn = true;
				t.Multiline = true;
				t.TabIndex = 6;
				t.WordWrap = true;
			}, true);
			_bodyParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.InsertParameter, x => x.TabIndex = 7);
			var radioEditor = DesignControlFactory.TableLayoutEditors(cs(), new Control[][]
			{
				new Control[]
				{
					_getRadioButton,
					_postRadioButton
				},
				new Control[]
				{
					requestBodyLabel,
					_bodyTextBox,
					_bodyParamLinkLabel
				}
			});
			radioEditor.RowStyles.Add(new RowStyle(SizeType.Absolute, 180));
			radioEditor.SetRowSpan(_bodyTextBox, 2);

			_httpHeadersbtn = DesignControlFactory.WideButton(DataBindingWizardResources.HttpHeaders);
			_httpHeadersbtn.Click += HttpHeadersbtn_Click;
			_httpHeadersbtn.TabIndex = 8;
			var methodGroup = DesignControlFactory.Group(DataBindingWizardResources.HttpMethod, radioEditor);

			var layout = DesignControlFactory.VStack(
				DesignControlFactory.Header(DataBindingWizardResources.WebApiConnectionTitle),
				DesignControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle ,urlEditor),
				methodGroup,
				_httpHeadersbtn);
			Controls.Add(layout);
			ResumeLayout(true);
		}

		private void HttpHeadersbtn_Click(object sender, System.EventArgs e)
		{
			// The snapshot is built from new HttpHeaderModel objects, so edits the dialog makes to
			// the model's own header items do not alter it.
			var headers = new System.Collections.Generic.List<HttpHeaderModel>();
			foreach (var h in _viewModel.HttpHeaders)
			{
				headers.Add(new HttpHeaderModel() { Value = h.Value, Name = h.Name });
			}
			var form = new HttpHeadersForm(_viewModel) { StartPosition = FormStartPosition.CenterParent };
			// The dialog edits the live model. On any result other than OK the header list is
			// replaced with the snapshot. For example, with two headers, if the user deletes one
			// and cancels, both headers come back.
			if (form.ShowDialog(this) != DialogResult.OK)
			{
				_viewModel.HttpHeaders = new System.Collections.ObjectModel.ObservableCollection<HttpHeaderModel>(headers);
			}
		}
	}
}
