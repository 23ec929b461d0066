/*
 * Turns license state into dialog content and holds the handler classes that decide how license
 * problems are shown or reported. LicenseDialogs reads a LicenseInfo (usage mode, empty, exist,
 * valid, trial, PRO, expired) and picks the dialog kind, title, header, body and link caption from
 * localized resources. LicenseDialogBase adds an About box, AboutBoxForm. WebLicenseHandler
 * reports errors by throwing, and falls back to the design-time license at run time.
 * FeatureLicenseBase and its designer, editor pane and viewer subclasses show a modal dialog, and
 * can end the process when the run-time dialog returns Abort.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
  internal static class LicenseDialogs
  {
    /// <summary>
    /// The checks run in order, and the first match wins. An empty, missing or invalid license
    /// gives Error, and an expired trial gives Warning. Anything else gives Info, including an
    /// unexpired trial and a valid non-trial license. Example: IsTrial true and Expired false skips
    /// both ifs and returns Info.
    /// </summary>
    public static GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogKind GetDialogKind(
      LicenseInfo license)
    {
      if (license.IsEmpty || !license.Exist || !license.Valid)
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogKind.Error;
      if (license.IsTrial && license.Expired)
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogKind.Warning;
      return GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogKind.Info;
    }

    /// <summary>
    /// The title depends only on IsTrial. Expiry and validity do not change it.
    /// </summary>
    public static string GetDialogTitle(LicenseInfo license)
    {
      if (license.IsTrial)
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.TrialVersion;
      return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DialogText;
    }

    /// <summary>
    /// This is formatted once, when LicenseDialogs is first used. AboutBoxForm.Product builds the
    /// same text again on every read.
    /// </summary>
    private static readonly string ProductName = string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_ProductName, (object) LegacyProductInfo.MajorVersion);

    /// <summary>
    /// Uses Environment.NewLine as the line break placed into the header resources.
    /// </summary>
    public static string GetDialogHeaderText(System.Type componentType, LicenseInfo license)
    {
      return LicenseDialogs.GetDialogHeaderText(componentType, license, System.Environment.NewLine);
    }

    /// <summary>
    /// In each usage mode the first failing condition picks the message, so the order of the checks
    /// decides the text. IsEmpty is tested only in the run-time branch. A valid non-trial PRO
    /// license matches nothing in either branch and reaches the final throw. Callers must therefore
    /// ask for a header only when a dialog is due.
    /// </summary>
    public static string GetDialogHeaderText(
      System.Type componentType,
      LicenseInfo license,
      string newLine)
    {
      // This is the short type name without its namespace. It fills the placeholders that name the
      // component.
      string name = componentType.Name;
      if (license.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
      {
        if (!license.Exist)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignNotExistHeader, (object) LicenseDialogs.ProductName, (object) newLine);
        if (!license.Valid)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignInvalidHeader, (object) name, (object) newLine);
        // A non-trial license that is not PRO gets the never-expiring trial text. A non-trial PRO
        // license falls out of the branch to the throw.
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNeverExpiredHeader, (object) LicenseDialogs.ProductName, (object) name, (object) newLine);
        }
        else
        {
          if (!license.Expired)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNotExpiredHeader, (object) LicenseDialogs.ProductName, (object) newLine, (object) license.DaysLeft);
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialExpiredHeader, (object) LicenseDialogs.ProductName, (object) newLine);
        }
      }
      else
      {
        // At run time an empty license gets its own header with no format arguments.
        if (license.IsEmpty)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNoLicenseHeader);
        if (!license.Exist)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNotExistHeader, (object) LicenseDialogs.ProductName, (object) name, (object) newLine);
        if (!license.Valid)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunInvalidHeader, (object) name, (object) newLine);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNeverExpiredHeader, (object) newLine);
        }
        else
        {
          if (!license.Expired)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNotExpiredHeader, (object) newLine, (object) license.DaysLeft);
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialExpiredHeader, (object) newLine);
        }
      }
      // Reached only for a valid, non-trial PRO license in either usage mode.
      throw new System.InvalidOperationException();
    }

    public static string GetDialogBodyText(
      System.Type componentType,
      LicenseInfo license,
      out GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget target)
    {
      return LicenseDialogs.GetDialogBodyText(componentType, license, System.Environment.NewLine, out target);
    }

    /// <summary>
    /// The body follows the same order of checks as GetDialogHeaderText and throws in the same
    /// case. The out target starts as None. It becomes GotoWebShop only on the design-time trial
    /// paths and the non-trial, non-PRO path. Every run-time path returns None, so a caller must
    /// test the target before asking for link text.
    /// </summary>
    public static string GetDialogBodyText(
      System.Type componentType,
      LicenseInfo license,
      string newLine,
      out GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget target)
    {
      target = GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.None;
      // This holds componentType.Name, the same short name the header uses.
      string fullName = componentType.Name;
      if (license.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
      {
        if (!license.Exist)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignNotExistBody);
        if (!license.Valid)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignInvalidBody);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
          {
            target = GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebShop;
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNeverExpiredBody);
          }
        }
        else
        {
          if (!license.Expired)
          {
            target = GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebShop;
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialNotExpiredBodyShop, (object) license.DaysLeft);
          }
          target = GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebShop;
          // The argument order fills placeholders {0} to {4}: two fixed literal strings, then
          // newLine three times. Reordering these would move text into the wrong slots.
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignTrialExpiredBody, (object) "sales@vendor.example", (object) "engagement@vendor.example", (object) newLine, (object) newLine, (object) newLine);
        }
      }
      else
      {
        // componentType.Name here is the same value as fullName.
        if (license.IsEmpty)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNoLicenseBody, (object) componentType.Name);
        if (!license.Exist)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunNotExistBody, (object) fullName);
        if (!license.Valid)
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunInvalidBody, (object) fullName);
        if (!license.IsTrial)
        {
          if (!license.IsPRO)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNeverExpiredBody, (object) fullName);
        }
        else
        {
          if (!license.Expired)
            return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialNotExpiredBody, (object) fullName);
          return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.RunTrialExpiredBody, (object) fullName);
        }
      }
      throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Maps a link target to its caption. None, or any value not listed, throws
    /// InvalidOperationException.
    /// </summary>
    public static string GetDialogWebLinkText(
      GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget target)
    {
      switch (target)
      {
        case GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebFAQ:
          return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkFAQ;
        case GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebActivation:
          return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkActivation;
        case GrapeCity.ActiveReports.Licensing.Resources.LicenseDialogWebLinkTarget.GotoWebShop:
          return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.DesignLinkShop;
        default:
          throw new System.InvalidOperationException();
      }
    }
  }
  /// <summary>ライセンス表示UIの共通機能。製品固有のロジックを持たなくて済む機能を実装する。</summary>
  internal abstract class LicenseDialogBase : ProductLicenseBase
  {
    /// <summary>
    /// componentType is ignored, so every handler shows the same About box. Handlers pass this
    /// method as an Action&lt;Type&gt; callback to LicenseDialogForm.
    /// </summary>
    internal override void ShowAboutBox(System.Type componentType)
    {
      AboutBoxForm.Show();
    }
  }

  /// <summary>About ボックスのようにメッセージと OK ボタンだけを表示するダイアログ。</summary>
  internal sealed class AboutBoxForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// The type initializer runs before the first AboutBoxForm is created. This ensures the
    /// LicenseResource strings are injected before InitializeLocallizedInformations reads them.
    /// </summary>
    static AboutBoxForm()
    {
      LicenseStringInjector.InjectTo(typeof (GrapeCity.ActiveReports.Licensing.Resources.LicenseResource));
    }

    /// <summary>メッセージと OK ボタンだけのダイアログを表示する。</summary>
    public static void Show()
    {
      // Creates, shows and disposes a new form on each call. Any exception from building or
      // showing it is caught here, so a failing About box never reaches the caller.
      AboutBoxForm aboutBox = new AboutBoxForm();
      try
      {
        // The result is discarded because the only button is OK.
        int num = (int) aboutBox.ShowDialog();
        aboutBox.Dispose();
      }
      catch (System.Exception ex)
      {
      }
    }

    #region Public Methods

    /// <summary>
    /// Field initializers run before the constructor body, so this value is ready when
    /// InitializeLocallizedInformations reads it.
    /// </summary>
    private string Copyright = LegacyProductInfo.Copyright;

    internal AboutBoxForm()
    {
      // The order matters. InitializeComponent creates the controls, and only then can their
      // designer placeholder texts be replaced. Swapping the two calls would write to null
      // controls.
      this.DoubleBuffered = true;
      this.InitializeComponent();
      this.InitializeLocallizedInformations();
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// アンマネージ リソースを解放し、オプションでマネージ リソースも解放します。
    /// </summary>
    /// <param name="disposing">マネージ リソースとアンマネージ リソースの両方を解放する場合は true。アンマネージ リソースだけを解放する場合は false。</param>
    protected override void Dispose(bool disposing)
    {
      // components is disposed only on an explicit Dispose, not from the finalizer path.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    #endregion Protected Methods

    #region Private Fields

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label _labelProductName;
    private System.Windows.Forms.LinkLabel _linkLabelWebHome;
    private System.Windows.Forms.Label _labelCopyRight;
    private System.Windows.Forms.Label _labelLawInformation;
    private System.Windows.Forms.GroupBox _groupVersionInfomation;
    private System.Windows.Forms.Label _labelAssemblyVersion;
    private System.Windows.Forms.Label _labelFileVersion;
    private System.Windows.Forms.Label _labelAssemblyVersionPrompt;
    private System.Windows.Forms.Label _labelFileVersionPrompt;
    /// <summary>
    /// Stacks the law text above the web link from top to bottom without wrapping. The link
    /// therefore moves down when the law text grows.
    /// </summary>
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Button _buttonOK;

    #endregion Private Fields

    #region Private Methods

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this._labelProductName = new System.Windows.Forms.Label();
      this._linkLabelWebHome = new System.Windows.Forms.LinkLabel();
      this._labelCopyRight = new System.Windows.Forms.Label();
      this._labelLawInformation = new System.Windows.Forms.Label();
      this._groupVersionInfomation = new System.Windows.Forms.GroupBox();
      this._labelAssemblyVersion = new System.Windows.Forms.Label();
      this._labelFileVersion = new System.Windows.Forms.Label();
      this._labelAssemblyVersionPrompt = new System.Windows.Forms.Label();
      this._labelFileVersionPrompt = new System.Windows.Forms.Label();
      this._buttonOK = new System.Windows.Forms.Button();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this._groupVersionInfomation.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // _labelProductName
      // 
      this._labelProductName.AutoSize = true;
      this._labelProductName.BackColor = System.Drawing.Color.Transparent;
      this._labelProductName.Font = new System.Drawing.Font("Meiryo", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      this._labelProductName.Location = new System.Drawing.Point(180, 8);
      this._labelProductName.Name = "_labelProductName";
      this._labelProductName.Size = new System.Drawing.Size(284, 28);
      this._labelProductName.TabIndex = 10;
      this._labelProductName.Text = "InputMan for ASP.NET 3.0J";
      // 
      // _linkLabelWebHome
      // 
      this._linkLabelWebHome.AutoSize = true;
      this._linkLabelWebHome.BackColor = System.Drawing.Color.Transparent;
      this._linkLabelWebHome.Location = new System.Drawing.Point(0, 52);
      this._linkLabelWebHome.Margin = new System.Windows.Forms.Padding(0);
      this._linkLabelWebHome.Name = "_linkLabelWebHome";
      this._linkLabelWebHome.Size = new System.Drawing.Size(168, 18);
      this._linkLabelWebHome.TabIndex = 1;
      this._linkLabelWebHome.TabStop = true;
      this._linkLabelWebHome.Text = "https://www.vendor.example/reports";
      this._linkLabelWebHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkLabelWebHomeLinkClicked);
      // 
      // _labelCopyRight
      // 
      this._labelCopyRight.AutoSize = true;
      this._labelCopyRight.BackColor = System.Drawing.Color.Transparent;
      this._labelCopyRight.Location = new System.Drawing.Point(182, 235);
      this._labelCopyRight.Name = "_labelCopyRight";
      this._labelCopyRight.Size = new System.Drawing.Size(251, 13);
      this._labelCopyRight.TabIndex = 7;
      this._labelCopyRight.Text = "Copyright © 2021 GrapeCity, inc. All rights reserved.";
      // 
      // _labelLawInformation
      // 
      this._labelLawInformation.AutoSize = true;
      this._labelLawInformation.BackColor = System.Drawing.Color.Transparent;
      this._labelLawInformation.Location = new System.Drawing.Point(0, 0);
      this._labelLawInformation.Margin = new System.Windows.Forms.Padding(0);
      this._labelLawInformation.Name = "_labelLawInformation";
      this._labelLawInformation.Size = new System.Drawing.Size(272, 52);
      this._labelLawInformation.TabIndex = 12;
      this._labelLawInformation.Text = "この製品は、日本国著作権法および国際条約によって保護されています。この製品の全部ま" +
    "たは一部を無断で複製したり、正規のライセンスに拠らずランタイムを再配布すると、著作" +
    "権の侵害になりますのでご注意ください。";
      // 
      // _groupVersionInfomation
      // 
      this._groupVersionInfomation.BackColor = System.Drawing.Color.Transparent;
      this._groupVersionInfomation.Controls.Add(this._labelAssemblyVersion);
      this._groupVersionInfomation.Controls.Add(this._labelFileVersion);
      this._groupVersionInfomation.Controls.Add(this._labelAssemblyVersionPrompt);
      this._groupVersionInfomation.Controls.Add(this._labelFileVersionPrompt);
      this._groupVersionInfomation.ForeColor = System.Drawing.Color.Black;
      this._groupVersionInfomation.Location = new System.Drawing.Point(185, 50);
      this._groupVersionInfomation.Name = "_groupVersionInfomation";
      this._groupVersionInfomation.Size = new System.Drawing.Size(264, 69);
      this._groupVersionInfomation.TabIndex = 11;
      this._groupVersionInfomation.TabStop = false;
      this._groupVersionInfomation.Text = "製品の詳細情報";
      // 
      // _labelAssemblyVersion
      // 
      this._labelAssemblyVersion.AutoSize = true;
      this._labelAssemblyVersion.Location = new System.Drawing.Point(173, 37);
      this._labelAssemblyVersion.Name = "_labelAssemblyVersion";
      this._labelAssemblyVersion.Size = new System.Drawing.Size(70, 13);
      this._labelAssemblyVersion.TabIndex = 4;
      this._labelAssemblyVersion.Text = "2.0.2007.207";
      // 
      // _labelFileVersion
      // 
      this._labelFileVersion.AutoSize = true;
      this._labelFileVersion.Location = new System.Drawing.Point(173, 20);
      this._labelFileVersion.Name = "_labelFileVersion";
      this._labelFileVersion.Size = new System.Drawing.Size(70, 13);
      this._labelFileVersion.TabIndex = 3;
      this._labelFileVersion.Text = "2.0.2007.207";
      // 
      // _labelAssemblyVersionPrompt
      // 
      this._labelAssemblyVersionPrompt.AutoSize = true;
      this._labelAssemblyVersionPrompt.Location = new System.Drawing.Point(20, 37);
      this._labelAssemblyVersionPrompt.Name = "_labelAssemblyVersionPrompt";
      this._labelAssemblyVersionPrompt.Size = new System.Drawing.Size(99, 13);
      this._labelAssemblyVersionPrompt.TabIndex = 1;
      this._labelAssemblyVersionPrompt.Text = "アセンブリバージョン:";
      // 
      // _labelFileVersionPrompt
      // 
      this._labelFileVersionPrompt.AutoSize = true;
      this._labelFileVersionPrompt.Location = new System.Drawing.Point(20, 20);
      this._labelFileVersionPrompt.Name = "_labelFileVersionPrompt";
      this._labelFileVersionPrompt.Size = new System.Drawing.Size(89, 13);
      this._labelFileVersionPrompt.TabIndex = 0;
      this._labelFileVersionPrompt.Text = "ファイルバージョン:";
      // 
      // _buttonOK
      // 
      this._buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this._buttonOK.Location = new System.Drawing.Point(374, 319);
      this._buttonOK.Name = "_buttonOK";
      this._buttonOK.Size = new System.Drawing.Size(106, 25);
      this._buttonOK.TabIndex = 0;
      this._buttonOK.Text = "OK";
      this._buttonOK.UseVisualStyleBackColor = true;
      this._buttonOK.Click += new System.EventHandler(this.OnButtonOKClick);
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
      this.flowLayoutPanel1.Controls.Add(this._labelLawInformation);
      this.flowLayoutPanel1.Controls.Add(this._linkLabelWebHome);
      this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      this.flowLayoutPanel1.Location = new System.Drawing.Point(182, 130);
      this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new System.Drawing.Size(273, 102);
      this.flowLayoutPanel1.TabIndex = 13;
      this.flowLayoutPanel1.WrapContents = false;
      // 
      // AboutBoxForm
      // 
      this.AcceptButton = this._buttonOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.CancelButton = this._buttonOK;
      this.ClientSize = new System.Drawing.Size(487, 351);
      this.Controls.Add(this.flowLayoutPanel1);
      this.Controls.Add(this._buttonOK);
      this.Controls.Add(this._labelProductName);
      this.Controls.Add(this._labelCopyRight);
      this.Controls.Add(this._groupVersionInfomation);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutBox";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "InputMan for ASP.NET 3.0J のバージョン情報";
      this._groupVersionInfomation.ResumeLayout(false);
      this._groupVersionInfomation.PerformLayout();
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }


    #region Title

    /// <summary>
    /// The window title embeds the formatted product name, not the raw format string.
    /// </summary>
    private string Title
    {
      get
      {
        return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_DialogTitle, (object) this.Product);
      }
    }

    #endregion

    #region Product

    /// <summary>
    /// Formatted on every read with the major version, using the same formula as
    /// LicenseDialogs.ProductName.
    /// </summary>
    private string Product
    {
      get
      {
        return string.Format(GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_ProductName, (object) GrapeCity.ActiveReports.Win.Internal.LegacyProductInfo.MajorVersion);
      }
    }

    #endregion

    #region WebURL

    /// <summary>
    /// Used both as the link caption and as the target opened on click, so a change here changes
    /// both.
    /// </summary>
    private string WebURL
    {
      get
      {
        return "https://developer.vendor.example/reports";
      }
    }

    #endregion

    #region VersionPrompt

    private string VersionPrompt
    {
      get
      {
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_VersionPrompt;
      }
    }

    #endregion

    #region FileVersionPrompt

    private string FileVersionPrompt
    {
      get
      {
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_FileVersionPrompt;
      }
    }

    #endregion

    #region FileVersion

    /// <summary>
    /// Reads the version resource of the file the executing assembly was loaded from. A
    /// ProductVersion containing a hyphen is shown as is; otherwise FileVersion is used. Example:
    /// ProductVersion "15.0.1-rc" is displayed unchanged, while "15.0.1" falls through to
    /// FileVersion.
    /// </summary>
    private string FileVersion
    {
      get
      {
        System.Diagnostics.FileVersionInfo fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
        if (fileVersion.ProductVersion.Contains("-"))
          return fileVersion.ProductVersion;
        return fileVersion.FileVersion;
      }
    }

    #endregion

    #region AssemblyVersionPrompt

    private string AssemblyVersionPrompt
    {
      get
      {
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_AssemblyVersionPrompt;
      }
    }

    #endregion

    #region AssemblyVersion

    /// <summary>
    /// The version comes from the assembly that defines this form. The null-conditional returns
    /// null when the name has no version.
    /// </summary>
    private string AssemblyVersion
    {
      get
      {
        return this.GetType().Assembly.GetName().Version?.ToString();
      }
    }

    #endregion

    #region LawInformation

    internal string LawInformation
    {
      get
      {
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_LawInformation;
      }
    }

    #endregion

    #region OKButtonCaption

    internal string OKButtonCaption
    {
      get
      {
        return GrapeCity.ActiveReports.Licensing.Resources.LicenseResource.About_OKButtonCaption;
      }
    }

    #endregion

    /// <summary>
    /// Overwrites every designer placeholder text with localized or computed values, then loads the
    /// icon and the background from embedded resource streams. The background is rendered at the
    /// form's current outer Size, so this must run after InitializeComponent has set ClientSize.
    /// </summary>
    private void InitializeLocallizedInformations()
    {
      this.Text = this.Title;
      this._labelProductName.Text = this.Product;
      this._groupVersionInfomation.Text = this.VersionPrompt;
      this._labelFileVersionPrompt.Text = this.FileVersionPrompt;
      this._labelFileVersion.Text = this.FileVersion;
      this._labelAssemblyVersionPrompt.Text = this.AssemblyVersionPrompt;
      this._labelAssemblyVersion.Text = this.AssemblyVersion;
      this._linkLabelWebHome.Text = this.WebURL;
      this._labelCopyRight.Text = this.Copyright;
      this._labelLawInformation.Text = this.LawInformation;
      this._buttonOK.Text = this.OKButtonCaption;
      this.Icon = new System.Drawing.Icon(LicenseAssets.GetResourceStream("ActiveReports.ico"));
      this.BackgroundImage = AboutBoxForm.GetBackgroundImage(this.Size);
    }

    /// <summary>
    /// Builds a bitmap the size of the form and fills it with near-white. It then draws the
    /// embedded PNG scaled from 96-dpi units to the measured resolution, 31 units from the left and
    /// 50 units above the picture's bottom edge. Example at 144 dpi with a 100-pixel-high PNG: the
    /// drawn height is 150 and the top is height minus GetSize(150, 144), which is height minus
    /// 225. The returned image is not disposed here; the form keeps it as its BackgroundImage.
    /// </summary>
    private static System.Drawing.Image GetBackgroundImage(System.Drawing.Size size)
    {
      System.Drawing.PointF dpi = AboutBoxForm.GetDpi();
      int width = size.Width;
      int height = size.Height;
      System.Drawing.Image image1 = (System.Drawing.Image) new System.Drawing.Bitmap(width, height);
      using (System.Drawing.Image image2 = System.Drawing.Image.FromStream(LicenseAssets.GetResourceStream("ActiveReportsAboutBackGround.png")))
      {
        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(image1))
        {
          graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
          graphics.Clear(System.Drawing.Color.FromArgb((int) byte.MaxValue, 252, 252, 252));
          graphics.DrawImage(image2, new System.Drawing.Rectangle(AboutBoxForm.GetSize(31, dpi.X), height - AboutBoxForm.GetSize(image2.Height + 50, dpi.Y), AboutBoxForm.GetSize(image2.Width, dpi.X), AboutBoxForm.GetSize(image2.Height, dpi.Y)));
        }
      }
      return image1;
    }

    /// <summary>
    /// Takes the resolution GDI+ assigns to a new 1x1 bitmap. That resolution serves as the scale
    /// factor for drawing.
    /// </summary>
    private static System.Drawing.PointF GetDpi()
    {
      using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
        return new System.Drawing.PointF(bitmap.HorizontalResolution, bitmap.VerticalResolution);
    }

    /// <summary>
    /// Scales a 96-dpi length to the given DPI and truncates toward zero. Example: 31 at 120 dpi
    /// gives 38.75, which becomes 38.
    /// </summary>
    private static int GetSize(int size, float dpi)
    {
      return (int) ((double) size * (double) dpi / 96.0);
    }

    /// <summary>
    /// The button's DialogResult is already OK, so closing here only ends the modal loop.
    /// </summary>
    private void OnButtonOKClick(object sender, System.EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Opens WebURL through the shell so the default handler for the address is used. Any failure
    /// to start it is ignored.
    /// </summary>
    private void OnLinkLabelWebHomeLinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      try
      {
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
        {
          FileName = this.WebURL,
          UseShellExecute = true
        });
      }
      catch
      {
      }
    }
    #endregion Private Methods
  }

  /// <summary>ライセンス表示UIの共通機能(Web系)。Web製品固有のロジック(WebLicenseErrorCdoe関連)。</summary>
  internal class WebLicenseHandler : LicenseDialogBase
  {
    /// <summary>
    /// Set once in the constructor. Because it is get-only, a handler never changes feature after
    /// it is built.
    /// </summary>
    internal override GrapeCity.Licenses.Features FeatureRequired { get; }

    /// <summary>FeatureRequiredを設定する</summary>
    public WebLicenseHandler(GrapeCity.Licenses.Features featuresRequired)
    {
      this.FeatureRequired = featuresRequired;
    }

    /// <summary>デザイン時にダイアログを生成して表示する。</summary>
    internal override void ShowDesignTimeLicenseDialog(
      System.Type componentType,
      LicenseInfo license,
      object instance)
    {
      // No assembly is passed, and ShowAboutBox is supplied as the callback for the dialog's About
      // action.
      LicenseDialogForm.ShowDialog(new System.Action<System.Type>(this.ShowAboutBox), componentType, license, (System.Reflection.Assembly) null, instance);
    }

    /// <summary>EndApplicationメッセージを取得する</summary>
    internal override string GetEndApplicationMessage(LicenseInfo license, System.Type componentType)
    {
      // A null or empty base message is returned unchanged. Otherwise it is wrapped in the web
      // message format together with the major version.
      string endApplicationMessage = base.GetEndApplicationMessage(license, componentType);
      if (string.IsNullOrEmpty(endApplicationMessage))
        return endApplicationMessage;
      return string.Format(GrapeCity.ActiveReports.Licensing.Strings.Exception_WebLicenseMessage, (object) endApplicationMessage, (object) GrapeCity.ActiveReports.Win.Internal.LegacyProductInfo.MajorVersion);
    }

    /// <summary>ライセンスのエラーを知らせる。</summary>
    internal override void OnError(System.ComponentModel.LicenseUsageMode usageMode, System.Type type)
    {
      // This always throws, whatever usageMode is, so OnError never returns normally for web
      // handlers.
      string webErrorCodeMessage = WebLicenseHandler.GetWebErrorCodeMessage();
      throw new System.ComponentModel.LicenseException(type, (object) null, webErrorCodeMessage);
    }

    /// <summary>
    /// Applies the same wrapping as GetEndApplicationMessage, but to ErrorCodeMessage. An empty
    /// message stays empty.
    /// </summary>
    private static string GetWebErrorCodeMessage()
    {
      string webErrorCodeMessage = GrapeCity.ActiveReports.Licensing.Strings.ErrorCodeMessage;
      if (string.IsNullOrEmpty(webErrorCodeMessage))
        return webErrorCodeMessage;
      return string.Format(GrapeCity.ActiveReports.Licensing.Strings.Exception_WebLicenseMessage, (object) webErrorCodeMessage, (object) GrapeCity.ActiveReports.Win.Internal.LegacyProductInfo.MajorVersion);
    }

    /// <summary>Webランタイムライセンスの取得</summary>
    internal override LicenseInfo GetRunTimeLicense(System.Type type)
    {
      // If the base lookup finds no run-time license, the design-time license is used instead.
      LicenseInfo runTimeLicense = base.GetRunTimeLicense(type);
      if (runTimeLicense != null)
        return runTimeLicense;
      return this.GetDesignTimeLicense(type);
    }
  }

  /// <summary>ライセンス表示UIの機能実装部分：デザイナ</summary>
  internal class DesignerLicenseHandler : FeatureLicenseBase
  {
    internal override GrapeCity.Licenses.Features FeatureRequired
    {
      get
      {
        return GrapeCity.Licenses.Features.WinDesigner;
      }
    }

    /// <summary>
    /// True when the license grants WinDesigner. Otherwise it is true only in app-tools licensing
    /// mode when IsValid also accepts the license.
    /// </summary>
    public static bool IsLicensed(System.ComponentModel.License license)
    {
      if (!LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.WinDesigner))
        return LicenseEnvironment.IsAppToolsLicensingMode && DesignerLicenseHandler.IsValid(license);
      return true;
    }

    private static bool IsValid(System.ComponentModel.License license)
    {
      // A null license or one that is not an InfoLicense fails the pattern and gives false. An
      // InfoLicense passes only if it is non-empty, exists, is valid and is not expired.
      if (license is InfoLicense infoLicense)
      {
        if (!infoLicense.Info.IsEmpty && infoLicense.Info.Exist && infoLicense.Info.Valid)
          return !infoLicense.Info.Expired;
      }
      return false;
    }

    internal override bool ShouldShowDialog(
      System.ComponentModel.LicenseUsageMode usageMode,
      LicenseInfo license,
      object instance)
    {
      // For a non-trial license, no dialog is shown when the instance type's short name is
      // EditorPane or ReportWizardService. A null instance, or a trial license, always defers to
      // the base decision.
      if (!license.IsTrial)
      {
        switch (instance?.GetType().Name)
        {
          case "EditorPane":
          case "ReportWizardService":
            return false;
        }
      }
      return base.ShouldShowDialog(usageMode, license, instance);
    }
  }

  /// <summary>ライセンス表示UIの機能実装部分：独立エディタペイン</summary>
  internal sealed class EditorPaneLicenseHandler : FeatureLicenseBase
  {
    internal override GrapeCity.Licenses.Features FeatureRequired
    {
      get
      {
        return GrapeCity.Licenses.Features.EditorPane;
      }
    }

    public static bool IsLicensed(System.ComponentModel.License license)
    {
      // Checks only the EditorPane feature. There is no app-tools fallback here, unlike the
      // designer check.
      return LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.EditorPane);
    }
  }

  /// <summary>ライセンス表示UIの機能実装部分：ビューア</summary>
  internal class ViewerLicenseHandler : FeatureLicenseBase
  {
    internal override GrapeCity.Licenses.Features FeatureRequired
    {
      get
      {
        return GrapeCity.Licenses.Features.WinViewer;
      }
    }

    internal override bool AllowShowDialog(
      System.ComponentModel.LicenseUsageMode usageMode,
      LicenseInfo license,
      object instance)
    {
      // With no instance there is never a dialog, whatever the license state.
      if (instance == null)
        return false;
      return base.AllowShowDialog(usageMode, license, instance);
    }
  }

  /// <summary>ライセンス表示UIの機能実装部分:Webでないもの</summary>
  internal abstract class FeatureLicenseBase : LicenseDialogBase
  {
    internal override bool AllowShowDialog(
      System.ComponentModel.LicenseUsageMode usageMode,
      LicenseInfo license,
      object instance)
    {
      // In app-tools licensing mode a dialog is always allowed, and the base checks are skipped.
      if (LicenseEnvironment.IsAppToolsLicensingMode)
        return true;
      return base.AllowShowDialog(usageMode, license, instance);
    }

    internal override void ShowDesignTimeLicenseDialog(
      System.Type componentType,
      LicenseInfo license,
      object instance)
    {
      LicenseDialogForm.ShowDialog(new System.Action<System.Type>(this.ShowAboutBox), componentType, license, (System.Reflection.Assembly) null, instance);
    }

    internal override void ShowRunTimeLicenseDialog(
      System.Type type,
      LicenseInfo license,
      System.Reflection.Assembly assembly,
      object instance)
    {
      // Only an Abort result from the dialog leads to EndApplication, which is called with the
      // license's own usage mode rather than a fixed one.
      if (LicenseDialogForm.ShowDialog(new System.Action<System.Type>(this.ShowAboutBox), type, license, assembly, instance) == System.Windows.Forms.DialogResult.Abort)
        this.EndApplication(license.UsageMode, type, license);
    }

    internal override void EndApplication(
      System.ComponentModel.LicenseUsageMode usageMode,
      System.Type type,
      LicenseInfo license)
    {
      // Outside the license compiler and at run time, the process exits with code 0. If Exit
      // throws, the catch falls through to the base behaviour. In every other case only the base
      // runs.
      if (!LicenseProviderBase<ActiveReportsProduct>.IsLicenseCompiler && usageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        try
        {
          System.Environment.Exit(0);
          return;
        }
        catch (System.Exception ex)
        {
        }
      }
      base.EndApplication(usageMode, type, license);
    }

    /// <summary>Winランタイムライセンスの取得。</summary>
    internal override LicenseInfo GetRunTimeLicense(System.Type type)
    {
      // In app-tools licensing mode the design-time license also serves at run time.
      if (LicenseEnvironment.IsAppToolsLicensingMode)
        return this.GetDesignTimeLicense(type);
      return base.GetRunTimeLicense(type);
    }
  }
}
