/*
 * Builds a panel for an XML data source, with a header, a general group and a transformation group
 * stacked vertically. Two text boxes hold the XML and XSLT file paths and are two-way bound to the
 * XmlDataSourceViewModel passed to the constructor. Each browse handler writes the chosen file
 * into the view model, and the binding then shows that path in the matching text box.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class XmlDataSourceView : BindingPanelBase
    {
        public XmlDataSourceView(XmlDataSourceViewModel p, BindingContext context) : base(context)
        {
            _viewModel = p;

            // The layout is built before BindToModel because the bindings use _uriTextBox and
            // _xsltUriTextBox.
            InitializeComponent();
            
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);

            Controls.Add(Ui.VStack(
                Ui.Header(DataBindingWizardResources.XmlConnectionTitle), 
                CreateGeneralGroup(),
                CreateTransformationGroup()));
            ResumeLayout(false);
        }

        private void OnSelectXmlButtonOnClick(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = DataBindingWizardResources.XMLOpenFileDialogTitle;
                dialog.Filter = DataBindingWizardResources.XMLOpenFileDialogFilter;
                // If the dialog is cancelled, Uri keeps its current value.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _viewModel.Uri = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Works like the XML picker but sets XsltUri.
        /// </summary>
        private void OnSelectXsltButtonOnClick(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = DataBindingWizardResources.XMLOpenTransforamtionDialogTitle;
                dialog.Filter = DataBindingWizardResources.XMLOpenTransforamationDialogFilter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _viewModel.XsltUri = dialog.FileName;
                }
            }
        }

        public void BindToModel()
        {
            // BindToModel is public and may run again, so existing bindings are cleared first so
            // they are not added twice to the same text boxes.
            ClearBindings();

            AddBindings(
                _viewModel.TwoWayBind(_uriTextBox, x => x.Uri, (vm, x) => vm.Uri = x, new TextBoxAdapter(_uriTextBox, true)),
                _viewModel.TwoWayBind(_xsltUriTextBox, x => x.XsltUri, (vm, x) => vm.XsltUri = x, new TextBoxAdapter(_xsltUriTextBox, true))
            );
        }
    }
}
