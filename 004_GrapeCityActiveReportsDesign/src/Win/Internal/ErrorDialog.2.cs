/*
 * Error dialog with a title, brief text and collapsible details. The details button toggles the
 * details pane, resizes the form and flips the arrows in the button caption.
 */
using global::GrapeCity.ActiveReports.Design.DataBindingWizard;
using global::GrapeCity.ActiveReports.Design.Win.Internal;
using global::System;
using global::System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal partial class ErrorDialog : Form
  {
    public ErrorDialog(string title, string brief, string details)
    {
      // Starts true so that the constructor's ToggleDetails call flips it to false, which opens
      // the dialog collapsed at height 125.
      this._detailsVisible = true;
      this.InitializeComponent(brief, details);
      this.Localize();
      this.ToggleDetails();
      this.Text = title;
    }

    /// <summary>
    /// Appends a period when one is missing, so "Failed" becomes "Failed." and an empty string
    /// becomes ".". A null string throws.
    /// </summary>
    private string PrepareMessage(string text) => !text.EndsWith(".") ? text + "." : text;

    private void DetailsClick(object sender, EventArgs e) => this.ToggleDetails();

    private void Localize() => this.SetDetailsButtonText();

    /// <summary>
    /// The caption shows "&lt;&lt;" before the label when details are open and "&gt;&gt;" after it
    /// when they are closed.
    /// </summary>
    private void SetDetailsButtonText() => this._detailsButton.Text = this._detailsVisible ? string.Format("<< {0}", (object) DataBindingWizardResources.ErrorFormDetailsBtnLabel) : string.Format("{0} >>", (object) DataBindingWizardResources.ErrorFormDetailsBtnLabel);

    private void ToggleDetails()
    {
      this._detailsVisible = !this._detailsVisible;
      this._details.Visible = this._detailsVisible;
      // The form is 225 high when expanded and 125 when collapsed, scaled to the current vertical
      // DPI.
      this.Height = DpiScaler.ScaleToCurrentDpiY(this._detailsVisible ? 225 : 125);
      this.SetDetailsButtonText();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }
  }
}
