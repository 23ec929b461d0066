using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Security;
using System.Threading;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SlpService.Tests
{
	/// <summary>
	/// The server started as its service, a client in remote mode on it, and the scale driver
	/// (SlpScaleDriver importtextfile) importing into it through its own remote client.
	/// </summary>
	public class RemoteServerTests : IClassFixture<SlpServerProcess>
	{
		private readonly SlpServerProcess m_server;

		public RemoteServerTests(SlpServerProcess server)
		{
			m_server = server;
			// the remote client logs in first: it has the server make the databases
			Assert.NotNull(m_server.Client);
		}

		private string WriteFile(string sName, params string[] aLines)
		{
			string sFile = Path.Combine(m_server.m_sql.m_sWorkDirectory, sName);
			File.WriteAllLines(sFile, aLines);
			return sFile;
		}

		/// <summary>
		/// Runs the scale driver from its folder, where its client setup names the test's server;
		/// gives what it wrote to the console and its log.
		/// </summary>
		private Tuple<string, string> RunDriver(params string[] aArgs)
		{
			string sDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SlpScaleDriver");
			m_server.WriteClientSetup(sDir);
			string[] aLogs = { Path.Combine(sDir, "SlpCmdLog.txt"), Path.Combine(sDir, "Logs", "SlpCmdLog.txt") };
			foreach (string sLog in aLogs)
				File.Delete(sLog);
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(sDir, "SlpScaleDriver.exe") + "\" " + string.Join(" ", aArgs.Select(s => "\"" + s + "\"")));
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.WorkingDirectory = sDir;
			using (Process driver = Process.Start(info))
			{
				string sOutput = driver.StandardOutput.ReadToEnd();
				Assert.True(driver.WaitForExit(120000), "the driver did not end");
				return Tuple.Create(sOutput, string.Concat(aLogs.Where(File.Exists).Select(File.ReadAllText)));
			}
		}

		private string[] ReadPlus()
		{
			DataTable plus;
			Assert.Equal(SlpErrCode.OK, m_server.Client.GetTable(SlpDataTableId.PLU).Get(out plus));
			return plus.Rows.Cast<DataRow>().Select(r => r["Plu_No"] + ":" + r["UnitPrice"] + ":" + r["Tare"]).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void AFileSentToTheServerComesBackWhole()
		{
			string sFile = WriteFile("Sent.txt", "line 1", "line 2");
			int nFileId;
			Assert.Equal(SlpErrCode.OK, m_server.Client.SendFileToServer(sFile, out nFileId));
			string sBack = Path.Combine(m_server.m_sql.m_sWorkDirectory, "Back.txt");
			Assert.Equal(SlpErrCode.OK, m_server.Client.GetFileFromServer(nFileId, sBack));
			Assert.Equal(File.ReadAllBytes(sFile), File.ReadAllBytes(sBack));
		}

		[Fact]
		public void TheClientsChannelTakesNoObjectByReferenceFromAPeer()
		{
			// the client's event handler as a peer reaches it through the client's channel; it is
			// handed the setup server the handler already holds
			SlpServerEventHandler handler = m_server.Client.m_ClientEventHandler;
			string sUrl = ((ChannelDataStore)((IChannelReceiver)ChannelServices.GetChannel("SlpTcp")).ChannelData).ChannelUris[0] + "/" + RemotingServices.Marshal(handler).URI.TrimStart('/');
			SlpServerEventHandler peer = (SlpServerEventHandler)RemotingServices.Connect(typeof(SlpServerEventHandler), sUrl);
			Assert.Throws<SecurityException>(() => peer.m_SetupServer = handler.m_SetupServer);
		}

		[Fact]
		public void ScaleDriverImportsIntoTheServerAndARemoteClientReadsTheRows()
		{
			string sFile = WriteFile("Plu.csv", "Plu_No,UnitPrice,Tare", "1,199,5", "2,299,0");
			Tuple<string, string> run = RunDriver("importtextfile", "-u", "-c", "-fPLU", sFile);
			Assert.Equal("", run.Item1);
			// read through the server: the client's database server is the remote one
			Assert.True(RemotingServices.IsTransparentProxy(m_server.Client.m_DbServer));
			Assert.Equal(new[] { "1:199:5", "2:299:0" }, ReadPlus());
		}

		[Fact]
		public void ScaleDriverImportsPluDescriptions()
		{
			string sFile = WriteFile("PluDesc.csv", "Plu_No,DescText,UnitPrice,CostPrice", "2001,Carrots,199,90");
			Tuple<string, string> run = RunDriver("importtextfile", "-u", "-c", "-fPLU", sFile);
			Assert.Equal("", run.Item1);
			DataTable plus;
			Assert.Equal(SlpErrCode.OK, m_server.Client.GetTable(SlpDataTableId.PLU).Get(out plus));
			Assert.Equal("Carrots", SlpDescTextUtils.GetAsText(plus.Rows.Find(2001)["DescText"] as string));
		}

		[Fact]
		public void ScaleDriverLogsAMissingFileOrFieldAsItsOwnErrorAndImportsNothing()
		{
			string[] aBefore = ReadPlus();

			Tuple<string, string> run = RunDriver("importtextfile", "-u", "-fPLU", Path.Combine(m_server.m_sql.m_sWorkDirectory, "NoSuchFile.csv"));
			Assert.Contains(ResourceManage.GetString("FileNotFind"), run.Item2);

			// a PLU file without the PLU number
			string sFile = WriteFile("NoPluNo.csv", "UnitPrice,Tare", "499,1");
			run = RunDriver("importtextfile", "-u", "-c", "-fPLU", sFile);
			Assert.Equal(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), run.Item1);
			Assert.Contains(ResourceManage.GetString("MsgNoRecNoInImport"), run.Item2);
			Assert.Contains("|E " + ResourceManage.GetString("TextFormatError"), run.Item2);

			Assert.Equal(aBefore, ReadPlus());
		}

		[Fact]
		public void ATextExportScheduledThroughTheClientRunsInTheServiceAndWritesItsFile()
		{
			// PLUs the scale driver imports, then a PLU export due now, stored in the server's
			// schedule as the Scheduler screen stores it
			Assert.Equal("", RunDriver("importtextfile", "-u", "-c", "-fPLU", WriteFile("Plu31.csv", "Plu_No,UnitPrice,Tare", "31,310,0")).Item1);
			string sFile = Path.Combine(m_server.m_sql.m_sWorkDirectory, "Scheduled.csv");
			object schedules;
			Assert.Equal(SlpErrCode.OK, m_server.Client.GetSetupObject(SlpSetupType.ScheduledOps, true, out schedules));
			((ScheduledOpList)schedules).m_aOps.Add(new ScheduleItem { m_sName = "Export", m_nScheduleOpType = ScheduleOpType.TextExport,
				m_Operation = new SlpSetupExport { m_sFilePath = sFile, m_nExportData = (int)SlpDataTableId.PLU, m_aFieldIds = new SlpArrayList { (int)PLU_FIELDS.PLUNO } } });
			Assert.Equal(SlpErrCode.OK, m_server.Client.PutSetupObject(SlpSetupType.ScheduledOps, schedules));

			for (int i = 0; i < 300 && !(File.Exists(sFile) && File.ReadAllLines(sFile).Contains("31")); i++)
				Thread.Sleep(100);
			Assert.Contains("31", File.ReadAllLines(sFile));
		}
	}
}
