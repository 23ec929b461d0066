/*
 * Shows a modal about window whose captions come from localized license resources and whose
 * version labels are read from the running assembly. The static constructor passes the resource
 * type to LicenseInjector.InjectTo before any instance exists. The instance constructor builds the
 * controls, fills their text, sets the icon and paints a background bitmap the size of the form.
 * That bitmap places an embedded image near the bottom-left, scaled by screen DPI relative to 96.
 * Show ignores any exception from displaying the window, and the link label opens the web address
 * through the shell, also ignoring failures.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// About Dialog
	/// </summary>
	internal sealed partial class AboutDialog : Form
	{
		static AboutDialog() => LicenseInjector.InjectTo(typeof(LicenseResource));

		/// <summary>
		/// displays the ActiveReports About Dialog
		/// </summary>
		public static void Show()
		{
			var dialog = new AboutDialog();
			try
			{
				dialog.ShowDialog();
				dialog.Dispose();
			}
			catch (Exception)
			{
			}
		}

		internal AboutDialog() : base()
		{
			Copyright = ProductInfo.Copyright;
			DoubleBuffered = true;
			// InitializeLocallizedInformations writes into controls created here, so it must run
			// after this call.
			InitializeComponent();
			InitializeLocallizedInformations();
		}
		/// <summary>
		/// Releases the designer's component container when disposing explicitly, then lets the
		/// form release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Localized Section

		string Title => string.Format(LicenseResource.About_DialogTitle, Product);
		string Product => string.Format(LicenseResource.About_ProductName, ProductInfo.MajorVersion);
		string WebURL => "https://developer.vendor.example/reportsnet";
		string VersionPrompt => LicenseResource.About_VersionPrompt;
		string FileVersionPrompt => LicenseResource.About_FileVersionPrompt;
		string FileVersion
		{
			get
			{
				var info = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
				// A product version containing a hyphen, such as "1.2.3-beta", is shown in place
				// of the file version; "1.2.3" alone falls back to FileVersion.
				if (!info.ProductVersion.Contains("-"))
					return info.FileVersion;
				return info.ProductVersion;
			}
		}
		string AssemblyVersionPrompt => LicenseResource.About_AssemblyVersionPrompt;
		/// <summary>
		/// Version can be null, in which case the label receives null text.
		/// </summary>
		string AssemblyVersion => this.GetType().Assembly.GetName().Version?.ToString();
		internal string LawInformation => LicenseResource.About_LawInformation;
		internal string OKButtonCaption => LicenseResource.About_OKButtonCaption;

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

			Icon = new Icon(EmbeddedResources.GetResourceStream("ActiveReports.ico"));
			// Uses the form size already set by InitializeComponent, so the bitmap matches the
			// client area at creation.
			this.BackgroundImage = GetBackgroundImage(this.Size);
		}
		/// <summary>
		/// Load and layout background image
		/// </summary>
		/// <param name="size">Form size</param>
		/// <returns></returns>
		private static Image GetBackgroundImage(Size size)
		{
			PointF dpi = GetDpi();
			var w = size.Width;
			var h = size.Height;
			var bmp = new Bitmap(w, h);
			using (var resource = Image.FromStream(EmbeddedResources.GetResourceStream("ActiveReportsAboutBackGround.png")))
			using (var g = Graphics.FromImage(bmp))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				g.Clear(Color.FromArgb(255, 252, 252, 252));
				// At 96 DPI with a 100-pixel-high image on a 400-pixel form, the image is drawn at
				// x 31 and y 400 - 150 = 250, at its natural size.
				var dest = new Rectangle(GetSize(31, dpi.X), h - GetSize(resource.Height + 50, dpi.Y), GetSize(resource.Width, dpi.X), GetSize(resource.Height, dpi.Y));
				g.DrawImage(resource, dest);
			}
			return bmp;
		}
		/// <summary>
		/// get DPI from current machine
		/// </summary>
		/// <returns>DPI resolution</returns>
		private static PointF GetDpi()
		{
			// A fresh bitmap reports the resolution used here as the machine DPI.
			using (var bitmap = new Bitmap(1, 1))
				return new PointF(bitmap.HorizontalResolution, bitmap.VerticalResolution);
		}
		/// <summary>
		/// calculate size by DPI
		/// </summary>
		/// <param name="size">unscaled value</param>
		/// <param name="dpi">DPI resolution</param>
		/// <returns>Scaled value</returns>
		private static int GetSize(int size, float dpi)
		{
			// The multiplication happens in float before truncation: 31 at 120 DPI gives 38.75,
			// returned as 38.
			return (int)(size * dpi / 96);
		}
		#endregion //Localized Section

		#region Event Handlers

		private void OnButtonOKClick(object sender, EventArgs e)
		{
			Close();
		}

		void OnLinkLabelWebHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// UseShellExecute lets the URL open in the default handler; any failure is
				// swallowed so the dialog stays usable.
				Process.Start(
					new ProcessStartInfo
					{
						FileName = WebURL,
						UseShellExecute = true
					});
			}
			catch
			{
			}
		}
		#endregion
	}
}
