using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Utils;
using Xunit;

namespace SlpMain.Tests
{
	public class ImportExportTests
	{
		/// <summary>Opens an import or export through the menu, taking the file its dialog offers (the one the setup remembers).</summary>
		private static Form OpenWithFile(MainWindow main, string sFunction, string sButton)
		{
			main.m_dialog = dlg =>
			{
				Button button = MainWindow.Controls(dlg).OfType<Button>().FirstOrDefault(b => b.Text == sButton);
				if (button == null)
					return false;
				dlg.BeginInvoke((Action)(() => button.PerformClick()));
				return true;
			};
			Form screen = main.Open(sFunction);
			main.m_dialog = null;
			return screen;
		}

		private static void Choose(MainWindow main, ComboBox combo, SlpDataTableId nTableId)
		{
			main.Run(() => { combo.SelectedItem = combo.Items.Cast<SetupTextImport.TableItem>().Single(t => t.m_nTableId == nTableId); });
		}

		/// <summary>Imports a PLU file through the screen, not sent to scales.</summary>
		private static void ImportPlus(MainWindow main, string sFile)
		{
			main.Run(() => { theApp.theSetup.m_Import.m_sFilePath = sFile; });
			SetupTextImport import = Assert.IsType<SetupTextImport>(OpenWithFile(main, "Import From Text File", "Open"));
			Choose(main, import.m_comboData, SlpDataTableId.PLU);
			main.Run(() => { import.m_checkSend.Checked = false; });
			main.Click(import, "Import");
			Assert.Equal(new[] { "Process Completed." }, main.m_aShown);
			main.m_aShown.Clear();
		}

		/// <summary>The description of each PLU as the PLU screen shows it, by number.</summary>
		private static string[] Descriptions(MainWindow main)
		{
			return main.Read(SlpDataTableId.PLU).Rows.Cast<DataRow>().OrderBy(r => (int)r["Plu_No"])
				.Select(r => r["Plu_No"] + ":" + SlpDescTextUtils.GetAsText(r["DescText"] as string) + ":" + (r["PosCode"] as string)).Select(s => s.Replace("\r\n", "|")).ToArray();
		}

		[Fact]
		public void PluDescriptionsImportAndTheExportImportsBack()
		{
			using (MainWindow main = new MainWindow())
			{
				string sLog = Teltavik.Slp.AppLogic.SlpClient.m_EventLog.m_sLogFileName;
				long nLogStart = File.Exists(sLog) ? new FileInfo(sLog).Length : 0;
				string sIn = Path.Combine(main.m_server.m_sWorkDirectory, "PluIn.csv");
				File.WriteAllLines(sIn, new[] { "Plu_No,DescText,UnitPrice,CostPrice", "2001,Carrots,199,90" });
				ImportPlus(main, sIn);
				Assert.Equal(199, main.Read(SlpDataTableId.PLU).Rows.Find(2001)["UnitPrice"]);
				Assert.Equal(new[] { "2001:Carrots:0" }, Descriptions(main));
				// a new description for the PLU
				File.WriteAllLines(sIn, new[] { "Plu_No,DescText", "2001,Baby carrots" });
				ImportPlus(main, sIn);
				// the description's other titles: one text, a text a line, a font and a text a line
				File.WriteAllLines(sIn, new[] { "Plu_No,Desc", "2002,Leeks" });
				ImportPlus(main, sIn);
				File.WriteAllLines(sIn, new[] { "Plu_No,Line1,Line2", "2003,Red,Onions" });
				ImportPlus(main, sIn);
				File.WriteAllLines(sIn, new[] { "Plu_No,Font1,Line1,Font2,Line2", "2004,1,Green,2,Beans" });
				ImportPlus(main, sIn);
				string[] aImported = { "2001:Baby carrots:0", "2002:Leeks:0", "2003:Red|Onions:0", "2004:Green|Beans:0" };
				Assert.Equal(aImported, Descriptions(main));
				// the allergen decoration read its own tables
				string sLogged = File.Exists(sLog) ? File.ReadAllText(sLog).Substring((int)nLogStart) : "";
				Assert.DoesNotContain("Specified cast", sLogged);

				// the PLUs exported, their descriptions changed, the export imported back
				string sOut = Path.Combine(main.m_server.m_sWorkDirectory, "PluOut.csv");
				main.Run(() => { theApp.theSetup.m_Export.m_sFilePath = sOut; });
				SetupTextExport export = Assert.IsType<SetupTextExport>(OpenWithFile(main, "Export To Text File", "Save"));
				Choose(main, export.m_comboData, SlpDataTableId.PLU);
				main.Click(export, "Export");
				main.m_aShown.Clear();
				File.WriteAllLines(sIn, new[] { "Plu_No,Desc", "2001,x", "2002,x", "2003,x", "2004,x" });
				ImportPlus(main, sIn);
				// (under the name the earlier imports used)
				File.Copy(sOut, sIn, true);
				ImportPlus(main, sIn);
				Assert.Equal(aImported, Descriptions(main));
			}
		}

		[Fact]
		public void TextFilesImportAndExport()
		{
			using (MainWindow main = new MainWindow())
			{
				string sIn = Path.Combine(main.m_server.m_sWorkDirectory, "OperatorsIn.csv");
				File.WriteAllLines(sIn, new[] { "Operator_No,OperatorName", "1,Anna", "2,Ben" });
				main.Run(() => { theApp.theSetup.m_Import.m_sFilePath = sIn; });
				SetupTextImport import = Assert.IsType<SetupTextImport>(OpenWithFile(main, "Import From Text File", "Open"));
				Choose(main, import.m_comboData, SlpDataTableId.Operators);
				main.Run(() => { import.m_checkSend.Checked = false; });
				main.Click(import, "Import");
				Assert.Equal(new[] { "Process Completed." }, main.m_aShown);
				DataTable operators = main.Read(SlpDataTableId.Operators);
				Assert.Equal(new[] { "Anna", "Ben" }, operators.Rows.Cast<DataRow>().Select(r => (string)r["OperatorName"]).OrderBy(s => s));
				// the setup remembers the import
				Assert.Equal((int)SlpDataTableId.Operators, main.Run(() => theApp.theSetup.m_Import.m_nImportData));

				// the operators exported into a new file
				string sOut = Path.Combine(main.m_server.m_sWorkDirectory, "OperatorsOut.csv");
				main.Run(() => { theApp.theSetup.m_Export.m_sFilePath = sOut; });
				SetupTextExport export = Assert.IsType<SetupTextExport>(OpenWithFile(main, "Export To Text File", "Save"));
				Choose(main, export.m_comboData, SlpDataTableId.Operators);
				main.Click(export, "Export");
				string[] aLines = File.ReadAllLines(sOut);
				Assert.Equal(3, aLines.Length);
				Assert.StartsWith("Operator_No,", aLines[0]);
				Assert.Contains("Ben", aLines[2]);

				// a file without the key field is refused
				main.m_aShown.Clear();
				File.WriteAllLines(sIn, new[] { "OperatorName", "Carl" });
				import = Assert.IsType<SetupTextImport>(OpenWithFile(main, "Import From Text File", "Open"));
				main.Click(import, "Import");
				Assert.StartsWith("TextFormatError", Assert.Single(main.m_aShown));
				Assert.Equal(2, main.Read(SlpDataTableId.Operators).Rows.Count);

				// the planner's schedule entries
				main.m_aShown.Clear();
				Form planner = main.Open("Planner(Scheduler)");
				main.Click(planner, "Add");
				main.Click(main.Active(), "Save");
				Assert.Equal(1, main.Read(SlpDataTableId.Scheduler).Rows.Count);
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
