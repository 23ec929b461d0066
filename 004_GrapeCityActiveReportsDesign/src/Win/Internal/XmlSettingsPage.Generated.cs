/*
 * Edits an XML data connection by binding two text boxes to the XML source path (Uri) and an
 * optional XSLT transformation path (XsltUri) on an XmlConnectionViewModel2. The panel stacks a
 * header, a general group and a transformation group. Browse handlers write a chosen file path
 * into the view model, and the two-way bindings in BindToModel connect those properties to the
 * text boxes.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using System;
using System.Windows.Forms;
using ViewerInternal = GrapeCity.ActiveReports.Viewer.Common.Internal;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  partial class XmlConnectionEditor2 : BindingPanel
  {
    public XmlConnectionEditor2(XmlConnectionViewModel2 viewModel, ControlFactory style)
      : base(style)
    {
      // _viewModel must be set before BindToModel, which reads it along with the controls built by
      // InitializeComponent.
      _viewModel = viewModel;
      InitializeComponent();
      BindToModel();
    }

    /// <summary>
    /// Lays out the title header and both groups top to bottom, with scaling based on 96 DPI.
    /// </summary>
    private void InitializeComponent()
    {
      SuspendLayout();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.Controls.Add(
        ControlFactory.VStack(
          ControlFactory.Header(DataBindingWizardResources.XmlConnectionTitle),
          CreateGeneralGroup(),
          CreateTransformationGroup()));
      ResumeLayout(false);
    }

    private void OnSelectXmlButtonOnClick(object sender, EventArgs e)
    {
      using (OpenFileDialog openFileDialog = new OpenFileDialog())
      {
        openFileDialog.Title = DataBindingWizardResources.XMLOpenFileDialogTitle;
        openFileDialog.Filter = DataBindingWizardResources.XMLOpenFileDialogFilter;
        // Cancelling the dialog leaves Uri unchanged.
        if (openFileDialog.ShowDialog() != DialogResult.OK)
          return;
        // The path is assigned to the view model, not the text box.
        _viewModel.Uri = openFileDialog.FileName;
      }
    }

    private void OnSelectXsltButtonOnClick(object sender, EventArgs e)
    {
      using (OpenFileDialog openFileDialog = new OpenFileDialog())
      {
        openFileDialog.Title = DataBindingWizardResources.XMLOpenTransforamtionDialogTitle;
        openFileDialog.Filter = DataBindingWizardResources.XMLOpenTransforamationDialogFilter;
        if (openFileDialog.ShowDialog() != DialogResult.OK)
          return;
        // As with the XML file, only the view model is written here.
        _viewModel.XsltUri = openFileDialog.FileName;
      }
    }

    public void BindToModel()
    {
      // Clearing first lets a repeated call replace the existing bindings instead of duplicating
      // them.
      ClearBindings();
      AddBindings(
        ViewerInternal.BindingExtensions.TwoWayBind(
              _viewModel,
              _uriTextBox,
              m => m.Uri,
              (Action<XmlConnectionViewModel2, string>)((a, b) => a.Uri = b),
              new ViewerInternal.TextBoxAdapter(_uriTextBox, true)),
        ViewerInternal.BindingExtensions.TwoWayBind(
              _viewModel,
              _xsltUriTextBox,
              m => m.XsltUri,
              (Action<XmlConnectionViewModel2, string>)((a, b) => a.XsltUri = b),
              new ViewerInternal.TextBoxAdapter(_xsltUriTextBox, true)));
    }
  }
}
