/*
 * A WinForms panel that edits an XML connection model: a source URI and an XSLT transformation
 * URI. Each has a text box, an open-file button and a select-parameter link, inside its own group,
 * and the groups sit under a header in a vertical stack. The file buttons write the chosen path
 * into the model, and the text boxes show it through the two-way bindings in BindToModel. The
 * links call the model's parameter-selection methods directly. InitializeComponent must run before
 * BindToModel, because the group builders create the text boxes that the bindings need.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class XmlConnectionPanel : BindableControl
	{
		private TextBox _uriTextBox;
		private TextBox _xsltUriTextBox;
		private LinkLabel _uriParamLinkLabel;
		private LinkLabel _xsltUriParamLinkLabel;
		private readonly XmlConnectionViewModel2 _viewModel;
		/// <summary>
		/// Both groups use this label-column width, so the two URI text boxes start at the same
		/// horizontal position.
		/// </summary>
		private const int _columnNameWidth = 110;

		public XmlConnectionPanel(XmlConnectionViewModel2 viewModel, DesignControlFactory ui) : base(ui)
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
			var layoutPanel = DesignControlFactory.VStack(DesignControlFactory.Header(DataBindingWizardResources.XmlConnectionTitle), CreateGeneralGroup(), CreateTransformationGroup());
			Controls.Add(layoutPanel);
			ResumeLayout(false);
		}

		/// <summary>
		/// The columns are fixed label width, a 100 % fill for the text box, then auto-size for the
		/// button and the link, in the order the controls are listed.
		/// </summary>
		private GroupBox CreateGeneralGroup()
		{
			var urlLabel = DesignControlFactory.Label(DataBindingWizardResources.UriCaption);
			_uriTextBox = DesignControlFactory.FocusedTextBox();
			var fileSelectButton = DesignControlFactory.Button(DataBindingWizardResources.OpenFile);
			fileSelectButton.Click += OnSelectXmlButtonOnClick;
			_uriParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
			// The click result is not used here; any change the model makes reaches the text box
			// through the Uri binding.
			_uriParamLinkLabel.Click += (a, b) => _viewModel.SelectFilePathParameter();

			var table = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.Column(_columnNameWidth), DesignControlFactory.ColumnPercent(100), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto() },
				new Control[][] { new Control[] { urlLabel, _uriTextBox, fileSelectButton, _uriParamLinkLabel } });

			return DesignControlFactory.Group(DataBindingWizardResources.XmlGeneralGroupBoxTitle, table);
		}

		/// <summary>
		/// The dialog is disposed by the using block. If the user cancels, Uri is left as it was.
		/// </summary>
		private void OnSelectXmlButtonOnClick(object sender, System.EventArgs e)
		{
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Title = DataBindingWizardResources.XMLOpenFileDialogTitle;
				openFileDialog.Filter = DataBindingWizardResources.XMLOpenFileDialogFilter;
				if (openFileDialog.ShowDialog(this) == DialogResult.OK)
					_viewModel.Uri = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// This builds the same four-column row as the general group, for the transformation URI,
		/// and wires the link to SelectTransformationPathParameter.
		/// </summary>
		private GroupBox CreateTransformationGroup()
		{
			var xsltUrlLabel = DesignControlFactory.Label(DataBindingWizardResources.XsltUriCaption);
			_xsltUriTextBox = DesignControlFactory.TextBox(t => t.Dock = DockStyle.Fill);
			var xsltFileSelectButton = DesignControlFactory.Button(DataBindingWizardResources.OpenFile);
			xsltFileSelectButton.Click += OnSelectXsltButtonOnClick;
			_xsltUriParamLinkLabel = DesignControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
			_xsltUriParamLinkLabel.Click += (a, b) => _viewModel.SelectTransformationPathParameter();

			var table = DesignControlFactory.TableLayoutEditors(
				new[] { DesignControlFactory.Column(_columnNameWidth), DesignControlFactory.ColumnPercent(100), DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnAuto() },
				new Control[][] { new Control[] { xsltUrlLabel, _xsltUriTextBox, xsltFileSelectButton, _xsltUriParamLinkLabel } });

			return DesignControlFactory.Group(DataBindingWizardResources.XmlTransformationGroupBoxTitle, table);
		}

		/// <summary>
		/// XsltUri is set only on OK. The new path reaches the XSLT text box through its binding.
		/// </summary>
		private void OnSelectXsltButtonOnClick(object sender, System.EventArgs e)
		{
			using (var openFileDialog = new OpenFileDialog())
			{
				openFileDialog.Title = DataBindingWizardResources.XMLOpenTransforamtionDialogTitle;
				openFileDialog.Filter = DataBindingWizardResources.XMLOpenTransforamationDialogFilter;
				if (openFileDialog.ShowDialog(this) == DialogResult.OK)
					_viewModel.XsltUri = openFileDialog.FileName;
			}
		}

		/// <summary>
		/// ClearBindings runs first, so repeated calls replace the two URI bindings instead of
		/// adding duplicate handlers.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			AddBindings(
				_viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (t, v) => t.Uri = v, new TextBoxAdapter(_uriTextBox, true)),
				_viewModel.TwoWayBind(_xsltUriTextBox, m => m.XsltUri, (t, v) => t.XsltUri = v, new TextBoxAdapter(_xsltUriTextBox, true)));
		}
	}
}
