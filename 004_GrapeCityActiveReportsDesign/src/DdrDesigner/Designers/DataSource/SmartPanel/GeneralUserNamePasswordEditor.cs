/*
 * Edits the user id and password of an advanced connection builder and shows whether the password
 * is saved. The builder's change events refresh the text boxes and the checkbox. Validating a text
 * box writes both values back to the builder, and the checkbox drives the builder's SavePassword.
 * _suppressUIUpdate is set while the control writes to the builder, so change events raised by
 * that write do not overwrite the fields. DoLayout stacks caption, user name row, password row and
 * checkbox, and caches the total height.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Base;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal sealed partial class GeneralUserNamePasswordEditor : DesignerActionContainer
  {
    public GeneralUserNamePasswordEditor(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder)
      : base(serviceProvider, false)
    {
      // An empty cached size makes the first DoLayout compute a size.
      this._cachedLayoutSize = Size.Empty;
      if (connectionBuilder == null)
        throw new ArgumentNullException(nameof (connectionBuilder));
      this._connectionBuilder = connectionBuilder;
      this._connectionBuilder.ConnectionStringChanged += new EventHandler(this.OnConnectionStringChanged);
      this._connectionBuilder.ConnectionPropertyChanged += new EventHandler(this.OnConnectionPropertyChanged);
      this.InitializeComponents();
      // When the connection string is an expression rather than a constant, the fields are not
      // filled from it here.
      if (!this._connectionBuilder.ConnectionString.IsConstant)
        return;
      this.UpdateUI();
      this.SetInitialSavePasswordState();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this._connectionBuilder != null)
      {
        this._connectionBuilder.ConnectionStringChanged -= new EventHandler(this.OnConnectionStringChanged);
        this._connectionBuilder.ConnectionPropertyChanged -= new EventHandler(this.OnConnectionPropertyChanged);
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Text box values reach the builder only on validation, not on each keystroke.
    /// </summary>
    private void OnControlValidated(object sender, EventArgs e) => this.UpdateLogonInfo();

    private void OnConnectionStringChanged(object sender, EventArgs e)
    {
      // Like the constructor, this handler ignores connection strings that are not constant.
      if (!this._connectionBuilder.ConnectionString.IsConstant)
        return;
      this.UpdateUI();
      this.SetInitialSavePasswordState();
    }

    private void OnConnectionPropertyChanged(object sender, EventArgs e)
    {
      // Property changes refresh the fields even when the connection string is not constant.
      this.UpdateUI();
      this.SetInitialSavePasswordState();
    }

    private void OnCheckboxCheckedChanged(object sender, EventArgs e)
    {
      try
      {
        // The finally block clears the flag even if setting SavePassword throws, so later
        // refreshes are not blocked.
        this._suppressUIUpdate = true;
        this._connectionBuilder.SavePassword = this._checkBoxSaveMyPassword.Checked;
      }
      finally
      {
        this._suppressUIUpdate = false;
      }
    }

    private void UpdateUI()
    {
      // Returns early while this control is writing to the builder.
      if (this._suppressUIUpdate)
        return;
      this._textBoxUserName.Text = this._connectionBuilder["User Id"];
      this._textBoxPassword.Text = this._connectionBuilder["Password"];
      // "Persist Security Info" is compared case-insensitively, so "true" or "TRUE" also checks
      // the box.
      if (string.Compare(this._connectionBuilder["Persist Security Info"], "True", true, CultureInfo.InvariantCulture) == 0)
        this._checkBoxSaveMyPassword.Checked = true;
      else
        this._checkBoxSaveMyPassword.Checked = false;
    }

    private void SetInitialSavePasswordState()
    {
      // Called right after UpdateUI, so its result replaces the checkbox value set from "Persist
      // Security Info".
      if (this._suppressUIUpdate)
        return;
      // The box ends checked only when both fields are non-empty. A user name with an empty
      // password leaves it unchecked.
      if (this._textBoxPassword.Text.Length > 0 && this._textBoxUserName.Text.Length > 0)
        this._checkBoxSaveMyPassword.Checked = true;
      else
        this._checkBoxSaveMyPassword.Checked = false;
    }

    private void UpdateLogonInfo()
    {
      try
      {
        this._suppressUIUpdate = true;
        // The user id is written before the password. Any change event raised between the two
        // writes is ignored because the flag is set.
        this._connectionBuilder["User Id"] = this._textBoxUserName.Text;
        this._connectionBuilder["Password"] = this._textBoxPassword.Text;
      }
      finally
      {
        this._suppressUIUpdate = false;
      }
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      this._cachedLayoutSize = Size.Empty;
      this.DoLayout();
    }

    private Size DoLayout()
    {
      // SuspendLayout is paired with ResumeLayout(false) at the end, so no extra layout pass runs
      // while the fields are repositioned.
      this.SuspendLayout();
      // Nothing is computed until initialization is done and no cached size exists. Otherwise the
      // cached size is returned as it is.
      if (this._isInitialized && this._cachedLayoutSize.IsEmpty)
      {
        using (new SuspendLayoutTransaction((Control) this, true))
        {
          int y = 0;
          int indention = LayoutUtils.GetIndention(this.ControlRendering, (Control) this._labelLogonCaption);
          int clientSizeWidth = this.ClientSize.Width;
          this._labelLogonCaption.SetBounds(indention, y, clientSizeWidth - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          int userNameGap = LayoutUtils.GetGap(this.ControlRendering, (Control) this._labelLogonCaption, (Control) this._labelUserName);
          int userNameTop = this._labelLogonCaption.Bottom + userNameGap;
          int userNameIndention = LayoutUtils.GetIndention(this.ControlRendering, (Control) this._labelUserName);
          int gutter1 = LayoutUtils.GetGutter((IControlRendering) this.ControlRendering, (Control) this._labelUserName, (Control) this._textBoxUserName);
          // The label gets about a quarter of the width left after indentation. For example, width
          // 300, indentation 10 and gutter 8 give 290 / 4 - 8 / 4 = 72 - 2 = 70.
          int width1 = (this.ClientSize.Width - userNameIndention) / 4 - gutter1 / 4;
          this._labelUserName.SetBounds(userNameIndention, userNameTop, width1, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          this._textBoxUserName.SetBounds(this._labelUserName.Right + gutter1, userNameTop, clientSizeWidth - (this._labelUserName.Right + gutter1), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          int passwordGap = LayoutUtils.GetGap(this.ControlRendering, (Control) this._labelUserName, (Control) this._labelPassword);
          int passwordTop = this._textBoxUserName.Bottom + passwordGap;
          // The password row reuses the user name label's indentation and gutter, so both rows use
          // the same measurements.
          int passwordIndention = LayoutUtils.GetIndention(this.ControlRendering, (Control) this._labelUserName);
          int gutter2 = LayoutUtils.GetGutter((IControlRendering) this.ControlRendering, (Control) this._labelUserName, (Control) this._textBoxUserName);
          int width2 = (this.ClientSize.Width - passwordIndention) / 4 - gutter2 / 4;
          this._labelPassword.SetBounds(passwordIndention, passwordTop, width2, this._labelPassword.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          // The password box starts at the user name label's right edge, which lines it up with
          // the user name box above.
          this._textBoxPassword.SetBounds(this._labelUserName.Right + gutter2, passwordTop, clientSizeWidth - (this._labelUserName.Right + gutter2), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          int checkBoxGap = LayoutUtils.GetGap(this.ControlRendering, (Control) this._labelPassword, (Control) this._checkBoxSaveMyPassword);
          int checkBoxTop = this._textBoxPassword.Bottom + checkBoxGap;
          // The checkbox starts at the password box's left edge, so it sits under the input
          // column, not under the labels.
          this._checkBoxSaveMyPassword.SetBounds(this._textBoxPassword.Left, checkBoxTop, clientSizeWidth - this._textBoxPassword.Left, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
          int bottom = this._checkBoxSaveMyPassword.Bottom;
          // The cached height is the checkbox's bottom edge, and the width is the control's
          // current width.
          this._cachedLayoutSize = new Size(this.Width, bottom);
        }
      }
      this.ResumeLayout(false);
      return this._cachedLayoutSize;
    }

    public override Size GetDesiredSize(Size constrainingSize) => this.DoLayout();
  }
}
