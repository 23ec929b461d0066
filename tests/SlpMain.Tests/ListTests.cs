using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace SlpMain.Tests
{
	public class ListTests
	{
		/// <summary>Clicks Preview on a list screen and prints the preview's document to pages; returns the data PrintControl printed.</summary>
		private static XmlDocument Preview(MainWindow main, Form list, out PreviewPageInfo[] aPages)
		{
			PrintDocument document = null;
			main.m_dialog = f =>
			{
				if (f is PrintPreviewDialog preview)
					document = preview.Document;
				return false;
			};
			main.Click(list, "Preview");
			main.m_dialog = null;
			Assert.True(document != null, "no preview: " + string.Join("|", main.m_aShown));
			PreviewPageInfo[] aRendered = null;
			XmlDocument data = main.Run(() =>
			{
				PreviewPrintController controller = new PreviewPrintController();
				document.PrintController = controller;
				document.Print();
				aRendered = controller.GetPreviewPageInfo();
				PrintControl print = MainWindow.Controls(list).OfType<PrintControl>().Single();
				return (XmlDocument)typeof(PrintControl).GetField("dataXml", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(print);
			});
			aPages = aRendered;
			main.m_aShown.Clear();
			return data;
		}

		/// <summary>The texts of the printed table's body rows.</summary>
		private static string[][] Body(XmlDocument data)
		{
			return data["root"]["table"]["tablebody"].ChildNodes.Cast<XmlNode>()
				.Select(tr => tr.ChildNodes.Cast<XmlNode>().Select(td => td.InnerText).ToArray()).ToArray();
		}

		/// <summary>Whether the page holds anything drawn.</summary>
		private static bool Drawn(PreviewPageInfo page)
		{
			Bitmap bitmap = new Bitmap(page.Image);
			for (int y = 0; y < bitmap.Height; y += 2)
				for (int x = 0; x < bitmap.Width; x += 2)
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5)
						return true;
			return false;
		}

		/// <summary>
		/// No scale model of this setup offers the list reports (UpdateSupportedFunctions enables none of reports 1 to 41):
		/// the test's setup offers them, and the menu is built again.
		/// </summary>
		private static void OfferLists(MainWindow main)
		{
			main.Run(() =>
			{
				foreach (SlpReportId nReportId in new[] { SlpReportId.PluList, SlpReportId.MessageList, SlpReportId.PluPriceZone,
					SlpReportId.Profit, SlpReportId.Image, SlpReportId.PricerEANCodeList })
					Teltavik.Slp.AppLogic.SlpClient.m_Setup.m_aReportPermissions.SetSetting((int)nReportId, true);
				main.Call("ImportXml");
			});
		}

		/// <summary>The values of a list screen's only row.</summary>
		private static object[] Grid(MainWindow main, Form list)
		{
			return main.Run(() => ((DataRowView)MainWindow.Controls(list).OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Single().DataBoundItem).Row.ItemArray);
		}

		[Fact]
		public void PluListsShowAndPrintThePlus()
		{
			using (MainWindow main = new MainWindow())
			{
				OfferLists(main);
				// nothing to print yet: refused
				Form list = main.Open("PLU List");
				Assert.IsType<PluForm>(list);
				main.Click(list, "Preview");
				Assert.Equal(new[] { "There is no data to print." }, main.m_aShown);
				main.m_aShown.Clear();

				Form plus = main.Open("Add/Modify/Delete PLUs");
				main.Click(plus, "Add");
				Form plu = main.Active();
				main.Edit(plu, "Plu_No", "1234");
				main.Edit(plu, "UnitPrice", "250");
				main.Edit(plu, "CostPrice", "100");
				main.Click(plu, "Save");

				// the lists show the PLU with their kind's columns
				Assert.Equal(new object[] { 1234, 250 }, Grid(main, main.Open("PLU List")).Take(2));
				Assert.Equal(new object[] { 1234, 250, 100, 150 }, Grid(main, main.Open("PLU Profit List")));
				Assert.Equal(1234, Grid(main, main.Open("Pricer EAN Code List"))[0]);

				// printed on one page: the list's head and its PLU row
				XmlDocument data = Preview(main, main.Open("PLU Profit List"), out PreviewPageInfo[] aPages);
				Assert.Equal(new[] { "Plu_No", "UnitPrice", "CostPrice", "Profit" },
					data["root"]["table"]["tablehead"].FirstChild.ChildNodes.Cast<XmlNode>().Select(td => td.InnerText));
				Assert.Equal(new[] { "1234", "250", "100", "150" }, Body(data).Single());
				Assert.Single(aPages);
				Assert.True(Drawn(aPages[0]));
			}
		}

		/// <summary>Whether the band of the page between two heights (in millimetres from the top) holds anything drawn.</summary>
		private static bool Ink(Bitmap bitmap, double dTopMm, double dBottomMm)
		{
			// the preview's pages are drawn at the screen's 96 dpi
			double dPxPerMm = 96 / 25.4;
			for (int y = (int)(dTopMm * dPxPerMm); y < (int)(dBottomMm * dPxPerMm); y++)
				for (int x = 0; x < bitmap.Width; x += 2)
					if (bitmap.GetPixel(x, y).GetBrightness() < 0.5)
						return true;
			return false;
		}

		/// <summary>The words of a PDF's first page with their heights on it (in millimetres), as pdftotext finds them.</summary>
		private static Tuple<string, double>[] Words(string sPdf)
		{
			System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("pdftotext", "-bbox -f 1 -l 1 \"" + sPdf + "\" -");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(info))
			{
				XmlDocument html = new XmlDocument();
				html.LoadXml(process.StandardOutput.ReadToEnd().Replace("<!DOCTYPE", "<!--").Replace("dtd\">", "dtd\" -->"));
				process.WaitForExit();
				return html.GetElementsByTagName("word").Cast<XmlElement>()
					.Select(w => Tuple.Create(w.InnerText, double.Parse(w.GetAttribute("yMax"), System.Globalization.CultureInfo.InvariantCulture) * 25.4 / 72)).ToArray();
			}
		}

		/// <summary>
		/// The list's preview window shows its page, and the printout on the PDF printer holds the page: the title at
		/// the top, the column heads and a row per PLU below it, the footer at the bottom (sizes in millimetres).
		/// </summary>
		[Fact]
		public void PluListPreviewAndPrintoutHoldTheRows()
		{
			using (MainWindow main = new MainWindow())
			{
				OfferLists(main);
				Form plus = main.Open("Add/Modify/Delete PLUs");
				foreach (string[] aPlu in new[] { new[] { "1234", "250", "100" }, new[] { "1235", "300", "120" } })
				{
					main.Click(plus, "Add");
					main.Edit(main.Active(), "Plu_No", aPlu[0]);
					main.Edit(main.Active(), "UnitPrice", aPlu[1]);
					main.Edit(main.Active(), "CostPrice", aPlu[2]);
					main.Click(main.Active(), "Save");
				}
				Form list = main.Open("PLU Profit List");

				// the preview window's pages (Mono's PrintPreviewControl keeps them in page_infos), once it has made them
				// (copied: closing it disposes them)
				Bitmap[] aPages = null;
				int nTicks = 0;
				main.m_dialog = f =>
				{
					if (!(f is PrintPreviewDialog preview))
						return false;
					PreviewPageInfo[] aMade = (PreviewPageInfo[])typeof(PrintPreviewControl).GetField("page_infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preview.PrintPreviewControl);
					aPages = aMade?.Select(i => new Bitmap(i.Image)).ToArray();
					if (aPages != null || ++nTicks > 100)
						preview.Close();
					return true;
				};
				main.Click(list, "Preview");
				main.m_dialog = null;
				Assert.NotNull(aPages);
				Bitmap page = Assert.Single(aPages);
				// title (8), heads (20 to 32), two rows of 6, footer (274); nothing between
				Assert.True(Ink(page, 6, 14), "title");
				Assert.True(Ink(page, 21, 31), "heads");
				Assert.True(Ink(page, 33, 37), "row 1");
				Assert.True(Ink(page, 39, 43), "row 2");
				Assert.False(Ink(page, 46, 272), "between");
				Assert.True(Ink(page, 273, 281), "footer");

				// printed: the PDF printer's new file
				string sPdfDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
				string[] aBefore = Directory.Exists(sPdfDir) ? Directory.GetFiles(sPdfDir, "*.pdf") : new string[0];
				main.Click(list, "Print");
				Tuple<string, double>[] aWords = null;
				for (int i = 0; i < 120 && aWords == null; i++)
				{
					System.Threading.Thread.Sleep(500);
					foreach (string sPdf in Directory.Exists(sPdfDir) ? Directory.GetFiles(sPdfDir, "*.pdf").Except(aBefore) : new string[0])
					{
						Tuple<string, double>[] aFound = Words(sPdf);
						if (aFound.Any(w => w.Item1 == "Printed:") && aFound.Any(w => w.Item1 == "1235"))
							aWords = aFound;
					}
				}
				Assert.True(aWords != null, "no printout in " + sPdfDir);
				Func<string, double> at = sWord => aWords.First(w => w.Item1 == sWord).Item2;
				Assert.InRange(at("PLU"), 8, 14);
				Assert.InRange(at("CostPrice"), 20, 32);
				Assert.InRange(at("1234"), 32, 38);
				Assert.InRange(at("1235"), 38, 44);
				Assert.InRange(at("Printed:"), 274, 281);
			}
		}

		[Fact]
		public void MessageImageAndLabelBatchListsShowTheirRecords()
		{
			using (MainWindow main = new MainWindow())
			{
				OfferLists(main);
				Form extra = main.Open("Extra Message1");
				main.Click(extra, "Add");
				main.Edit(main.Active(), "Message_No", "7");
				main.Edit(main.Active(), "DescText", "Fresh today");
				main.Click(main.Active(), "Save");
				Form messages = main.Open("Message List");
				Assert.IsType<MsgListForm>(messages);
				Assert.Equal(new object[] { "ExtraMsg1", 7, "Fresh today" }, Grid(main, messages));

				// no SR or UNI-7 image yet: the preset image list is empty, its print refused
				Form imageList = main.Open("SR & UNI-7 Preset Image");
				Assert.IsType<ImageForm>(imageList);
				main.Click(imageList, "Preview");

				// the price zone list: none yet, its print refused
				Form zones = main.Open("PLU by Price Zone");
				main.Click(zones, "Print");
				Assert.Equal(new[] { "There is no data to print.", "There is no data to print." }, main.m_aShown);

				// a UNI-7 image is listed
				Form images = main.Open("UNI-7 Images");
				main.Click(images, "Add");
				main.Edit(main.Active(), "ImageName", "Apple");
				main.Click(main.Active(), "Save");
				Assert.Equal(new object[] { 1, "Apple" }, Grid(main, main.Open("SR & UNI-7 Preset Image")).Take(2));

				// label batch printing: a batch saved
				Form batch = main.Open("Label Batch Printing");
				main.Click(batch, "Add");
				main.Click(main.Active(), "Save");
				Assert.Equal(1, main.Read(SlpDataTableId.LabelBatch).Rows.Count);
			}
		}
	}
}
