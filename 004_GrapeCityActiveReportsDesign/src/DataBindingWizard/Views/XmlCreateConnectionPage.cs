/*
 * Builds the wizard page for an XML data source, with one row for the document URI and one for an
 * optional XSLT transformation URI. Each row has a text box, a file browse button and a parameter
 * link. Both text boxes are two-way bound to XmlConnectionViewModel, while the browse buttons and
 * links act on the view model directly. The layout is built before the binding, because the
 * bindings need the text boxes that the group builders create.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
	/// <summary>
	/// Represents panel for creation XML connection.
	/// </summary>
	internal class XMLCreateConnectionPage : DataWizardPanel
	{
		/// <summary>
		/// Width of the caption column in both groups, so the URI and XSLT rows line up.
		/// </summary>
		private const int _columnNameWidth = 110;
		private TextBox _uriTextBox;
		private TextBox _xsltUriTextBox;
		private LinkLabel _uriParamLinkLabel;
		private LinkLabel _xsltUriParamLinkLabel;

		private readonly XmlConnectionViewModel _viewModel;
		public XMLCreateConnectionPage(XmlConnectionViewModel viewModel, DataWizardUiFactory ui) : base(ui)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			Controls.Add(DataWizardUiFactory.VStack(
				DataWizardUiFactory.Header(DataBindingWizardResources.XmlConnectionTitle),
				CreateGeneralGroup(),
				CreateTransformationGroup()));
			ResumeLayout(false);
		}

		private GroupBox CreateGeneralGroup()
		{
			var label = DataWizardUiFactory.Label(DataBindingWizardResources.UriCaption);
			_uriTextBox = DataWizardUiFactory.FocusedTextBox();
			var openFileButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
			openFileButton.Click += OnSelectXmlButtonOnClick;
			_uriParamLinkLabel = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);
			// The link calls the view model directly, with no caret position or target argument.
			_uriParamLinkLabel.Click += (a, b) => _viewModel.SelectFilePathParameter();
			var table = DataWizardUiFactory.TableLayoutEditors(new[]
				{
					DataWizardUiFactory.Column(_columnNameWidth),
					DataWizardUiFactory.ColumnFill(),
					DataWizardUiFactory.ColumnAuto(),
					DataWizardUiFactory.ColumnAuto()
				},
				new Control[]
				{
					label,
					_uriTextBox,
					openFileButton,
					_uriParamLinkLabel
				});
			return DataWizardUiFactory.Group(DataBindingWizardResources.XmlGeneralGroupBoxTitle, table);
		}

		/// <summary>
		/// Only an OK result writes the chosen path, and it goes to the view model's Uri rather
		/// than to the text box. A cancelled dialog leaves Uri as it was. The using block disposes
		/// the dialog on every path.
		/// </summary>
		private void OnSelectXmlButtonOnClick(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Title = DataBindingWizardResources.XMLOpenFileDialogTitle;
				dialog.Filter = DataBindingWizardResources.XMLOpenFileDialogFilter;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					_viewModel.Uri = dialog.FileName;
				}
			}
		}

		private GroupBox CreateTransformationGroup()
		{
			var label = DataWizardUiFactory.Label(DataBindingWizardResources.XsltUriCaption);
			_xsltUriTextBox = DataWizardUiFactory.TextBox(t => t.Dock = DockStyle.Fill, false);
			var openFileButton = DataWizardUiFactory.Button(DataBindingWizardResources.OpenFile);
			openFileButton.Click += OnSelectXsltButtonOnClick;
			_xsltUriParamLinkLabel = DataWizardUiFactory.Link(DataBindingWizardResources.SelectParameterCaption);
			_xsltUriParamLinkLabel.Click += (a, b) => _viewModel.SelectTransformationPathParameter();
			var table = DataWizardUiFactory.TableLayoutEditors(new[]
				{
					DataWizardUiFactory.Column(_columnNameWidth),
					DataWizardUiFactory.ColumnFill(),
					DataWizardUiFactory.ColumnAuto(),
					DataWizardUiFactory.ColumnAuto()
				},
				new Control[]
				{
					label,
					_xsltUriTextBox,
					openFileButton,
					_xsltUriParamLinkLabel
				});
			return DataWizardUiFactory.Group(DataBindingWizardResources.XmlTransformationGroupBoxTitle, table);
		}

		/// <summary>
		/// Same flow as the XML browse button, but the selected path is stored in XsltUri.
		/// </summary>
		private void OnSelectXsltButtonOnClick(object sender, EventArgs e)
		{
			using (var dialog = new OpenFileDialog())
			{
				dialog.Title = DataBindingWizardResources.XMLOpenTransforamtionDialogTitle;
				dialog.Filter = DataBindingWizardResources.XMLOpenTransforamationDialogFilter;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					_viewModel.XsltUri = dialog.FileName;
				}
			}
		}

		/// <summary>
		/// ClearBindings runs before the two bindings are added. Each text box is two-way bound to
		/// its own view model property, Uri or XsltUri.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			AddBindings(_viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (t, v) => t.Uri = v, new TextBoxAdapter(_uriTextBox)),
				_viewModel.TwoWayBind(_xsltUriTextBox, m => m.XsltUri, (t, v) => t.XsltUri = v, new TextBoxAdapter(_xsltUriTextBox))
			);
		}

	}
}
