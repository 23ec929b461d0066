/*
 * Builds and shows a modal Windows Forms dialog that describes a component's license state. The
 * static ShowDialog entry point constructs the form. The constructor lays out the controls in
 * InitializeComponent and then fills them from the LicenseInfo2 value. InitializeListView decides
 * whether the panel of professional components appears, and InitializeResource sets the header
 * icon, colors and texts, then adds the body links and footer links. Design-time usage adds an
 * About button, clickable body links and an activation-tool footer link; other modes get only the
 * documentation, FAQ and contact links, which open through GoToLink.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Security;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
  using View = System.Windows.Forms.View;

  /// <summary>
  /// Dialog box that shows the license state of a component.
  /// </summary>
  internal class LicenseDialog : Form
  {
    /// <summary>
    /// Runs once before the first instance is built, so LicenseResource already has its resources
    /// when the constructor reads its images and strings.
    /// </summary>
    static LicenseDialog() { ResourceInjector.InjectTo(typeof(LicenseResource)); }
    /// <summary>
    /// Callback supplied by the caller; the About button passes it the component type instead of
    /// opening an about box itself.
    /// </summary>
    readonly Action<Type> _showAboutBoxFn;
    Type _componentType;
    /// <summary>
    /// Cleared after the first activation, so only the first activation moves focus to OK.
    /// </summary>
    bool _firstTime = true;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.ListView listView1;
    private System.Windows.Forms.ListView listView2;
    private System.Windows.Forms.ListView listView3;
    private System.Windows.Forms.LinkLabel bodyText;
    private System.Windows.Forms.FlowLayoutPanel bodyLayoutPanel;
    private System.Windows.Forms.PictureBox headerIcon;
    private System.Windows.Forms.Label headerText;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button aboutButton;
    private System.Windows.Forms.Panel footerPanel;
    private System.Windows.Forms.Panel headerPanel;

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseDialog"/> class.
    /// </summary>
    public LicenseDialog(Action<Type> showAboutBoxFn, Type componentType, LicenseInfo2 licenseInfo, Assembly licenseLocation, object instance)
    {
      _showAboutBoxFn = showAboutBoxFn;
      _componentType = componentType;
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // InitializeComponent must run first, because both initializers below write to controls it
      // creates.
      InitializeListView(licenseInfo);
      InitializeResource(componentType, licenseInfo, licenseLocation, instance);
      // Keeps the dialog above other windows even though it may be opened from a WPF host.
      TopMost = true;
    }

    /// <summary>
    /// Shows the panel that advertises professional components only for licenses below the
    /// professional tier. It stays hidden for an expired subscription, a PRO license or a trial,
    /// and the early returns skip loading any images in those cases.
    /// </summary>
    private void InitializeListView(LicenseInfo2 licenseInfo)
    {
      panel1.Visible = false;
      if (licenseInfo.IsSubscription)
      {
        if (licenseInfo.Expired)
        {
          return;
        }
      }
      if (licenseInfo.IsPRO || licenseInfo.IsTrial)
      {
        return;
      }
      // Reached only for a non-PRO, non-trial license whose subscription, if any, has not expired.
      panel1.Visible = true;
      // Images are added in a fixed order, and the item indexes below refer to it: 0 PDF export, 1
      // designer, 2 DOCX export, 3 web designer, 4 JS viewer, and 5, which reuses the web-designer
      // image. Magenta pixels become transparent.
      imageList1.Images.Add(Image.FromStream(LicenseResource.PDFExport), Color.Magenta);
      imageList1.Images.Add(Image.FromStream(LicenseResource.ReportDesigner), Color.Magenta);
      imageList1.Images.Add(Image.FromStream(LicenseResource.DocxExport), Color.Magenta);
      imageList1.Images.Add(Image.FromStream(LicenseResource.ReportWebDesigner), Color.Magenta);
      imageList1.Images.Add(Image.FromStream(LicenseResource.ReportJSViewer), Color.Magenta);
      imageList1.Images.Add(Image.FromStream(LicenseResource.ReportWebDesigner), Color.Magenta);

      listView1.View = View.List;
      listView1.SmallImageList = imageList1;
      listView1.Enabled = false;
      listView1.BorderStyle = BorderStyle.None;
      // The lists are disabled, so they act as read-only icon displays; index 4 gives both entries
      // the JS viewer image.
      listView1.Items.Add(LicenseResource.ReportJSViewerComponent, 4);
      listView1.Items.Add(LicenseResource.BlazorComponent, 4);

      listView2.View = View.List;
      listView2.Enabled = false;
      listView2.SmallImageList = imageList1;
      listView2.BorderStyle = BorderStyle.None;
      listView2.Items.Add(LicenseResource.ReportDesignerComponent, 1);
      
      listView2.Items.Add(LicenseResource.ReportWebDesignerComponent, 3);


      listView2.Items.Add(LicenseResource.BlazorDesigner, 5);

      listView3.View = View.List;
      listView3.Enabled = false;
      listView3.SmallImageList = imageList1;
      listView3.BorderStyle = BorderStyle.None;
      listView3.Items.Add(LicenseResource.PDFExportComponent, 0);
      listView3.Items.Add(LicenseResource.DocxExportComponent, 2);
      label1.Text = LicenseResource.ActiveReportsProfessionalComponnetsMessage;
    }

    protected override void OnActivated(EventArgs e)
    {
      if (_firstTime)
      {
        // The following line requires foreground window permission, hence we use try-catch
        // https://github.com/dotnet/runtime/issues/42577
        try { okButton.Focus(); }
        catch (SecurityException) { }
        _firstTime = false;
      }
      base.OnActivated(e);
    }

    /// <summary>
    /// Setup the localized/globalized aspects of the license dialog box.
    /// </summary>
    protected virtual void InitializeResource(Type componentType, LicenseInfo2 licenseInfo, Assembly licenseLocation,
      object instance)
    {
      //Set icon and position
      LicenseDialogKind dialogKind = LicenseDialogText.GetDialogKind(licenseInfo);
      // Info gets a green header with white text; Warning and Error both get orange with black
      // text and differ only in icon. Any other kind leaves the header as designed.
      switch (dialogKind)
      {
        case LicenseDialogKind.Info:
          headerIcon.Image = new System.Drawing.Bitmap(LicenseResource.info);
          headerPanel.BackColor = Color.Green;
          headerText.ForeColor = Color.White;
          break;
        case LicenseDialogKind.Warning:
          headerIcon.Image = new System.Drawing.Bitmap(LicenseResource.warning);
          headerPanel.BackColor = Color.Orange;
          headerText.ForeColor = Color.Black;
          break;
        case LicenseDialogKind.Error:
          headerIcon.Image = new System.Drawing.Bitmap(LicenseResource.error);
          headerPanel.BackColor = Color.Orange;
          headerText.ForeColor = Color.Black;
          break;
      }

      Icon = new Icon(LicenseAssets.GetResourceStream("SOLDENIX.ico"));
      //Set Labels
      Text = LicenseDialogText.GetDialogTitle(licenseInfo);
      headerText.Text = LicenseDialogText.GetDialogHeaderText(componentType, licenseInfo);
      // Scales the header font by a quarter over the default, for example 9 pt becomes 11.25 pt.
      headerText.Font = new Font(Control.DefaultFont.FontFamily, Control.DefaultFont.Size * 1.25f);

      // The About button is shown only at design time; its handler forwards to _showAboutBoxFn.
      aboutButton.Visible = licenseInfo.UsageMode == LicenseUsageMode.Designtime;
      aboutButton.Text = LicenseResource.AboutButtonText;
      aboutButton.Click += new EventHandler(ShowAboutBox);
      okButton.Text = LicenseResource.OKButtonText;

      string dlgBodyText = LicenseDialogText.GetDialogBodyText(componentType, licenseInfo);
      InitBodyTextAndLinks(licenseInfo, dlgBodyText);
      InitFooterLinks(licenseInfo);
    }

    private void bodyText_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // LinkData holds the target set when the link was added; a non-string value gives null.
      string link = e.Link.LinkData as string;
      GoToLink(link);
    }

    /// <summary>
    /// Launches Activate Tool.
    /// </summary>
    protected void RunActivateTool(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // If the tool could not be started, an error box explains this, titled with the product name
      // and major version.
      bool runDeveloperTool = LicenseHelper.RunActivateTool();

      if (!runDeveloperTool)
      {
        DialogResult dialogResult = MessageBox.Show(this, LicenseResource.LicenseManagerNotFound,
          string.Format(LicenseResource.About_ProductName, ProductInfo2.MajorVersion), MessageBoxButtons.OK,
          MessageBoxIcon.Error);

      }
    }

    /// <summary>
    /// Initializes the body text and link data.
    /// </summary>
    /// <param name="licenseInfo"></param>
    /// <param name="dlgBodyText"></param>
    private void InitBodyTextAndLinks(LicenseInfo2 licenseInfo, string dlgBodyText)
    {

      bodyText.Text = dlgBodyText;
      // Sets an empty link area, so no part of the text is clickable until explicit Links are
      // added below.
      bodyText.LinkArea = new LinkArea(0, 0);
      string salesTeamEmail = "sales@vendor.example";
      string orderOnlineLink = LicenseResource.OrderOnlineText;
      string supportEmail = "support@vendor.example";
      if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
      {
        // The click handler is attached only at design time, so in other usage modes the body text
        // never reacts to clicks.
        bodyText.LinkClicked += new LinkLabelLinkClickedEventHandler(bodyText_LinkClicked);
        // An expired, non-trial subscription links the phrase "license manager" to
        // LicenseHelper.SA3Path. Any other expired license instead gets links for whichever of the
        // sales address, order-online text and support address appear in the body.
        if (licenseInfo.IsSubscription && licenseInfo.Expired && !licenseInfo.IsTrial)
        {
          string linkLabelText = ("license manager");
          int linkLabelIndex = bodyText.Text.IndexOf(linkLabelText);
          int linkLabelLength = linkLabelText.Length;
          bodyText.Links.Add(linkLabelIndex, linkLabelLength, LicenseHelper.SA3Path);
        }
        else if (licenseInfo.Expired)
        {
          // Each link is added only when the body contains that string, compared without regard to
          // case; addresses open through a mailto target.
          if (dlgBodyText.ToUpperInvariant().Contains(salesTeamEmail.ToUpperInvariant()))
          {
            bodyText.Links.Add(dlgBodyText.IndexOf(salesTeamEmail, StringComparison.InvariantCultureIgnoreCase), salesTeamEmail.Length, "mailto:" + salesTeamEmail);
          }

          if (dlgBodyText.ToUpperInvariant().Contains(orderOnlineLink.ToUpperInvariant()))
          {
            bodyText.Links.Add(dlgBodyText.IndexOf(orderOnlineLink), orderOnlineLink.Length,
              "https://vendor.example/pricing");
          }

          if (dlgBodyText.ToUpperInvariant().Contains(supportEmail.ToUpperInvariant()))
          {
            bodyText.Links.Add(dlgBodyText.IndexOf(supportEmail, StringComparison.InvariantCultureIgnoreCase), supportEmail.Length, "mailto:" + supportEmail);
          }
        }
      }
    }

    /// <summary>
    /// Design time adds the activation-tool link first; both branches then add the same
    /// documentation, FAQ and contact-sales links.
    /// </summary>
    private void InitFooterLinks(LicenseInfo2 licenseInfo)
    {
      if (licenseInfo.UsageMode == LicenseUsageMode.Designtime)
      {
        AddFooterLink(LicenseResource.DesignLinkRunActivateTool, 0, RunActivateTool);
        AddFooterLink(LicenseResource.LicensingDocumentation, 1, GotoLicensingDocs);
        AddFooterLink(LicenseResource.LicensingFAQ, 2, GotoLicensingFAQ);
        AddFooterLink(LicenseResource.ContactSalesLink, 3, GotoContactSalesLink);
      }
      else
      {
        AddFooterLink(LicenseResource.LicensingDocumentation, 1, GotoLicensingDocs);
        AddFooterLink(LicenseResource.LicensingFAQ, 2, GotoLicensingFAQ);
        AddFooterLink(LicenseResource.ContactSalesLink, 3, GotoContactSalesLink);
      }
    }

    /// <summary>
    /// Adds footer link to bodyLayoutPanel
    /// </summary>
    /// <param name="linkText"></param>
    /// <param name="index"></param>
    /// <param name="clickHandler"></param>
    private void AddFooterLink(string linkText, int index, LinkLabelLinkClickedEventHandler clickHandler)
    {
      // Each link is a separate LinkLabel appended to bodyLayoutPanel. Its top-down flow stacks
      // the links after the body text and the components panel.
      LinkLabel link = new LinkLabel();
      link.Text = linkText;
      link.AutoSize = true;
      link.Visible = true;

      if (clickHandler != null)
      {
        link.LinkClicked += clickHandler;
      }
      // Horizontal margin of 10 indents the footer links from the panel edges.
      link.Margin = new Padding(10, 0, 10, 0);
      bodyLayoutPanel.Controls.Add(link);
    }

    /// <summary>
    /// Launches the default browser with the licensing documentation
    /// </summary>
    protected void GotoLicensingDocs(object sender, LinkLabelLinkClickedEventArgs e)
    {
      GoToLink("https://vendor.example/docs/licensing");
    }

    /// <summary>
    /// Launches the default browser with the licensing FAQ
    /// </summary>
    protected void GotoLicensingFAQ(object sender, LinkLabelLinkClickedEventArgs e)
    {
      GoToLink("https://vendor.example/licensing");
    }

    /// <summary>
    /// Launches the default browser to what the user a list of products and contact sales 
    /// </summary>
    protected void GotoContactSalesLink(object sender, LinkLabelLinkClickedEventArgs e)
    {
      GoToLink("https://vendor.example/contact");
    }

    /// <summary>
    /// Hands the target (web address, mailto target or path) to the shell so its default handler
    /// opens it. Any failure to launch is swallowed, so a missing handler does not break the
    /// dialog.
    /// </summary>
    private void GoToLink(string url)
    {
      try
      {
        Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = url, UseShellExecute = true });
      }
      catch
      {
      }
    }

    /// <summary>
    /// Raised only by aboutButton, which is visible only at design time.
    /// </summary>
    protected void ShowAboutBox(object sender, EventArgs e)
    {
      _showAboutBoxFn(_componentType);
    }

    private void LicenseDialog_Load(object sender, EventArgs e)
    {
      // Scales label1 from a 96-DPI layout to the screen DPI, read from a one-pixel bitmap's
      // Graphics. At 144 DPI, a 390×31 label becomes 585×46.
      using (var g = Graphics.FromImage(new Bitmap(1, 1)))
        label1.Size = new Size((int)(label1.Size.Width * g.DpiX / 96), (int)(label1.Size.Height * g.DpiY / 96));
    }

    /// <summary>
    /// Shows the license dialog box.
    /// </summary>
    public static DialogResult ShowDialog(Action<Type> showAboutBox, Type componentType, LicenseInfo2 licenseInfo, Assembly licenseLocation, object instance)
    {
      // Any exception while showing the dialog is swallowed, and the method then returns
      // DialogResult.None instead of a user choice.
      LicenseDialog dlg = new LicenseDialog(showAboutBox, componentType, licenseInfo, licenseLocation, instance);
      try
      {
        return dlg.ShowDialog();
      }
      catch (Exception)
      {
      }
      return DialogResult.None;
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns imageList1, so disposing it also releases the images loaded in
      // InitializeListView.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      headerPanel = new System.Windows.Forms.Panel();
      headerText = new System.Windows.Forms.Label();
      headerIcon = new System.Windows.Forms.PictureBox();
      footerPanel = new System.Windows.Forms.Panel();
      aboutButton = new System.Windows.Forms.Button();
      okButton = new System.Windows.Forms.Button();
      bodyLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
      bodyText = new System.Windows.Forms.LinkLabel();
      flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      panel1 = new System.Windows.Forms.Panel();
      listView1 = new System.Windows.Forms.ListView();
      listView2 = new System.Windows.Forms.ListView();
      listView3 = new System.Windows.Forms.ListView();
      label1 = new System.Windows.Forms.Label();
      imageList1 = new System.Windows.Forms.ImageList(components);
      headerPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)headerIcon).BeginInit();
      footerPanel.SuspendLayout();
      bodyLayoutPanel.SuspendLayout();
      panel1.SuspendLayout();
      SuspendLayout();

      // 
      // headerPanel
      // 
      headerPanel.AutoSize = true;
      headerPanel.Controls.Add(headerText);
      headerPanel.Controls.Add(headerIcon);
      headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
      headerPanel.Location = new System.Drawing.Point(0, 0);
      headerPanel.Name = "headerPanel";
      headerPanel.Padding = new System.Windows.Forms.Padding(2);
      headerPanel.Size = new System.Drawing.Size(400, 50);
      headerPanel.TabIndex = 0;
      // 
      // headerText
      // 
      headerText.AutoSize = true;
      headerText.Location = new System.Drawing.Point(48, 7);
      headerText.Margin = new System.Windows.Forms.Padding(0, 5, 5, 5);
      headerText.MaximumSize = new System.Drawing.Size(345, 0);
      headerText.MinimumSize = new System.Drawing.Size(345, 0);
      headerText.Name = "headerText";
      headerText.Size = new System.Drawing.Size(345, 15);
      headerText.TabIndex = 0;
      // 
      // headerIcon
      // 
      headerIcon.Location = new System.Drawing.Point(7, 7);
      headerIcon.Margin = new System.Windows.Forms.Padding(5);
      headerIcon.Name = "headerIcon";
      headerIcon.Size = new System.Drawing.Size(36, 36);
      headerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      headerIcon.TabIndex = 0;
      headerIcon.TabStop = false;
      // 
      // footerPanel
      // 
      footerPanel.AutoSize = true;
      footerPanel.Controls.Add(aboutButton);
      footerPanel.Controls.Add(okButton);
      footerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      footerPanel.Location = new System.Drawing.Point(0, 286);
      footerPanel.Name = "footerPanel";
      footerPanel.Size = new System.Drawing.Size(400, 38);
      footerPanel.TabIndex = 2;
      // 
      // aboutButton
      // 
      aboutButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Bottom)));
      aboutButton.AutoSize = true;
      aboutButton.Location = new System.Drawing.Point(7, 7);
      aboutButton.Margin = new System.Windows.Forms.Padding(5);
      aboutButton.Name = "aboutButton";
      aboutButton.Size = new System.Drawing.Size(80, 24);
      aboutButton.TabIndex = 0;
      aboutButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
      okButton.AutoSize = true;
      okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      okButton.Location = new System.Drawing.Point(313, 7);
      okButton.Margin = new System.Windows.Forms.Padding(5);
      okButton.Name = "okButton";
      okButton.Size = new System.Drawing.Size(80, 24);
      okButton.TabIndex = 1;
      okButton.UseVisualStyleBackColor = true;
      // 
      // bodyLayoutPanel
      // 
      bodyLayoutPanel.AutoSize = true;
      bodyLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      bodyLayoutPanel.Controls.Add(bodyText);
        bodyLayoutPanel.Controls.Add(flowLayoutPanel1);
        bodyLayoutPanel.Controls.Add(panel1);
      bodyLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      bodyLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
      bodyLayoutPanel.Location = new System.Drawing.Point(0, 50);
      bodyLayoutPanel.Name = "bodyLayoutPanel";
      bodyLayoutPanel.Padding = new System.Windows.Forms.Padding(2);
      bodyLayoutPanel.Size = new System.Drawing.Size(400, 236);
      bodyLayoutPanel.TabIndex = 1;
      bodyLayoutPanel.WrapContents = false;
      // 
      // bodyText
      // 
      bodyText.AutoSize = true;
      bodyText.Location = new System.Drawing.Point(7, 7);
      bodyText.Margin = new System.Windows.Forms.Padding(5);
      bodyText.MaximumSize = new System.Drawing.Size(386, 0);
      bodyText.MinimumSize = new System.Drawing.Size(386, 55);
      bodyText.Name = "bodyText";
      bodyText.Size = new System.Drawing.Size(386, 55);
      bodyText.TabIndex = 0;
      // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            flowLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            flowLayoutPanel1.Dock = DockStyle.Fill;
            flowLayoutPanel1.FlowDirection = FlowDirection.LeftToRight;
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.TabIndex = 6;
      this.flowLayoutPanel1.Controls.Add(this.listView1);
      this.flowLayoutPanel1.Controls.Add(this.listView2);
            this.flowLayoutPanel1.Controls.Add(this.listView3);
            // 
      // panel1
      // 
      panel1.AutoSize = true;
            panel1.Controls.Add(this.flowLayoutPanel1);
            panel1.Controls.Add(label1);
      panel1.Dock = System.Windows.Forms.DockStyle.Top;
      panel1.Location = new System.Drawing.Point(5, 76);
      panel1.Name = "panel1";
      panel1.Size = new System.Drawing.Size(390, 97);
      panel1.TabIndex = 7;
      // 
            // listView1
            // 
            listView1.Name = "listView1";
            listView1.Size = new System.Drawing.Size(120, 69);
            listView1.TabIndex = 3;
            listView1.UseCompatibleStateImageBehavior = false;
            // 
            // listView2
            // 
            listView2.Name = "listView2";
            listView2.Size = new System.Drawing.Size(150, 69);
            listView2.TabIndex = 4;
            listView2.UseCompatibleStateImageBehavior = false;
            // 
            // listView3
            // 
            listView3.Name = "listView3";
            listView3.Size = new System.Drawing.Size(120, 69);
            listView3.TabIndex = 5;
            listView3.UseCompatibleStateImageBehavior = false;
            // 
      // label1
      // 
      label1.Dock = System.Windows.Forms.DockStyle.Top;
      label1.Location = new System.Drawing.Point(0, 0);
      label1.Name = "label1";
      label1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
      label1.Size = new System.Drawing.Size(390, 31);
      label1.TabIndex = 2;
      // 
      // imageList1
      // 
      imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      imageList1.ImageSize = new System.Drawing.Size(16, 16);
      imageList1.TransparentColor = System.Drawing.Color.Magenta;
      // 
      // LicenseDialog
      // 
      AcceptButton = okButton;
      AutoScaleMode = AutoScaleMode.Inherit;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      BackColor = System.Drawing.SystemColors.Window;
      ClientSize = new System.Drawing.Size(400, 324);
      Controls.Add(bodyLayoutPanel);
      Controls.Add(footerPanel);
      Controls.Add(headerPanel);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "LicenseDialog";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      Load += new System.EventHandler(this.LicenseDialog_Load);
      headerPanel.ResumeLayout(false);
      headerPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)headerIcon).EndInit();
      footerPanel.ResumeLayout(false);
      footerPanel.PerformLayout();
      bodyLayoutPanel.ResumeLayout(false);
      bodyLayoutPanel.PerformLayout();
      panel1.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }
	#endregion
	}
}
