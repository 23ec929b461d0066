/*
 * Shows a modal license notice listing components with icons and offering links to web pages, an
 * activation tool and an about box. The constructor stores the about-box callback and component
 * type, builds the designer controls, fills the list views, then hands the license information,
 * assembly and component to InitializeResource. The static ShowDialog constructs the dialog and
 * displays it, returning DialogResult.None if displaying throws. _firstTime makes the first
 * activation move focus to the OK button exactly once.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Licensing.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
	internal partial class LicenseDialog : Form
	{
		static LicenseDialog() => LicenseInjector.InjectTo(typeof(LicenseResource));

		public LicenseDialog(Action<Type> showAboutBoxFn, Type componentType, LicenseComponentInfo ctlLicenseInformation,
			Assembly asm, object component)
		{
			_firstTime = true;
			_showAboutBoxFn = showAboutBoxFn;
			_componentType = componentType;

			InitializeComponent();
			InitializeListView();

			InitializeResource(componentType, ctlLicenseInformation, asm, component);
		}

		private void InitializeListView()
		{
			panel1.Visible = false;
			listView1.View = View.List;
			listView1.BorderStyle = BorderStyle.None;
			listView1.SmallImageList = imageList1;
			listView1.Enabled = false;
			listView1.Dock = DockStyle.Top;
			listView1.Height = 120;
			listView1.Dock = DockStyle.Top;

			// Magenta is the transparency key; the order of these adds fixes the image indices 0
			// to 5 used by the items below.
			imageList1.Images.Add(Image.FromStream(LicenseResource.PDFExport), Color.Magenta);
			imageList1.Images.Add(Image.FromStream(LicenseResource.ReportDesigner), Color.Magenta);
			imageList1.Images.Add(Image.FromStream(LicenseResource.DocxExport), Color.Magenta);
			imageList1.Images.Add(Image.FromStream(LicenseResource.ReportWebDesigner), Color.Magenta);
			imageList1.Images.Add(Image.FromStream(LicenseResource.ReportJSViewer), Color.Magenta);
			imageList1.Images.Add(Image.FromStream(LicenseResource.ReportWebDesigner), Color.Magenta);

			// The second argument is an index into imageList1 as filled above.
			listView1.Items.Add(LicenseResource.PDFExportComponent, 0);
			listView1.Items.Add(LicenseResource.ReportDesignerComponent, 1);
			listView1.Items.Add(LicenseResource.DocxExportComponent, 2);
			listView1.Items.Add(LicenseResource.ReportWebDesignerComponent, 3);
			listView1.Items.Add(LicenseResource.ReportJSViewerComponent, 4);
			listView1.Items.Add(LicenseResource.BlazorComponent, 4);
			listView1.Items.Add(LicenseResource.BlazorDesigner, 5);

			// listView2 and listView3 serve as disabled, borderless 5-pixel strips docked left and
			// top, acting as spacers around the list.
			listView2.BorderStyle = BorderStyle.None;
			listView2.Enabled = false;
			listView2.Dock = DockStyle.Left;
			listView2.Width = 5;

			listView3.BorderStyle = BorderStyle.None;
			listView3.Enabled = false;
			listView3.Dock = DockStyle.Top;
			listView3.Height = 5;
		}

		/// <summary>
		/// to ensure focus is on an OK button
		/// </summary>
		/// <param name="e"></param>
		protected override void OnActivated(EventArgs e)
		{
			// Forcing focus only on the first activation leaves focus wherever the user put it
			// when the window is reactivated later.
			if (_firstTime)
			{
				try
				{
					okButton.Focus();
				}
				catch (SecurityException)
				{
					// we don't have permissions: don't enforce focus
				}
				_firstTime = false;
			}
			base.OnActivated(e);
		}

		private void bodyText_LinkClicked(object p, LinkLabelLinkClickedEventArgs e)
		{
			// A link whose LinkData is not a string passes null to GoToLink, where any resulting
			// exception is swallowed.
			var url = e.Link.LinkData as string;
			GoToLink(url);
		}

		protected void RunActivateTool(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// A false result from the activation tool produces an error box titled with the
			// formatted product name.
			if (!ActivationTool.RunActivateTool())
			{
				MessageBox.Show(LicenseResource.LicenseManagerNotFound,
					(string.Format(LicenseResource.About_ProductName, ProductInfo.MajorVersion)),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Navigate to element link in FAQ entry
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void GotoLink_FAQ(object sender, LinkLabelLinkClickedEventArgs e)
		{
			GoToLink("https://developer.vendor.example/reportsnet");
		}

		/// <summary>
		/// Navigate to element link in Activation entry
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void GotoLink_Activation(object sender, LinkLabelLinkClickedEventArgs e)
		{
			GoToLink("https://developer.vendor.example/reportsnet");
		}

		/// <summary>
		/// Navigate to element link in Shop entry
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void GotoLink_Shop(object sender, LinkLabelLinkClickedEventArgs e)
		{
			GoToLink("https://developer.vendor.example/pricing#reports");
		}

		private void GoToLink(string url)
		{
			try
			{
				// Shell execution opens the URL in the default handler; all exceptions are
				// discarded so a failed launch leaves the dialog open.
				Process.Start(new ProcessStartInfo(url)
				{
					UseShellExecute = true
				});
			}
			catch
			{
			}
		}

		protected void ShowAboutBox(object sender, EventArgs e)
		{
			// Invokes the callback supplied to the constructor with the stored component type.
			_showAboutBoxFn(_componentType);
		}

		private void LicenseDialog_Load(object sender, EventArgs e)
		{
			// Scales label1 from its 96-DPI design size, so a 200x40 label becomes 300x60 at 144
			// DPI.
			using (var gra = Graphics.FromImage(new Bitmap(1, 1)))
				label1.Size = new System.Drawing.Size((int)(label1.Size.Width * gra.DpiX / 96), (int)(label1.Size.Height * gra.DpiY / 96));
		}

		public static DialogResult ShowDialog(Action<Type> showAboutBoxFn, Type componentType, LicenseComponentInfo ctlLicenseInformation,
			Assembly asm, object component)
		{
			var dialog = new LicenseDialog(showAboutBoxFn, componentType, ctlLicenseInformation, asm, component);
			try
			{
				// The call takes no arguments, so it resolves to Form.ShowDialog rather than this
				// static overload.
				return dialog.ShowDialog();
			}
			catch (Exception)
			{
				return DialogResult.None;
			}
		}

		#region Dispose
		/// <summary>
		/// Releases the designer's component container when disposing explicitly, before the base
		/// form cleanup.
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
		#endregion
	}
}
