/*
 * Builds and shows a modal version-information dialog for the viewer. The static constructor runs
 * LicenseInjector on LicenseResource2 before any instance reads those strings. Each instance first
 * runs the designer layout, then replaces the placeholder texts with localized resource strings
 * and the versions of the executing assembly, and then paints a generated background. Show creates
 * the dialog, runs it modally and disposes it. The OK button closes the dialog, and the link label
 * opens the product web address through the shell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

using GrapeCity.Licenses;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	/// <summary>
	///  ライセンスVersion表示ダイアログ
	/// </summary>
	internal sealed class AboutBox : Form
	{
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
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button _buttonOK;

        /// <summary>
        /// Runs once, before the first AboutBox is created or Show is called, so the injection
        /// comes before every read of LicenseResource2 in this class.
        /// </summary>
        static AboutBox()
        {
            LicenseInjector.InjectTo(typeof(LicenseResource2));
        }

        /// <summary>
        /// Hides Form.Show with a modal variant, and exceptions from ShowDialog or Dispose never
        /// reach the caller.
        /// </summary>
        public static new void Show()
        {
            AboutBox aboutBox = new AboutBox();
            try
            {
                aboutBox.ShowDialog();
                aboutBox.Dispose();
            }
            catch (Exception)
            {
            }
        }

        private string Copyright = ProductIdentityFallback.Copyright;

        internal AboutBox()
		{
			//
			// この呼出しはデザイナーで必要です。
			//
            this.DoubleBuffered = true;
			InitializeComponent();
            // Must follow InitializeComponent, because the labels it writes to are created there,
            // and it overwrites the designer's placeholder texts.
            InitializeLocallizedInformations();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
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


		#region - Designer generated code -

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
            this._linkLabelWebHome.Text = "https://www.vendor.example/activereportsnet";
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
            this._labelLawInformation.Text = "この製品は、日本国著作権法および国際条約によって保護されています。この製品の全部または一部を無断で複製したり、正規のライセンスに拠らずランタイムを再配布すると、著作権の侵害になりますのでご注意ください。";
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
		#endregion

        #region - Version info text -

        private string Title => string.Format(LicenseResource2.About_DialogTitle, Product);

        private string Product => string.Format(LicenseResource2.About_ProductName, ProductIdentityFallback.MajorVersion);

        private string WebURL => "https://www.vendor.example/activereportsnet";

        private string VersionPrompt => LicenseResource2.About_VersionPrompt;

        private string FileVersionPrompt => LicenseResource2.About_FileVersionPrompt;

        /// <summary>
        /// Uses ProductVersion when it contains a hyphen, so a version with a suffix after a hyphen
        /// is shown whole. In every other case it uses the plain FileVersion.
        /// </summary>
        private string FileVersion
        {
            get
            {
		        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                string text = fileVersionInfo.ProductVersion;
                if (text.Contains("-"))
                {
                    return fileVersionInfo.ProductVersion;
                }
                else
                {
                    return fileVersionInfo.FileVersion;
                }
            }
        }

		private string AssemblyVersionPrompt => LicenseResource2.About_AssemblyVersionPrompt;

		/// <summary>
		/// Yields null when the assembly name has no Version, and the label text then becomes null.
		/// </summary>
		private string AssemblyVersion => GetType().Assembly.GetName().Version?.ToString();

        internal string LawInformation => LicenseResource2.About_LawInformation;

        internal string OKButtonCaption => LicenseResource2.About_OKButtonCaption;


        #endregion

        #region - Localization -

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
            this.Icon = new Icon(ProductResources.GetResourceStream("ActiveReports.ico"));
            // Size is the outer form size that InitializeComponent derived from ClientSize, so the
            // bitmap covers the whole window.
            this.BackgroundImage = GetBackgroundImage(this.Size);
        }
        #endregion
        /// <summary>
        /// Returns a new bitmap that the caller owns. It is filled with near-white, and the
        /// embedded PNG is drawn scaled from 96 DPI, 31 units from the left, with its bottom about
        /// 50 units above the bitmap's bottom. For example, a 100-pixel-tall image at 144 DPI gets
        /// height 150 and top h-225, so its bottom sits at h-75.
        /// </summary>
        private static Image GetBackgroundImage(Size s)
        {
            var info = GetDpi();
            var w = s.Width;
            var h = s.Height;

            var bmp = new Bitmap(w, h);
            using var image = Image.FromStream(ProductResources.GetResourceStream("ActiveReportsAboutBackGround.png"));
            using var graphics = Graphics.FromImage(bmp);
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.Clear(Color.FromArgb(0xff, 0xfc, 0xfc, 0xfc));
            var rect = new Rectangle(GetSize(31, info.X), (s.Height) - GetSize(image.Height + 50, info.Y), GetSize(image.Width, info.X), GetSize(image.Height, info.Y));
            graphics.DrawImage(image, rect);
            return bmp;
        }

        /// <summary>
        /// Treats the resolution of a fresh 1x1 bitmap as the screen DPI, with X horizontal and Y
        /// vertical.
        /// </summary>
        private static PointF GetDpi()
        {
            using var bmp = new Bitmap(1, 1);
            return new PointF(bmp.HorizontalResolution, bmp.VerticalResolution);
        }

        /// <summary>
        /// Scales a 96-DPI length and truncates the result, so 31 at 120 DPI gives 38.75, which
        /// becomes 38.
        /// </summary>
        private static int GetSize(int size, float dpi)
        {
            return (int)((float)size * dpi / 96.0F);
        }

        #region - Events - 

        /// <summary>
        /// The button's DialogResult is already OK, so ShowDialog returns OK after this Close.
        /// </summary>
        private void OnButtonOKClick(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens WebURL through shell execution. Any launch failure is ignored, and the dialog
        /// stays open with no message.
        /// </summary>
        private void OnLinkLabelWebHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = WebURL, UseShellExecute = true });
            }
            catch
            {
                // no process handling.
            }
        }        
        #endregion
	}
}
