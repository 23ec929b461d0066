using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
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
