using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.Viewer.WinformsSpecific;
using Teltavik.Slp.SlpClientTools;
using Xunit;
using Point = System.Drawing.Point;

namespace Teltavik.Slp.Tests
{
	/// <summary>
	/// 087's report preview (PreviewActiveReport): a form over the report library's WinForms viewer, made with a
	/// section document by the program that shows it. The viewer checks its licence when the form makes it.
	/// </summary>
	public class PreviewTests
	{
		private static readonly Assembly Library = typeof(PageReport).Assembly;

		private static void OnUiThread(Action body)
		{
			Exception error = null;
			System.Threading.Thread thread = new System.Threading.Thread(() =>
			{
				try { body(); }
				catch (Exception e) { error = e; }
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromMinutes(3)));
			if (error != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>A label list of PLUs: a text box a row, run behind the report's own licence check.</summary>
		private static GrapeCity.ActiveReports.Document.SectionDocument PluList(int nRows)
		{
			DataTable plus = new DataTable();
			plus.Columns.Add("Name");
			for (int i = 1; i <= nRows; i++)
				plus.Rows.Add("PLU" + i);
			SectionReport report = new SectionReport();
			Detail detail = (Detail)report.Sections.Add(SectionType.Detail, "Detail");
			detail.Height = 0.3f;
			detail.Controls.Add(new GrapeCity.ActiveReports.SectionReportModel.TextBox { Name = "txtName", DataField = "Name", Location = new PointF(0, 0), Size = new SizeF(2, 0.25f) });
			report.DataSource = plus;
			typeof(SectionReport).GetMethod("RunImpl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(report, new object[] { false });
			return report.Document;
		}

		[Fact]
		public void PreviewWithoutLicenceShowsTheViewersLicenceDialogAndIsRefused() => OnUiThread(() =>
		{
			GrapeCity.ActiveReports.Document.SectionDocument document = PluList(40);
			List<string> seen = new List<string>();
			Timer closer = new Timer { Interval = 100 };
			closer.Tick += (s, e) =>
			{
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "LicenseDialog").ToList())
				{
					seen.AddRange(new[] { dialog.Text }.Concat(dialog.Controls.Cast<Control>().Select(c => c.Text)));
					dialog.Close();
				}
			};
			closer.Start();
			// At run time the viewer's licence provider ends the program after the dialog; in a designer's context
			// (as here) the same refusal throws.
			LicenseContext saved = LicenseManager.CurrentContext;
			LicenseManager.CurrentContext = new DesigntimeLicenseContext();
			try
			{
				LicenseException refusal = Assert.Throws<LicenseException>(() => new PreviewActiveReport(document, 150));
				Assert.Contains("Viewer", refusal.Message);
			}
			finally
			{
				LicenseManager.CurrentContext = saved;
				closer.Stop();
			}
			Assert.Contains("License Information", seen);
			Assert.Contains(seen, t => t.Contains("license not found"));
		});

		/// <summary>
		/// Behind the licence check: the viewer's parts joined as its constructor joins them (as the report library's
		/// ViewerControlTests do) on a maximized form, given what PreviewActiveReport gives its viewer: the designer's
		/// whole-page zoom, then the document. The first page is drawn whole, and the toolbar pages through it.
		/// </summary>
		[Fact]
		public void PreviewsViewerShowsTheDocumentBehindTheLicenceCheck() => OnUiThread(() =>
		{
			System.Threading.SynchronizationContext saved = System.Threading.SynchronizationContext.Current;
			// The UI context the model posts to: WindowsFormsSynchronizationContext under Mono serves only the
			// process's first window thread, so the test's own queue is run by Pump.
			UiQueue queue = new UiQueue();
			System.Threading.SynchronizationContext.SetSynchronizationContext(queue);
			ViewerModel model = new ViewerModel { IsWpf = false };
			model.IsRunningInsideVisualStudio = () => false;
			WindowsApplicationContext context = WindowsApplicationContext.CreateViewerContext(model);
			ViewerViewModel viewModel = new ViewerViewModel(context, model);
			Control pane = (Control)Create("GrapeCity.ActiveReports.Viewer.Win.Views.ReportPaneView", context, viewModel.PrimaryReportPane, null);
			pane.Dock = DockStyle.Fill;
			ToolStrip toolbar = (ToolStrip)Create("GrapeCity.ActiveReports.Viewer.Win.Views.MainToolstrip");
			toolbar.GetType().GetMethod("BindToModel", new[] { typeof(ToolbarViewModel), typeof(bool), typeof(ViewerModel) }).Invoke(toolbar, new object[] { viewModel.Toolbar, false, model });
			ViewerApi api = new ViewerApi(model, viewModel, context, () => { });
			using (Form form = new Form { Text = "Preview", WindowState = FormWindowState.Maximized })
			{
				form.Controls.Add(pane);
				form.Controls.Add(toolbar);
				form.Show();
				try
				{
					api.Zoom = -2F;
					api.Document = PluList(90);
					queue.Pump(() => model.Report?.LoadState == LoadState.Completed && model.CurrentPane.CurrentPageIndex == 0);
					Assert.Equal(-2F, api.Zoom);
					Assert.True(model.Document.PageCount > 2);

					Control page = Descendants(pane).Single(c => c.GetType().Name == "SinglePageView");
					using (Bitmap shot = new Bitmap(page.Width, page.Height))
					{
						page.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
						Assert.Contains(Enumerable.Range(0, shot.Width / 2).SelectMany(x => Enumerable.Range(0, shot.Height / 2).Select(y => shot.GetPixel(x * 2, y * 2))), p => p.R < 80 && p.G < 80 && p.B < 80);
					}

					toolbar.Items["tsbLastPage"].PerformClick();
					queue.Pump(() => model.CurrentPane.CurrentPageIndex == model.Document.PageCount - 1);
					Assert.Equal(model.Document.PageCount - 1, model.CurrentPane.CurrentPageIndex);
				}
				finally
				{
					api.Dispose();
					System.Threading.SynchronizationContext.SetSynchronizationContext(saved);
				}
			}
		});

		private static object Create(string type, params object[] args)
			=> Activator.CreateInstance(Library.GetType(type, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

		private static IEnumerable<Control> Descendants(Control parent)
			=> parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

		private sealed class UiQueue : System.Threading.SynchronizationContext
		{
			private readonly System.Collections.Concurrent.BlockingCollection<Action> m_queue = new System.Collections.Concurrent.BlockingCollection<Action>();
			private readonly int m_nThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

			public override void Post(System.Threading.SendOrPostCallback d, object state) => m_queue.Add(() => d(state));

			public override void Send(System.Threading.SendOrPostCallback d, object state)
			{
				if (System.Threading.Thread.CurrentThread.ManagedThreadId == m_nThread) { d(state); return; }
				using (System.Threading.ManualResetEventSlim done = new System.Threading.ManualResetEventSlim())
				{
					m_queue.Add(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}

			/// <summary>Runs the form's messages and the posted updates until the condition holds (two minutes at most).</summary>
			public void Pump(Func<bool> done)
			{
				DateTime end = DateTime.UtcNow.AddMinutes(2);
				do
				{
					while (m_queue.TryTake(out Action work))
						work();
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				while (!done() && DateTime.UtcNow < end);
			}
		}
	}
}
