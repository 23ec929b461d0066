/*
 * Edits a web API request: the URL, the GET or POST method, the request body and the HTTP headers.
 * The constructor must build the controls before BindToModel runs, because the bindings refer to
 * them. Two-way bindings keep the text boxes and radio buttons in step with the view model. Both
 * insert-parameter links send the caret position and the target property to the model's
 * select-parameter command. The headers dialog works on the model's own headers.
 */
#pragma warning disable CS8632
#nullable enable
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
#pragma warning restore CS8632

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class HttpRequestEditor: BindingPanelBase
	{
		private TextBox _urlTextBox;
		private TextBox _bodyTextBox;
		private Button _httpHeadersbtn;
		private RadioButton _getRadioButton;
		private RadioButton _postRadioButton;
		private LinkLabel _urlParamLinkLabel;
		private LinkLabel _bodyParamLinkLabel;
		private readonly WebApiConnectionViewModel _viewModel;

		public HttpRequestEditor(WebApiConnectionViewModel viewModel, ControlFactory tools) : base(tools)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// Each radio button's two-way binding writes a fixed method when it fires. Its adapter
		/// shows the button checked only when the model's method matches that button.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			// The request body is only editable for POST; the insert-parameter link for the body
			// follows the same rule in the last binding.
			AddBindings(this.Bind(_viewModel, m => m.Method, (a, b) => _bodyTextBox.Enabled = b == HttpMethod.Post),
				_viewModel.TwoWayBind(_urlTextBox, m => m.Url, (a, b) => a.Url = b,
					new TextBoxAdapter(_urlTextBox, true)),
				_viewModel.TwoWayBind(_bodyTextBox, m => m.RequestBody, (a, b) => a.RequestBody = b,
					new TextBoxAdapter(_bodyTextBox, true)),
				_viewModel.TwoWayBind(_getRadioButton, m => m.Method, (a, b) => a.Method = HttpMethod.Get,
					new RadioConditionAdapter<HttpMethod>(_getRadioButton, a => _viewModel.Method == HttpMethod.Get, a =>  a ? HttpMethod.Get : HttpMethod.Post)),
				_viewModel.TwoWayBind(_postRadioButton, m => m.Method, (a, b) => a.Method = HttpMethod.Post,
					new RadioConditionAdapter<HttpMethod>(_postRadioButton, a => _viewModel.Method == HttpMethod.Post, a => !a ? HttpMethod.Get : HttpMethod.Post)),
				_urlParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () =>
					new WebApiInsertOption(_urlTextBox.SelectionStart, WebApiProperties.Url)),
				_bodyParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () =>
					new WebApiInsertOption(_bodyTextBox.SelectionStart, WebApiProperties.RequestBody)),
				this.Bind(_viewModel, m => m.Method, (a, b) =>
					_bodyParamLinkLabel.Enabled = b == HttpMethod.Post));
		}

		/// <summary>
		/// The column layout comes from a function so the URL table and the method table each get
		/// their own ColumnStyle objects with the same widths. The first column is 125 pixels less
		/// the group's left padding. The body text box spans two rows, and the second of these is
		/// added here with a fixed height of 180 pixels.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			_urlParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.InsertParameter, a =>
			{
				a.TabIndex = 1;
			});
			Func<ColumnStyle[]> layout = () => new[]
			{
				ControlFactory.Column(125 - LayoutConstants.GroupPaddings.Left),
				ControlFactory.ColumnPercent(100),
				ControlFactory.ColumnAuto()
			};
			var url = ControlFactory.TableLayoutEditors(layout(), new[]
			{
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.UrlCaption), 
					_urlTextBox = ControlFactory.FocusedTextBox((a) =>
					{
						a.TabIndex = 0;
					}, false),
					_urlParamLinkLabel
				} 
			});

			_getRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.GetMethod);
			_getRadioButton.Dock = DockStyle.Left;
			_getRadioButton.Checked = true;
			_getRadioButton.TabIndex = 3;

			_postRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.PostMethod);
			_postRadioButton.Dock = DockStyle.Left;
			_postRadioButton.Checked = false;
			_postRadioButton.TabIndex = 5;

			var headerBody = ControlFactory.Label(DataBindingWizardResources.HttpRequestBody);

			_bodyTextBox = ControlFactory.TextBox(a =>
			{
				a.AcceptsReturn = true;
				a.Multiline = true;
				a.TabIndex = 6;
				a.WordWrap = true;
			}, true);
			
			_bodyParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.InsertParameter, a =>
			{
				a.TabIndex = 7;
			});

			var method = ControlFactory.TableLayoutEditors(layout(), new[]
			{
				new Control[]{_getRadioButton, _postRadioButton},
				new Control[] { headerBody, _bodyTextBox, _bodyParamLinkLabel }
			});
			
			method.RowStyles.Add(new RowStyle(SizeType.Absolute, 180));
			method.SetRowSpan(_bodyTextBox, 2);

			_httpHeadersbtn = ControlFactory.WideButton(DataBindingWizardResources.HttpHeaders);
			_httpHeadersbtn.Click += HttpHeadersbtn_Click;
			_httpHeadersbtn.TabIndex = 8;
			var methodBox = ControlFactory.Group(DataBindingWizardResources.HttpMethod, method);
			var wrapper = ControlFactory.VStack(
				ControlFactory.Header(DataBindingWizardResources.WebApiConnectionTitle),
				ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, url),
				methodBox,
				_httpHeadersbtn);
			Controls.Add(wrapper);
			ResumeLayout(true);
		}

		private void HttpHeadersbtn_Click(object? sender, EventArgs e)
		{
			// The snapshot copies each name and value into new objects, so edits made in the
			// dialog to the existing header objects don't reach it.
			var previousHeaders = new List<NameValueViewModel>();

			foreach (var obj in _viewModel.HttpHeaders)
			{
				previousHeaders.Add(new NameValueViewModel()
				{
					Value = obj.Value,
					Name = obj.Name
				});
			}

			var par = new HttpHeadersForm(_viewModel, Ui)
			{
				StartPosition = FormStartPosition.CenterParent
			};
			// Any result other than OK (Cancel or closing the dialog) puts back the header
			// snapshot, because the dialog edits the view model's headers directly.
			if (par.ShowDialog(this) != DialogResult.OK)
			{
				_viewModel.HttpHeaders = new System.Collections.ObjectModel.ObservableCollection<NameValueViewModel>(previousHeaders);
			}
		}
	}
}
