using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class AboutForm : Form
	{
		#region Fields 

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

		#endregion Fields 

		#region Constructors 

		/// <summary>
		/// Creates the dialog, shows it modally and disposes it, swallowing any exception so
		/// callers of Show never see one.
		/// </summary>
		public static void Show()
		{
			var dialog = new AboutForm();
			try
			{
				dialog.ShowDialog();
				dialog.Dispose();
			}
			catch (Exception)
			{
			}
		}

		#endregion Constructors 

		#region Fields 

		/// <summary>
		/// Field initializers run before the constructor body, so this value is ready when
		/// InitializeLocallizedInformations copies it into the label.
		/// </summary>
		private string Copyright = ProductMetadata.Copyright;

		#endregion Fields 

		#region Constructors 

		static AboutForm()
		{
			LicenseInjector.InjectTo(typeof(LicenseResource1));
		}

		internal AboutForm()
		{
			DoubleBuffered = true;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because it writes into controls that
			// InitializeComponent creates; called earlier, every field here would still be null.
			InitializeLocallizedInformations();
		}

		#endregion Constructors 

		#region Methods 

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

		private void InitializeComponent()
		{
			_labelProductName = new Label();
			_linkLabelWebHome = new LinkLabel();
			_labelCopyRight = new Label();
			_labelLawInformation = new Label();
			_groupVersionInfomation = new GroupBox();
			_labelAssemblyVersion = new Label();
			_labelFileVersion = new Label();
			_labelAssemblyVersionPrompt = new Label();
			_labelFileVersionPrompt = new Label();
			_buttonOK = new Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			_groupVersionInfomation.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// _labelProductName
			// 
			_labelProductName.AutoSize = true;
			_labelProductName.BackColor = Color.Transparent;
			_labelProductName.Font = new Font("Meiryo", 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(128)));
			_labelProductName.Location = new Point(180, 8);
			_labelProductName.Name = "_labelProductName";
			_labelProductName.Size = new Size(284, 28);
			_labelProductName.TabIndex = 10;
			_labelProductName.Text = "InputMan for ASP.NET 3.0J";
			// 
			// _linkLabelWebHome
			// 
			_linkLabelWebHome.AutoSize = true;
			_linkLabelWebHome.BackColor = Color.Transparent;
			_linkLabelWebHome.Location = new Point(0, 52);
			_linkLabelWebHome.Margin = new Padding(0);
			_linkLabelWebHome.Name = "_linkLabelWebHome";
			_linkLabelWebHome.Size = new Size(168, 18);
			_linkLabelWebHome.TabIndex = 1;
			_linkLabelWebHome.TabStop = true;
			_linkLabelWebHome.Text = "https://www.reportsvendor.example/activereportsnet";
			_linkLabelWebHome.LinkClicked += OnLinkLabelWebHomeLinkClicked;
			// 
			// _labelCopyRight
			// 
			_labelCopyRight.AutoSize = true;
			_labelCopyRight.BackColor = Color.Transparent;
			_labelCopyRight.Location = new Point(182, 235);
			_labelCopyRight.Name = "_labelCopyRight";
			_labelCopyRight.Size = new Size(251, 13);
			_labelCopyRight.TabIndex = 7;
			_labelCopyRight.Text = "Copyright © 2021 Sample Vendor, inc. All rights reserved.";
			// 
			// _labelLawInformation
			// 
			_labelLawInformation.AutoSize = true;
			_labelLawInformation.BackColor = Color.Transparent;
			_labelLawInformation.Location = new Point(0, 0);
			_labelLawInformation.Margin = new Padding(0);
			_labelLawInformation.Name = "_labelLawInformation";
			_labelLawInformation.Size = new Size(272, 52);
			_labelLawInformation.TabIndex = 12;
			_labelLawInformation.Text = "この製品は、日本国著作権法および国際条約によって保護されています。この製品の全部または一部を無断で複製したり、正規のライセンスに拠らずランタイムを再配布すると、著作権の侵害になりますのでご注意ください。";
			// 
			// _groupVersionInfomation
			// 
			_groupVersionInfomation.BackColor = Color.Transparent;
			_groupVersionInfomation.Controls.Add(_labelAssemblyVersion);
			_groupVersionInfomation.Controls.Add(_labelFileVersion);
			_groupVersionInfomation.Controls.Add(_labelAssemblyVersionPrompt);
			_groupVersionInfomation.Controls.Add(_labelFileVersionPrompt);
			_groupVersionInfomation.ForeColor = Color.Black;
			_groupVersionInfomation.Location = new Point(185, 50);
			_groupVersionInfomation.Name = "_groupVersionInfomation";
			_groupVersionInfomation.Size = new Size(264, 69);
			_groupVersionInfomation.TabIndex = 11;
			_groupVersionInfomation.TabStop = false;
			_groupVersionInfomation.Text = "製品の詳細情報";
			// 
			// _labelAssemblyVersion
			// 
			_labelAssemblyVersion.AutoSize = true;
			_labelAssemblyVersion.Location = new Point(173, 37);
			_labelAssemblyVersion.Name = "_labelAssemblyVersion";
			_labelAssemblyVersion.Size = new Size(70, 13);
			_labelAssemblyVersion.TabIndex = 4;
			_labelAssemblyVersion.Text = "2.0.2007.207";
			// 
			// _labelFileVersion
			// 
			_labelFileVersion.AutoSize = true;
			_labelFileVersion.Location = new Point(173, 20);
			_labelFileVersion.Name = "_labelFileVersion";
			_labelFileVersion.Size = new Size(70, 13);
			_labelFileVersion.TabIndex = 3;
			_labelFileVersion.Text = "2.0.2007.207";
			// 
			// _labelAssemblyVersionPrompt
			// 
			_labelAssemblyVersionPrompt.AutoSize = true;
			_labelAssemblyVersionPrompt.Location = new Point(20, 37);
			_labelAssemblyVersionPrompt.Name = "_labelAssemblyVersionPrompt";
			_labelAssemblyVersionPrompt.Size = new Size(99, 13);
			_labelAssemblyVersionPrompt.TabIndex = 1;
			_labelAssemblyVersionPrompt.Text = "アセンブリバージョン:";
			// 
			// _labelFileVersionPrompt
			// 
			_labelFileVersionPrompt.AutoSize = true;
			_labelFileVersionPrompt.Location = new Point(20, 20);
			_labelFileVersionPrompt.Name = "_labelFileVersionPrompt";
			_labelFileVersionPrompt.Size = new Size(89, 13);
			_labelFileVersionPrompt.TabIndex = 0;
			_labelFileVersionPrompt.Text = "ファイルバージョン:";
			// 
			// _buttonOK
			// 
			_buttonOK.DialogResult = DialogResult.OK;
			_buttonOK.FlatStyle = FlatStyle.System;
			_buttonOK.Location = new Point(374, 319);
			_buttonOK.Name = "_buttonOK";
			_buttonOK.Size = new Size(106, 25);
			_buttonOK.TabIndex = 0;
			_buttonOK.Text = "OK";
			_buttonOK.UseVisualStyleBackColor = true;
			_buttonOK.Click += OnButtonOKClick;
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
			AcceptButton = _buttonOK;
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			this.BackgroundImageLayout = ImageLayout.None;
			CancelButton = _buttonOK;
			ClientSize = new Size(487, 351);
			this.Controls.Add(this.flowLayoutPanel1);
			Controls.Add(_buttonOK);
			Controls.Add(_labelProductName);
			Controls.Add(_labelCopyRight);
			Controls.Add(_groupVersionInfomation);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AboutBox";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "InputMan for ASP.NET 3.0J のバージョン情報";
			_groupVersionInfomation.ResumeLayout(false);
			_groupVersionInfomation.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		string Title
		{
			get { return string.Format(LicenseResource1.About_DialogTitle, Product); }
		}

		string Product
		{
			get { return string.Format(LicenseResource1.About_ProductName, ProductMetadata.MajorVersion); }
		}

		string WebURL
		{
			get { return "https://www.reportsvendor.example/activereportsnet"; }
		}

		string VersionPrompt
		{
			get { return LicenseResource1.About_VersionPrompt; }
		}

		string FileVersionPrompt
		{
			get { return LicenseResource1.About_FileVersionPrompt; }
		}

		string FileVersion
		{
			get
			{
				var fileInformation = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
				// A product version containing a hyphen, such as "3.0.0-rc1", is shown as is;
				// otherwise, as with "3.0.0", the plain file version is used instead.
				return fileInformation.ProductVersion.Contains("-") ? fileInformation.ProductVersion : fileInformation.FileVersion;
			}
		}

		string AssemblyVersionPrompt
		{
			get { return LicenseResource1.About_AssemblyVersionPrompt; }
		}

		string AssemblyVersion
		{
			get
			{
				// If the assembly name has no version, this returns null and the label is left
				// empty.
				return GetType().Assembly.GetName().Version?.ToString();
			}
		}

		internal string LawInformation
		{
			get { return LicenseResource1.About_LawInformation; }
		}

		internal string OKButtonCaption
		{
			get { return LicenseResource1.About_OKButtonCaption; }
		}

		void InitializeLocallizedInformations()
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

			Icon = new Icon(LicenseAssets.GetResourceStream("ActiveReports.ico"));
			// Size is the outer form size that results from ClientSize set in InitializeComponent,
			// so the bitmap covers the whole window.
			BackgroundImage = GetBackgroundImage(Size);
		}

		/// <summary>
		/// Returns a new bitmap owned by the caller: it is cleared to near-white, and the resource
		/// picture is drawn scaled by dpi/96, 31 units from the left, with its bottom edge 50 units
		/// above the form's bottom. At 96 dpi, with an image 100 high and a form 390 high, the
		/// image top is 390 − 150 = 240.
		/// </summary>
		private static Image GetBackgroundImage(Size formSize)
		{
			var dpi = GetDpi();
			var (formWidth, formHeight) = (formSize.Width, formSize.Height);
			var bitmap = new Bitmap(formWidth, formHeight);
			using (var image = Image.FromStream(LicenseAssets.GetResourceStream("ActiveReportsAboutBackGround.png")))
			using (var graphics = Graphics.FromImage(bitmap))
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				graphics.Clear(Color.FromArgb(255, 252, 252, 252));
				var imageRect = new Rectangle(
					GetSize(31, dpi.X),
					formHeight - GetSize(image.Height + 50, dpi.Y),
					GetSize(image.Width, dpi.X),
					GetSize(image.Height, dpi.Y));
				graphics.DrawImage(image, imageRect);
			}

			return bitmap;
		}

		/// <summary>
		/// Reads the resolution that a fresh 1×1 bitmap reports, not one queried from a window or
		/// screen.
		/// </summary>
		private static PointF GetDpi()
		{
			using (var bmp = new Bitmap(1, 1))
			{
				return new PointF(bmp.HorizontalResolution, bmp.VerticalResolution);
			}
		}

		private static int GetSize(int val, float dpi)
		{
			// Scales a 96-dpi length and truncates the result; for example, 31 at 144 dpi gives
			// 46.5, which becomes 46.
			return (int)((val * dpi) / 96);
		}

		void OnButtonOKClick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Opens WebURL through the shell; any failure to start the process is ignored.
		/// </summary>
		void OnLinkLabelWebHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// "UseShellExecute = true" Make you can execute a web site link on .net core platform
				Process.Start(new ProcessStartInfo() { FileName = WebURL, UseShellExecute = true });
			}
			catch
			{
			}
		}

		#endregion Methods 
	}
}
