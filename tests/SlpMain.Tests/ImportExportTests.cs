using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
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
