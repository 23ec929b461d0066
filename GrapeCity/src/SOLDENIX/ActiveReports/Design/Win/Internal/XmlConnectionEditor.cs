/*
 * Panel for editing where an XML data source reads its data (Uri) and, optionally, an XSLT
 * transformation (XsltUri). InitializeComponent stacks a header and two groups, each holding a
 * label, a text box, an open-file button and a parameter link. BindToModel then binds each text
 * box both ways to its model property, so it must run after the text boxes exist. The file buttons
 * set the model properties directly, and the text boxes show the new paths through those bindings.
 * The links hand parameter selection to matching view model methods.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class XmlConnectionEditor : BindingPanelBase
    {
        /// <summary>
        /// Fixed width of the label column in both groups, so their text boxes start at the same x
        /// position and line up.
        /// </summary>
        private const int _columnNameWidth = 110;
        private TextBox _uriTextBox;
        private TextBox _xsltUriTextBox;
        private LinkLabel _uriParamLinkLabel;
        private LinkLabel _xsltUriParamLinkLabel;
        private readonly XmlDataSourceModel _viewModel;

        public XmlConnectionEditor(XmlDataSourceModel viewModel, ControlFactory loader) : base(loader)
        {
            _viewModel = viewModel;

            // Creates _uriTextBox and _xsltUriTextBox, which BindToModel uses.
            InitializeComponent();

            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF((float)96, (float)96);

            Controls.Add(ControlFactory.VStack(
                ControlFactory.Header(DataBindingWizardResources.XmlConnectionTitle),
                CreateGeneralGroup(),
                CreateTransformationGroup()
                ));

            ResumeLayout(false);
        }

        /// <summary>
        /// Builds the source URI row and stores its text box and link in fields for later binding.
        /// </summary>
        private GroupBox CreateGeneralGroup()
        {
            var uriLabel = ControlFactory.Label(DataBindingWizardResources.UriCaption);

            _uriTextBox = ControlFactory.FocusedTextBox();

            var selectFileButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += OnSelectXmlButtonOnClick;


            _uriParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            // Parameter choice for the source URI is left entirely to the view model.
            _uriParamLinkLabel.Click +=
                (sender, e) => { _viewModel.SelectFilePathParameter(); };

            var layout = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.Column(_columnNameWidth), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto() },
                new Control[][]
                {
                    new Control[] {uriLabel, _uriTextBox, selectFileButton, _uriParamLinkLabel },
                });

            return ControlFactory.Group(DataBindingWizardResources.XmlGeneralGroupBoxTitle, layout);
        }

        /// <summary>
        /// A canceled dialog leaves Uri as it was; the using declaration disposes the dialog when
        /// the method ends.
        /// </summary>
        private void OnSelectXmlButtonOnClick(object sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog();
            dialog.Title = DataBindingWizardResources.XMLOpenFileDialogTitle;
            dialog.Filter = DataBindingWizardResources.XMLOpenFileDialogFilter;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _viewModel.Uri = dialog.FileName;
            }
        }
        /// <summary>
        /// Same layout as the general group, but for the XSLT path, so both rows line up through
        /// the shared label width.
        /// </summary>
        private GroupBox CreateTransformationGroup()
        {
            var xsltUriLabel = ControlFactory.Label(DataBindingWizardResources.XsltUriCaption);

            // Unlike the source URI box, this one is created through the general TextBox factory
            // with Fill docking.
            _xsltUriTextBox = ControlFactory.TextBox(a => { a.Dock = DockStyle.Fill; }, false);


            var selectFileButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
            selectFileButton.Click += OnSelectXsltButtonOnClick;

            _xsltUriParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
            _xsltUriParamLinkLabel.Click +=
                (sender, e) => { _viewModel.SelectTransformationPathParameter(); };

            var layout = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.Column(_columnNameWidth), ControlFactory.ColumnPercent(100), ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto() },
                new Control[][]
                {
                    new Control[]
                    {
                        xsltUriLabel, _xsltUriTextBox, selectFileButton, _xsltUriParamLinkLabel
                    }
                });

            return ControlFactory.Group(DataBindingWizardResources.XmlTransformationGroupBoxTitle, layout);
        }

        /// <summary>
        /// On OK, only XsltUri is set, and the XML source Uri is untouched.
        /// </summary>
        private void OnSelectXsltButtonOnClick(object sender, EventArgs e)
        {
            using var dialog = new OpenFileDialog();
            dialog.Title = DataBindingWizardResources.XMLOpenTransforamtionDialogTitle;
            dialog.Filter = DataBindingWizardResources.XMLOpenTransforamationDialogFilter;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                _viewModel.XsltUri = dialog.FileName;
            }
        }

        /// <summary>
        /// Calls ClearBindings before adding the two bindings; each binding pairs a getter and
        /// setter on the model with a TextBoxAdapter over its text box.
        /// </summary>
        public void BindToModel()
        {
            ClearBindings();

            AddBindings
            (
                _viewModel.TwoWayBind(_uriTextBox, m => m.Uri, (m, v) => m.Uri = v,
                    new TextBoxAdapter(_uriTextBox, true)),
                _viewModel.TwoWayBind(_xsltUriTextBox, m => m.XsltUri, (m, v) => m.XsltUri = v,
                    new TextBoxAdapter(_xsltUriTextBox, true))
            );
        }
    }
}
