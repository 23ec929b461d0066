/*
 * Shows a modal About dialog whose captions come from localized resources and assembly metadata,
 * replacing the designer placeholders. Construction order matters: the static constructor prepares
 * LicenseResource, InitializeComponent builds the controls, and InitializeLocallizedInformations
 * then overwrites every caption and paints a DPI-scaled background. Show is the entry point, and
 * the OK button serves as both the Accept and the Cancel button.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class AboutBoxForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Label _labelProductName;
        private LinkLabel _linkLabelWebHome;
        private Label _labelCopyRight;
        private Label _labelLawInformation;
        private GroupBox _groupVersionInfomation;
        private Label _labelAssemblyVersion;
        private Label _labelFileVersion;
        private Label _labelAssemblyVersionPrompt;
        private Label _labelFileVersionPrompt;
        private FlowLayoutPanel flowLayoutPanel1;
        private Button _buttonOK;

        /// <summary>
        /// Runs once, before the first instance or Show call, so the injection comes before every
        /// LicenseResource read below.
        /// </summary>
        static AboutBoxForm()
        {
            ResourceInjector.InjectTo(typeof(LicenseResource));
        }

        public static void Show()
        {
            // Exceptions from building or showing the form are swallowed, so callers get no sign
            // of failure. Dispose is called explicitly because a form shown with ShowDialog is
            // only hidden when it closes.
            AboutBoxForm form = new AboutBoxForm();
            try
            {
                form.ShowDialog();
                form.Dispose();
            }
            catch(Exception)
            {
            }
        }

        private string Copyright = ProductInfo.Copyright;

        internal AboutBoxForm()
        {
            this.DoubleBuffered = true;
            // Must come before localization, which writes into the controls created here.
            InitializeComponent();
            InitializeLocallizedInformations();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with layout suspended, and every text set here is a placeholder that
        /// is replaced later. OK is both AcceptButton and CancelButton, so Enter and Esc both close
        /// the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this._labelProductName = new Label();
            this._linkLabelWebHome = new LinkLabel();
            this._labelCopyRight = new Label();
            this._labelLawInformation = new Label();
            this._groupVersionInfomation = new GroupBox();
            this._labelAssemblyVersion = new Label();
            this._labelFileVersion = new Label();
            this._labelAssemblyVersionPrompt = new Label();
            this._labelFileVersionPrompt = new Label();
            this._buttonOK = new Button();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this._groupVersionInfomation.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _labelProductName
            // 
            this._labelProductName.AutoSize = true;
            this._labelProductName.BackColor = Color.Transparent;
            this._labelProductName.Font = new Font("Meiryo", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
            this._labelProductName.Location = new Point(180, 8);
            this._labelProductName.Name = "_labelProductName";
            this._labelProductName.Size = new Size(284, 28);
            this._labelProductName.TabIndex = 10;
            this._labelProductName.Text = "InputMan for ASP.NET 3.0J";
            // 
            // _linkLabelWebHome
            // 
            this._linkLabelWebHome.AutoSize = true;
            this._linkLabelWebHome.BackColor = Color.Transparent;
            this._linkLabelWebHome.Location = new Point(0, 52);
            this._linkLabelWebHome.Margin = new Padding(0);
            this._linkLabelWebHome.Name = "_linkLabelWebHome";
            this._linkLabelWebHome.Size = new Size(168, 18);
            this._linkLabelWebHome.TabIndex = 1;
            this._linkLabelWebHome.TabStop = true;
            this._linkLabelWebHome.Text = "https://www.vendor.example/reports";
            this._linkLabelWebHome.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLinkLabelWebHomeLinkClicked);
            // 
            // _labelCopyRight
            // 
            this._labelCopyRight.AutoSize = true;
            this._labelCopyRight.BackColor = Color.Transparent;
            this._labelCopyRight.Location = new Point(182, 235);
            this._labelCopyRight.Name = "_labelCopyRight";
            this._labelCopyRight.Size = new Size(251, 13);
            this._labelCopyRight.TabIndex = 7;
            this._labelCopyRight.Text = "Copyright © 2021 Vendor, inc. All rights reserved.";
            // 
            // _labelLawInformation
            // 
            this._labelLawInformation.AutoSize = true;
            this._labelLawInformation.BackColor = Color.Transparent;
            this._labelLawInformation.Location = new Point(0, 0);
            this._labelLawInformation.Margin = new Padding(0);
            this._labelLawInformation.Name = "_labelLawInformation";
            this._labelLawInformation.Size = new Size(272, 52);
            this._labelLawInformation.TabIndex = 12;
            this._labelLawInformation.Text = "この製品は、日本国著作権法および国際条約によって保護されています。この製品の全部または一部を無断で複製したり、正規のライセンスに拠らずランタイムを再配布すると、著作権の侵害になりますのでご注意ください。";
            // 
            // _groupVersionInfomation
            // 
            this._groupVersionInfomation.BackColor = Color.Transparent;
            this._groupVersionInfomation.Controls.Add(this._labelAssemblyVersion);
            this._groupVersionInfomation.Controls.Add(this._labelFileVersion);
            this._groupVersionInfomation.Controls.Add(this._labelAssemblyVersionPrompt);
            this._groupVersionInfomation.Controls.Add(this._labelFileVersionPrompt);
            this._groupVersionInfomation.ForeColor = Color.Black;
            this._groupVersionInfomation.Location = new Point(185, 50);
            this._groupVersionInfomation.Name = "_groupVersionInfomation";
            this._groupVersionInfomation.Size = new Size(264, 69);
            this._groupVersionInfomation.TabIndex = 11;
            this._groupVersionInfomation.TabStop = false;
            this._groupVersionInfomation.Text = "製品の詳細情報";
            // 
            // _labelAssemblyVersion
            // 
            this._labelAssemblyVersion.AutoSize = true;
            this._labelAssemblyVersion.Location = new Point(173, 37);
            this._labelAssemblyVersion.Name = "_labelAssemblyVersion";
            this._labelAssemblyVersion.Size = new Size(70, 13);
            this._labelAssemblyVersion.TabIndex = 4;
            this._labelAssemblyVersion.Text = "2.0.2007.207";
            // 
            // _labelFileVersion
            // 
            this._labelFileVersion.AutoSize = true;
            this._labelFileVersion.Location = new Point(173, 20);
            this._labelFileVersion.Name = "_labelFileVersion";
            this._labelFileVersion.Size = new Size(70, 13);
            this._labelFileVersion.TabIndex = 3;
            this._labelFileVersion.Text = "2.0.2007.207";
            // 
            // _labelAssemblyVersionPrompt
            // 
            this._labelAssemblyVersionPrompt.AutoSize = true;
            this._labelAssemblyVersionPrompt.Location = new Point(20, 37);
            this._labelAssemblyVersionPrompt.Name = "_labelAssemblyVersionPrompt";
            this._labelAssemblyVersionPrompt.Size = new Size(99, 13);
            this._labelAssemblyVersionPrompt.TabIndex = 1;
            this._labelAssemblyVersionPrompt.Text = "アセンブリバージョン:";
            // 
            // _labelFileVersionPrompt
            // 
            this._labelFileVersionPrompt.AutoSize = true;
            this._labelFileVersionPrompt.Location = new Point(20, 20);
            this._labelFileVersionPrompt.Name = "_labelFileVersionPrompt";
            this._labelFileVersionPrompt.Size = new Size(89, 13);
            this._labelFileVersionPrompt.TabIndex = 0;
            this._labelFileVersionPrompt.Text = "ファイルバージョン:";
            // 
            // _buttonOK
            // 
            this._buttonOK.DialogResult = DialogResult.OK;
            this._buttonOK.FlatStyle = FlatStyle.System;
            this._buttonOK.Location = new Point(374, 319);
            this._buttonOK.Name = "_buttonOK";
            this._buttonOK.Size = new Size(106, 25);
            this._buttonOK.TabIndex = 0;
            this._buttonOK.Text = "OK";
            this._buttonOK.UseVisualStyleBackColor = true;
            this._buttonOK.Click += new EventHandler(this.OnButtonOKClick);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = Color.Transparent;
            this.flowLayoutPanel1.Controls.Add(this._labelLawInformation);
            this.flowLayoutPanel1.Controls.Add(this._linkLabelWebHome);
            this.flowLayoutPanel1.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new Point(182, 130);
            this.flowLayoutPanel1.Margin = new Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(273, 102);
            this.flowLayoutPanel1.TabIndex = 13;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // AboutBox
            // 
            this.AcceptButton = this._buttonOK;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackgroundImageLayout = ImageLayout.None;
            this.CancelButton = this._buttonOK;
            this.ClientSize = new Size(487, 351);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this._buttonOK);
            this.Controls.Add(this._labelProductName);
            this.Controls.Add(this._labelCopyRight);
            this.Controls.Add(this._groupVersionInfomation);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "InputMan for ASP.NET 3.0J のバージョン情報";
            this._groupVersionInfomation.ResumeLayout(false);
            this._groupVersionInfomation.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private string Title
        {
            get { return string.Format(LicenseResource.About_DialogTitle, Product); }
        }

        private string Product
        {
            get { return string.Format(LicenseResource.About_ProductName, ProductInfo.MajorVersion); }
        }

        private string WebURL
        {
            get { return ProductResources.About_WebURL; }
        }

        private string VersionPrompt
        {
            get { return LicenseResource.About_VersionPrompt; }
        }

        private string FileVersionPrompt
        {
            get { return LicenseResource.About_FileVersionPrompt; }
        }

        private string FileVersion
        {
            get
            {
                // A product version that contains a hyphen is shown whole; otherwise the file
                // version of the file this assembly was loaded from is shown.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                if (versionInfo.ProductVersion.Contains("-"))
                {
                    return versionInfo.ProductVersion;
                }
                return versionInfo.FileVersion;
            }
        }

        private string AssemblyVersionPrompt
        {
            get { return LicenseResource.About_AssemblyVersionPrompt; }
        }

        private string AssemblyVersion
        {
            // The null-conditional yields null instead of throwing when the assembly name carries
            // no version.
            get { return GetType().Assembly.GetName().Version?.ToString(); }
        }

        internal string LawInformation
        {
            get { return LicenseResource.About_LawInformation; }
        }

        internal string OKButtonCaption
        {
            get { return LicenseResource.About_OKButtonCaption; }
        }

        private void InitializeLocallizedInformations()
        {
            Text = Title;
            _labelProductName.Text = Product;
            _groupVersionInfomation.Text = VersionPrompt;
            _labelFileVersionPrompt.Text = FileVersionPrompt;
            _labelFileVersion.Text = FileVersion;
            _labelAssemblyVersionPrompt.Text = AssemblyVersionPrompt;
            _labelAssemblyVersion.Text = AssemblyVersion;
            _linkLabelWebHome.Text = WebURL;
            _labelCopyRight.Text = Copyright;
            _labelLawInformation.Text = LawInformation;
            _buttonOK.Text = OKButtonCaption;
            // The background uses the outer Size, borders included, so this must run after
            // InitializeComponent has set ClientSize.
            Icon = new Icon(ProductResources.GetResourceStream(ProductResources.ActiveReportsIconPath));
            BackgroundImage = GetBackgroundImage(Size);
        }

        /// <summary>
        /// Draws the logo at a scaled left offset of 31, with its bottom about a scaled 50 pixels
        /// above the canvas bottom. At 144 DPI, a 100-pixel-high logo on a 400-pixel canvas gets y
        /// = 400 - 150*1.5 = 175 and a height of 150, so it ends at 325.
        /// </summary>
        private static Image GetBackgroundImage(Size size)
        {
            PointF dpi = GetDpi();
            int width = size.Width;
            int height = size.Height;
            Bitmap background = new Bitmap(width, height);
            using (Image logo = Image.FromStream(ProductResources.GetResourceStream(ProductResources.ActiveReportsAboutBackGroundImagePath)))
            using (Graphics graphics = Graphics.FromImage(background))
            {
                graphics.PageUnit = GraphicsUnit.Pixel;
                graphics.Clear(Color.FromArgb(255, 252, 252, 252));
                Rectangle logoBounds = new Rectangle(
                    GetSize(31, dpi.X),
                    height - GetSize(logo.Height + 50, dpi.Y),
                    GetSize(logo.Width, dpi.X),
                    GetSize(logo.Height, dpi.Y));
                graphics.DrawImage(logo, logoBounds);
            }
            return background;
        }

        /// <summary>
        /// Takes the resolution GDI+ gives a fresh 1x1 bitmap as the screen DPI for both axes.
        /// </summary>
        private static PointF GetDpi()
        {
            using (Bitmap probe = new Bitmap(1, 1))
            {
                return new PointF(probe.HorizontalResolution, probe.VerticalResolution);
            }
        }

        /// <summary>
        /// Rescales from 96 DPI and truncates: 31 at 120 DPI is 38.75, returned as 38.
        /// </summary>
        private static int GetSize(int size, float dpi)
        {
            return (int)(size * dpi / 96f);
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnLinkLabelWebHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the URL through the shell, and any failure to launch is ignored so the
                // dialog stays open.
                Process.Start(new ProcessStartInfo { FileName = WebURL, UseShellExecute = true });
            }
            catch
            {
            }
        }
    }
}
