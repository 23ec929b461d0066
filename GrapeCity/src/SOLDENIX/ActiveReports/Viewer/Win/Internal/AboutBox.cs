using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal sealed class AboutBox : Form
    {
        static AboutBox()
        {
            // Runs once, before any instance exists, so the LicenseResource lookups in the
            // properties below already go through the localized resource manager.
            LocalizedResourceManager.InjectTo(typeof(LicenseResource));
        }
        /// <summary>
        /// Each call builds, shows and disposes its own dialog. Any exception is discarded, so
        /// callers never see a failure, and Dispose is reached only after ShowDialog returns
        /// normally.
        /// </summary>
        public static void Show()
        {
            AboutBox aboutbox = new AboutBox();
            try
            {
                aboutbox.ShowDialog();
                aboutbox.Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this value is set by the time
        /// InitializeLocallizedInformations copies it into the label.
        /// </summary>
        private string Copyright = ProductDetails2.Copyright;

        /// <summary>
        /// InitializeLocallizedInformations must come after InitializeComponent because it writes
        /// into the controls that InitializeComponent creates.
        /// </summary>
        internal AboutBox()
        {
            this.DoubleBuffered = true;
            InitializeComponent();
            InitializeLocallizedInformations();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are set up and resumed at the end, so positions
        /// are applied in one pass. The flow panel stacks the legal text above the link from the
        /// top down without wrapping.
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
            this._linkLabelWebHome.Text = "https://www.reportvendor.example/reports";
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
            this._labelLawInformation.Text = "この製品は、日本国著作権法および国際条約によって保護されています。この" +
    "製品の全部または一部を無断で複製したり、正規のライセンスに拠らずランタイムを" +
    "再配布すると、著作権の侵害になりますのでご注意ください。";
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
            this.flowLayoutPanel1.Controls.Add(_labelLawInformation);
            this.flowLayoutPanel1.Controls.Add(this._linkLabelWebHome);
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(182, 130);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(273, 102);
            this.flowLayoutPanel1.TabIndex = 13;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // AboutBox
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
        private IContainer components;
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
        /// Title is built from Product, so the dialog title and the product label always show the
        /// same product string.
        /// </summary>
        private string Title { get { return string.Format(LicenseResource.About_DialogTitle, this.Product); } }
        private string Product { get { return string.Format(LicenseResource.About_ProductName, ProductDetails2.MajorVersion); } }
        private string WebURL { get { return "https://www.reportvendor.example/reports"; } }
        private string VersionPrompt { get { return LicenseResource.About_VersionPrompt; } }
        private string FileVersionPrompt { get { return LicenseResource.About_FileVersionPrompt; } }
        /// <summary>
        /// Reads the version resource of the executing assembly's file. A ProductVersion containing
        /// a hyphen, such as "1.2.3-preview", is shown as is; otherwise the numeric FileVersion is
        /// shown.
        /// </summary>
        private string FileVersion { get { var v = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location); return !v.ProductVersion.Contains("-") ? v.FileVersion : v.ProductVersion; } }
        private string AssemblyVersionPrompt { get { return LicenseResource.About_AssemblyVersionPrompt; } }
        /// <summary>
        /// The null-conditional operator leaves the label text null when the assembly name has no
        /// version.
        /// </summary>
        private string AssemblyVersion { get { return this.GetType().Assembly.GetName().Version?.ToString(); } }
        internal string LawInformation { get { return LicenseResource.About_LawInformation; } }
        internal string OKButtonCaption { get { return LicenseResource.About_OKButtonCaption; } }

        /// <summary>
        /// The background is created last because it uses this.Size, which depends on the
        /// ClientSize that InitializeComponent set.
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
            this.Icon = new Icon(AboutResources.GetResourceStream("ActiveReports.ico"));
            this.BackgroundImage = GetBackgroundImage(this.Size);
        }

        /// <summary>
        /// 仕様書に記載されているダイアログの背景画像を表示します。
        /// </summary>
        /// <param name="size">ダイアログサイズ</param>
        /// <returns>背景に塗りつぶされた画像</returns>
        private static Image GetBackgroundImage(Size size)
        {
            var dpi = GetDpi();

            var width = size.Width;
            var height = size.Height;

            Bitmap bmp = new Bitmap(width, height);
            using (var image = Image.FromStream(AboutResources.GetResourceStream("ActiveReportsAboutBackGround.png")))
            using (var g = Graphics.FromImage(bmp))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                // 仕様書に記載されている背景色を塗りつぶす。
                g.Clear(Color.FromArgb(255, 252, 252, 252)); ;

                // The image's bottom edge sits 50 scaled pixels above the form's bottom. For
                // example, at 96 DPI with an image 100 high and a form 390 high, y = 390 - 150 =
                // 240, and the image is drawn from 240 to 340.
                var rect = new Rectangle(
                   GetSize(31, dpi.X), height - GetSize(image.Height + 50, dpi.Y),
                   GetSize(image.Width, dpi.X), GetSize(image.Height, dpi.Y));
                g.DrawImage(image, rect);

            }
            // The bitmap is not disposed here; the form keeps it as its BackgroundImage.
            return bmp;
        }

        /// <summary>
        /// ダイアログのDPIを取得する。
        /// </summary>
        /// <returns>ダイアログのDPI</returns>
        private static PointF GetDpi()
        {
            // The resolution comes from a new 1x1 bitmap rather than from the form, and the bitmap
            // is disposed once it has been read.
            using (Bitmap bmp = new Bitmap(1, 1))
            {
                return new PointF(bmp.HorizontalResolution, bmp.VerticalResolution);
            }
        }

        private static int GetSize(int s, float dpi)
        {
            // Converts 96-DPI pixels to the given DPI and truncates the result. For example, 31 at
            // 144 DPI gives 46.5, which becomes 46.
            return (int)(s * dpi / 96);

        }

        private void OnButtonOKClick(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void OnLinkLabelWebHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // UseShellExecute makes the shell open the URL with its default handler, and any
                // launch failure is ignored.
                Process.Start(new ProcessStartInfo { FileName = this.WebURL, UseShellExecute = true });
            }
            catch { }
        }
    }
}
