using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Xunit;

// theApp is one server per process: its test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Teltavik.Slp.Tests
{
	/// <summary>
	/// A scheduled text import and export of PLUs as the server's Scheduler runs them: the server
	/// started standalone on the shipped setup (its database on the SQL Server stand-in), a
	/// server-side login, the database opened, TextImport.DoImport then TextExport.DoExport.
	/// </summary>
	public class TextImportExportTests : IClassFixture<SqlServerStandIn>, IDisposable
	{
		private readonly SqlServerStandIn m_server;

		public TextImportExportTests(SqlServerStandIn server)
		{
			m_server = server;
			theApp.m_sWorkDirectory = server.m_sWorkDirectory;
			theApp.m_EventLog = new SlpEventLog();
			SlpSetup setup = new SlpSetup();
			Assert.True(setup.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.ser")));
			SlpDbDef dbDef = setup.m_dbSettings.GetSingleFileDbDef();
			dbDef.m_sDataSource = server.m_sDataSource;
			dbDef.m_sDbName = "SlpTextImport";
			Assert.True(setup.Save(Path.Combine(server.m_sWorkDirectory, "Setup.ser")));
			Assert.True(theApp.StartStandalone());
			Assert.Equal(SlpErrCode.OK, theApp.theSetup.m_dbSettings.CreateDatabases());

			// the data a setup offers follows its scales: one scale, added as the setup server
			// does
			theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpScaleDef { m_nId = 1, m_sName = "Scale1", m_nModel = SlpScaleModel.UNI7, m_bIsEnabled = false });
			theApp.theSetup.UpdateSupportedFunctions();
		}

		public void Dispose()
		{
			theApp.Stop();
		}

		[Fact]
		public void ImportedPlusExportAsTheyCameIn()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			SlpSetupImport import = new SlpSetupImport();
			import.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "PluIn.csv");
			import.m_nImportData = (int)SlpDataTableId.PLU;
			import.m_bSendToScales = false;
			File.WriteAllLines(import.m_sFilePath, new[] { "Plu_No,UnitPrice,Tare", "1,199,5", "2,299,0" });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, new TextImport(client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));

			SlpSetupExport export = new SlpSetupExport();
			export.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "PluOut.csv");
			export.m_nExportData = (int)SlpDataTableId.PLU;
			export.m_aFieldIds = new SlpArrayList { (int)PLU_FIELDS.PLUNO, (int)PLU_FIELDS.UNITPRICE, (int)PLU_FIELDS.TARE };
			Assert.Equal(SlpErrCode.OK, new TextExport(client, export).DoExport(null));
			Assert.Equal(File.ReadAllLines(import.m_sFilePath), File.ReadAllLines(export.m_sFilePath));
		}

		[Fact]
		public void ImportWithACommandColumnWrapsEveryLinesDescriptionToItsLabelWidth()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// a command column before the label width column; label 5 is 3 characters wide, other
			// labels do not wrap
			theApp.theSetup.m_GeneralSettings.m_sImportCmdTag = "Cmd";
			SlpScaleFont font = new SlpScaleFont { m_sName = "Font1" };
			theApp.theSetup.m_ScaleFontSettings.m_aScaleFonts.Add(font);
			theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth = 0;
			theApp.theSetup.m_LabelSizeSettings.m_aLabelSizes.Add(new SlpLabelSize { m_sName = "Label5", m_nLabelNo = 5, m_nDescWidth = 3 * font.m_nCharDispX });
			SlpSetupImport import = new SlpSetupImport();
			import.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "PluCmdIn.csv");
			import.m_nImportData = (int)SlpDataTableId.PLU;
			import.m_bSendToScales = false;
			File.WriteAllLines(import.m_sFilePath, new[] { "Cmd,Plu_No,LabelWidth,Line1", "U,31,5,Tea cup", "U,32,5,Tea cup", "U,33,5,Tea cup" });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, new TextImport(client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
			DataTable dt;
			client.GetTable(SlpDataTableId.PLU).Get(out dt);
			// the PLUs and the font go again: other cases import PLU 31 with an empty description
			theApp.theSetup.m_ScaleFontSettings.m_aScaleFonts.Remove(font);
			foreach (int nPluNo in new[] { 31, 32, 33 })
				Assert.Equal(SlpErrCode.OK, client.GetTable(SlpDataTableId.PLU).Delete(nPluNo));
			foreach (int nPluNo in new[] { 31, 32, 33 })
				Assert.Equal("Tea\r\ncup", SlpDescTextUtils.GetAsText((string)dt.Rows.Find(nPluNo)["DescText"]));
		}

		[Fact]
		public void CaldaTixHostImportKeepsAUnitPriceOf4()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// as Scheduler.RunHostImport runs the CALDATIX host import
			HostImpCaldaTix hostImp = new HostImpCaldaTix();
			hostImp.m_SlpClient = client;
			hostImp.m_ImportSettings = new SlpSetupImport();
			hostImp.m_ImportSettings.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "HostIn.csv");
			File.WriteAllLines(hostImp.m_ImportSettings.m_sFilePath, new[] { "Plu_No,UnitPrice,DescText", "11,4,Oolong tea", "12,5,Green tea" });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, hostImp.DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
			DataTable dt;
			client.GetTable(SlpDataTableId.PLU).Get(out dt);
			Assert.Equal("Oolong tea", Teltavik.Slp.Utils.SlpDescTextUtils.GetAsText((string)dt.Rows.Find(11)["DescText"]));

			SlpSetupExport export = new SlpSetupExport();
			export.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "HostOut.csv");
			export.m_nExportData = (int)SlpDataTableId.PLU;
			export.m_aFieldIds = new SlpArrayList { (int)PLU_FIELDS.PLUNO, (int)PLU_FIELDS.UNITPRICE };
			Assert.Equal(SlpErrCode.OK, new TextExport(client, export).DoExport(null));
			string[] aLines = File.ReadAllLines(export.m_sFilePath);
			Assert.Contains("11,4", aLines);
			Assert.Contains("12,5", aLines);
		}

		[Fact]
		public void ZalviMexHostImportHandsNet25ScalesTheChangedPlus()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// a NET25 scale beside the other one: with split commands the NET25 commands come back
			((SlpScaleDef)theApp.theSetup.m_ScaleSettings.m_aScaleDefs[0]).m_bIsEnabled = true;
			theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpScaleDef { m_nId = 2, m_sName = "Scale2", m_nModel = SlpScaleModel.NET2501, m_bIsEnabled = true });
			HostImpZalviMex hostImp = new HostImpZalviMex();
			hostImp.m_SlpClient = client;
			hostImp.m_ImportSettings = new SlpSetupImport();
			hostImp.m_ImportSettings.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "ZalviMexIn.txt");
			// a PLU line: PLU at 1, every other column 0
			File.WriteAllLines(hostImp.m_ImportSettings.m_sFilePath, new[] { "HPLU", "P000031".PadRight(107, '0') });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, hostImp.DoImport(out nReqId, null, true, out aScaleIds, out aCmds));
			SlpScaleCmd pluCmd = Assert.Single(aCmds.Cast<SlpScaleCmd>(), cmd => cmd.m_nTableId == (int)SlpDataTableId.PLU);
			Assert.Equal(new ArrayList { 31L }, (ArrayList)pluCmd.m_Tag);
		}

		[Fact]
		public void ExportOfAllFieldsAndZonesKeepsItsColumnsWhenRepeated()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			SlpSetupExport export = new SlpSetupExport();
			export.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "PluAll.csv");
			export.m_nExportData = (int)SlpDataTableId.PLU;
			export.m_bPriceZone = true;
			Assert.Equal(SlpErrCode.OK, new TextExport(client, export).DoExport(null));
			string sTitles = File.ReadAllLines(export.m_sFilePath)[0];
			Assert.Equal(SlpErrCode.OK, new TextExport(client, export).DoExport(null));
			Assert.Equal(sTitles, File.ReadAllLines(export.m_sFilePath)[0]);
		}

		// rows of a table with their defaults, each given by its key values in field order
		private static void PutRows(SlpClient client, SlpDataTableId nTableId, params int[][] aKeys)
		{
			SlpDbTable table = client.GetTable(nTableId);
			DataTable dt;
			Assert.Equal(SlpErrCode.OK, table.Get(out dt));
			foreach (int[] aKey in aKeys)
			{
				DataRow row = dt.NewRow();
				table.SetDefaults(row, (long)aKey[aKey.Length - 1]);
				for (int i = 0; i < aKey.Length; i++)
				{
					table.SetValue(row, i, aKey[i]);
				}
				dt.Rows.Add(row);
			}
			Assert.Equal(SlpErrCode.OK, table.Update(dt));
		}

		private SlpErrCode ExportAll(SlpClient client, SlpDataTableId nTableId, string sFileName)
		{
			SlpSetupExport export = new SlpSetupExport();
			export.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, sFileName);
			export.m_nExportData = (int)nTableId;
			return new TextExport(client, export).DoExport(null);
		}

		[Fact]
		public void KeyboardExportGoesOnPastAKeyboardWithoutKeys()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// keyboard 2 has no keys
			PutRows(client, SlpDataTableId.Keyboard, new[] { 1 }, new[] { 2 }, new[] { 3 });
			PutRows(client, SlpDataTableId.KeyboardKeys, new[] { 1, 5 }, new[] { 3, 5 });
			Assert.Equal(SlpErrCode.OK, ExportAll(client, SlpDataTableId.Keyboard, "KbdOut.csv"));
			Assert.Contains(File.ReadAllLines(Path.Combine(m_server.m_sWorkDirectory, "KbdOut.csv")), sLine => sLine.StartsWith("3,"));
		}

		[Fact]
		public void Net4KeyboardExportGoesOnPastAKeyboardWithoutKeys()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// keyboard 2 has no keys
			PutRows(client, SlpDataTableId.Net4Presets, new[] { 1 }, new[] { 2 }, new[] { 3 });
			PutRows(client, SlpDataTableId.Net4PresetKeys, new[] { 1, 5 }, new[] { 3, 5 });
			Assert.Equal(SlpErrCode.OK, ExportAll(client, SlpDataTableId.Net4Presets, "Net4KbdOut.csv"));
			Assert.Contains(File.ReadAllLines(Path.Combine(m_server.m_sWorkDirectory, "Net4KbdOut.csv")), sLine => sLine.StartsWith("3,"));
		}

		[Fact]
		public void Uni7KeyboardExportGoesOnPastAKeyboardWithoutKeys()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// keyboard 2 has no keys
			PutRows(client, SlpDataTableId.Uni7Presets, new[] { 1 }, new[] { 2 }, new[] { 3 });
			PutRows(client, SlpDataTableId.Uni7PresetKeys, new[] { 1, 5 }, new[] { 3, 5 });
			Assert.Equal(SlpErrCode.OK, ExportAll(client, SlpDataTableId.Uni7Presets, "Uni7KbdOut.csv"));
			Assert.Contains(File.ReadAllLines(Path.Combine(m_server.m_sWorkDirectory, "Uni7KbdOut.csv")), sLine => sLine.StartsWith("0,3,"));
		}

		[Fact]
		public void SchemeExportGoesOnPastASchemeWithoutTexts()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// scheme 2 has no texts
			PutRows(client, SlpDataTableId.Scheme, new[] { 1 }, new[] { 2 }, new[] { 3 });
			PutRows(client, SlpDataTableId.SchemeText, new[] { 1, 5 }, new[] { 3, 5 });
			Assert.Equal(SlpErrCode.OK, ExportAll(client, SlpDataTableId.Scheme, "SchemeOut.csv"));
			Assert.Contains(File.ReadAllLines(Path.Combine(m_server.m_sWorkDirectory, "SchemeOut.csv")), sLine => sLine.StartsWith("3,"));
		}

		[Fact]
		public void SingleSchemeExportHasTheSchemeColumns()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			PutRows(client, SlpDataTableId.Scheme, new[] { 7 });
			PutRows(client, SlpDataTableId.SchemeText, new[] { 7, 5 });
			SlpSetupExport export = new SlpSetupExport();
			export.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "SchemeOne.csv");
			export.m_nExportData = (int)SlpDataTableId.Scheme;
			export.m_bIsSingleKeyboard = true;
			export.m_nKeyboardNo = 7;
			Assert.Equal(SlpErrCode.OK, new TextExport(client, export).DoExport(null));
			string[] aLines = File.ReadAllLines(export.m_sFilePath);
			Assert.Contains("SchemeName", aLines[0].Split(','));
			Assert.Equal(aLines[0].Split(',').Length, aLines[1].Split(',').Length);
		}

		[Fact]
		public void SeAsiaPluImportKeepsEveryMessageLine()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// six extra message digits: a 120-byte PLU record, then twelve 57-byte message lines
			theApp.theSetup.m_GeneralSettings.m_nNumExMsgDigits = 6;
			System.Text.StringBuilder sb = new System.Text.StringBuilder("000031".PadRight(120, '0'));
			for (int i = 1; i <= 12; i++)
			{
				sb.Append(("Line " + i).PadRight(57));
			}
			SlpSetupImport import = new SlpSetupImport();
			import.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "SeAsiaIn.txt");
			import.m_nImportData = (int)SlpDataTableId.PLU;
			import.m_TextFormat = TextFormat.SeAsia;
			import.m_bSendToScales = false;
			File.WriteAllLines(import.m_sFilePath, new[] { sb.ToString() });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, new TextImport(client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
			// the PLU goes again: the other cases export all PLUs of this database
			DataTable dt;
			client.GetTable(SlpDataTableId.PLU).Get(31, out dt);
			Assert.Equal(SlpErrCode.OK, client.GetTable(SlpDataTableId.PLU).Delete(31));
			Assert.EndsWith("Line 12", (string)dt.Rows[0]["DescText"]);
		}

		[Fact]
		public void SchedulerImportSkipsRepeatFlagInPlace()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// the titles include RepeatFlag, a column the import skips
			SlpSetupImport import = new SlpSetupImport();
			import.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "SchedulerIn.csv");
			import.m_nImportData = (int)SlpDataTableId.Scheduler;
			import.m_bSendToScales = false;
			File.WriteAllLines(import.m_sFilePath, new[] { "SchedulerNo,Description,RepeatFlag,RepeatType", "1,Daily,1,2" });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, new TextImport(client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
			DataTable dt;
			client.GetTable(SlpDataTableId.Scheduler).Get(out dt);
			Assert.Equal(2, Convert.ToInt32(dt.Rows[0]["RepeatType"]));
		}

		[Fact]
		public void CustomersImportWithoutTitles()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			// the columns follow the table's own field order, with no title line
			SlpSetupImport import = new SlpSetupImport();
			import.m_sFilePath = Path.Combine(m_server.m_sWorkDirectory, "CustomerIn.csv");
			import.m_nImportData = (int)SlpDataTableId.Customer;
			import.m_bSendToScales = false;
			import.m_bColumnTitles = false;
			File.WriteAllLines(import.m_sFilePath, new[] { "7,Alice,100,20,5" });
			int nReqId;
			ArrayList aScaleIds, aCmds;
			Assert.Equal(SlpErrCode.OK, new TextImport(client, import).DoImport(out nReqId, null, false, out aScaleIds, out aCmds));
			DataTable dt;
			client.GetTable(SlpDataTableId.Customer).Get(out dt);
			Assert.Equal("Alice", dt.Rows[0]["CustomerName"]);
		}

		[Fact]
		public void WeeklyExportSavedDaysAgoIsNextDueAheadOfNow()
		{
			// as Scheduler.UpdateSchedOpTimes moves a weekly item on after it ran
			ScheduleItem item = new ScheduleItem();
			item.m_nRepeatType = ScheduleRepeatType.Weekly;
			item.m_PluProd.m_sDayOfWeekEnd = "YYYYYYY";
			item.m_PluProd.m_dtRepeatTime = DateTime.Now.AddDays(-5);
			item.ResetSchedTime();
			Assert.True(item.m_dtExecTime > DateTime.Now);
		}

		[Fact]
		public void Iz7000TransactionKeepsTheLastFieldOfTheData()
		{
			// as SlpIz7000Scale reads a received transaction: a title line, the header, the data
			byte[] aData = System.Text.Encoding.ASCII.GetBytes("IZ7000\r\nDate,Time,Weight\r\n2024/03/05,07:08:09,1234");
			IzTranProdImportData tran = new IzTranProdImportData(new System.Collections.Generic.List<byte>(aData));
			Assert.Equal("1234", tran.GetValue(8));
		}

		[Fact]
		public void ServerFilesOutsideThePictureFoldersAreNotHandedOut()
		{
			SlpClient client = new SlpClient();
			Assert.Equal(SlpErrCode.OK, client.ServerSideLogin("Scheduler", null));
			Assert.Equal(SlpErrCode.OK, client.OpenDb(0));

			MemoryStream ms;
			client.GetBinaryDataInServer(Path.Combine(m_server.m_sWorkDirectory, "Setup.ser"), out ms);
			Assert.Null(ms);
		}

		[Fact]
		public void ScaleStatusLinesOutlastACompaction()
		{
			SlpSetupCustLog log = new SlpSetupCustLog();
			log.m_bScaleStatus = true;
			log.m_nScaleStatusKeepDays = 30;
			log.m_sScaleStatusPath = Path.Combine(m_server.m_sWorkDirectory, "ScaleStatus.txt");
			Assert.Equal(SlpErrCode.OK, log.WriteScaleStatusLog(new SlpArrayList { new SlpScaleSts { m_sName = "Scale1", m_bIsEnabled = true } }));
			log.CompactAllLogFile();
			Assert.Contains(File.ReadAllLines(log.m_sScaleStatusPath), sLine => sLine.Contains("Scale1"));
		}

		[Fact]
		public void ScaleTcpServerAnswersTheFirstMessageOfAnAstraXtScale()
		{
			// an AstraXT scale at this machine's address
			Slp4000ScaleDef scaleDef = new Slp4000ScaleDef(SlpScaleModel.AstraXT) { m_nId = 2, m_sName = "Scale2", m_sHostName = "127.0.0.1", m_bIsEnabled = false };
			theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(scaleDef);
			theApp.theScales.m_aScales.Add(new Slp4000Scale(scaleDef, m_server.m_sWorkDirectory, 0));

			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			using (TcpClient scale = new TcpClient())
			{
				scale.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
				StateObject state = new StateObject { workSocket = listener.AcceptSocket() };
				listener.Stop();
				// message 80 in the AstraXT header: number, function, device type, flag, size
				scale.GetStream().Write(new byte[] { 0x80, 0, 0, 0, 8, 0, 0, 0 }, 0, 8);
				Task.Run(() => new SlpScaleTcpServer(0).ProcessReceivedDatas(state));

				// message 80 is acknowledged as soon as its header arrives
				scale.ReceiveTimeout = 10000;
				byte[] aResponse = new byte[20];
				int n = 0, nRead;
				while (n < aResponse.Length && (nRead = scale.GetStream().Read(aResponse, n, aResponse.Length - n)) > 0)
					n += nRead;
				Assert.Equal(0x80, aResponse[0]);
			}
		}

		[Fact]
		public void ScheduledBackupOfADatabaseThatDoesNotOpenFails()
		{
			// a catalog the SQL Server does not have: nothing can be backed up
			SlpDbDef dbDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
			dbDef.m_sDbName = "SlpNeverCreated";
			DateTime dtLastBackup = dbDef.m_dtLastBackupDate;
			Assert.Equal(SlpErrCode.DbNotOpen, theApp.BackupDatabase(0));
			Assert.Equal(dtLastBackup, dbDef.m_dtLastBackupDate);
		}
	}
}
