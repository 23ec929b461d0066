using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Xunit;

namespace Teltavik.Slp.Tests
{
	/// <summary>
	/// SlpDb on the SQL Server engine, the way the server joins it: the setup (Setup.ser, shipped
	/// with SlpMain) is loaded and OnLoadSetup runs, SlpDbSettings.CreateDatabases creates the
	/// catalogs, SlpAppDb opens them and its server tables save and read rows. The SQL Server is
	/// the stand-in, started on a free port; the setting is pointed at it.
	/// </summary>
	public class SlpDbSqlServerTests : IClassFixture<SqlServerStandIn>
	{
		private readonly SqlServerStandIn m_server;
		private readonly SlpDbDef m_shippedDef;

		public SlpDbSqlServerTests(SqlServerStandIn server)
		{
			m_server = server;
			theApp.m_sWorkDirectory = server.m_sWorkDirectory;
			theApp.m_EventLog = new SlpEventLog();
			theApp.theSetup = new SlpSetup();
			Assert.True(theApp.theSetup.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.ser")));
			theApp.OnLoadSetup();
			m_shippedDef = theApp.theSetup.m_dbSettings.GetSingleFileDbDef();
		}

		/// <summary>
		/// the shipped setting with its data source moved to the stand-in and a catalog of its own
		/// </summary>
		private SlpDbDef PointAtStandIn(string sDbName)
		{
			m_shippedDef.m_sDataSource = m_server.m_sDataSource;
			m_shippedDef.m_sDbName = sDbName;
			return m_shippedDef;
		}

		private static SlpAppDb OpenAppDb(SlpDbDef dbDef)
		{
			SlpAppDb db = new SlpAppDb(dbDef);
			db.AddTables();
			Assert.Equal(SlpErrCode.OK, db.Open());
			return db;
		}

		private static SlpErrCode PutPlus(SlpAppDb db, params int[] aPluNos)
		{
			SlpDbServerTable table = db.GetServerTable((int)SlpDataTableId.PLU);
			DataTable updates = table.GetDataTable().Clone();
			foreach (int nPluNo in aPluNos)
			{
				DataRow row = updates.NewRow();
				table.m_clientTable.SetDefaults(row, (long)nPluNo);
				row["DescText"] = "Plu " + nPluNo;
				row["UnitPrice"] = nPluNo * 100 + 99;
				updates.Rows.Add(row);
			}
			return table.Put("test", null, updates);
		}

		private static DataTable GetPlus(SlpAppDb db)
		{
			DataTable plus;
			Assert.Equal(SlpErrCode.OK, db.GetServerTable((int)SlpDataTableId.PLU).Get(null, out plus));
			return plus;
		}

		[Fact]
		public void SettingChoosesSqlServerAndSlpDbCreatesSavesAndReadsBack()
		{
			Assert.Equal(SlpDbMode.slpDbModeSingleDb, theApp.theSetup.m_dbSettings.m_nMode);
			Assert.Equal(SlpDbEngine.SqlServer, m_shippedDef.m_nDbEngine);
			Assert.Equal("127.0.0.1,14330", m_shippedDef.m_sDataSource);

			SlpDbDef dbDef = PointAtStandIn("SlpDbJob");
			Assert.Equal(SlpErrCode.OK, theApp.theSetup.m_dbSettings.CreateDatabases());
			SlpAppDb db = OpenAppDb(dbDef);
			Assert.Empty(GetPlus(db).Rows);
			Assert.Equal(SlpErrCode.OK, PutPlus(db, 1, 2));

			DataTable plus = GetPlus(OpenAppDb(dbDef));
			Assert.Equal(2, plus.Rows.Count);
			DataRow row = plus.Rows.Find(2);
			Assert.Equal("Plu 2", row["DescText"]);
			Assert.Equal(299, Convert.ToInt32(row["UnitPrice"]));
		}

		[Fact]
		public void ChangedAndDeletedRowsReachTheServer()
		{
			SlpDbDef dbDef = PointAtStandIn("SlpDbChange");
			theApp.theSetup.m_dbSettings.CreateDatabases();
			SlpAppDb db = OpenAppDb(dbDef);
			Assert.Equal(SlpErrCode.OK, PutPlus(db, 1, 2));

			DataTable updates = GetPlus(db);
			updates.Rows.Find(1)["UnitPrice"] = 555;
			updates.Rows.Find(2).Delete();
			Assert.Equal(SlpErrCode.OK, db.GetServerTable((int)SlpDataTableId.PLU).Put("test", null, updates));

			DataTable plus = GetPlus(OpenAppDb(dbDef));
			Assert.Equal(1, plus.Rows.Count);
			Assert.Equal(555, Convert.ToInt32(plus.Rows.Find(1)["UnitPrice"]));
		}

		[Fact]
		public void CreateDatabasesLeavesAnExistingCatalogAlone()
		{
			SlpDbDef dbDef = PointAtStandIn("SlpDbExisting");
			theApp.theSetup.m_dbSettings.CreateDatabases();
			Assert.Equal(SlpErrCode.OK, PutPlus(OpenAppDb(dbDef), 5));

			// the catalog exists: neither recreated nor emptied
			Assert.Equal(SlpErrCode.OK, theApp.theSetup.m_dbSettings.CreateDatabases());
			Assert.Equal(1, GetPlus(OpenAppDb(dbDef)).Rows.Count);
		}

		/// <summary>the ID/ENQ scale as its send operation starts, with the result OK</summary>
		private class IdEnqScale : SlpIdEnqScale
		{
			public IdEnqScale(SlpIdEnqScaleDef def, string sWorkDirectory) : base(def, sWorkDirectory, 0)
			{
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			}
		}

		[Fact]
		public void IdEnqSendOfOneFullFrameEndsWithAnEtxFrame()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			SlpIdEnqScaleDef def = new SlpIdEnqScaleDef(SlpScaleModel.AC4000);
			def.m_sHostName = "127.0.0.1";
			def.m_nPortNo = ((IPEndPoint)listener.LocalEndpoint).Port;
			SlpIdEnqScale scale = new IdEnqScale(def, m_server.m_sWorkDirectory);
			bool bSawEtx = false;
			// the scale: every frame (STX, two digits, data, ETB or ETX, BCC) is acknowledged
			Thread thread = new Thread(() =>
			{
				using (Socket link = listener.AcceptSocket())
				{
					byte[] aByte = new byte[1];
					while (!bSawEtx && link.Receive(aByte) == 1)
					{
						if (aByte[0] == 0x17 || aByte[0] == 0x03)
						{
							bSawEtx = aByte[0] == 0x03;
							link.Receive(aByte);
							link.Send(new byte[] { 0x06 });
						}
					}
				}
			});
			thread.Start();

			Assert.True(scale.OpenLink());
			scale.SendData(new byte[251], 251);
			scale.CloseLink();
			Assert.True(thread.Join(TimeSpan.FromSeconds(10)));
			listener.Stop();
			Assert.True(bSawEtx);
		}

		[Fact]
		public void OpenOfAMissingCatalogFails()
		{
			SlpAppDb db = new SlpAppDb(PointAtStandIn("SlpDbNeverCreated"));
			db.AddTables();
			Assert.Equal(SlpErrCode.DbOpenError, db.Open());
		}

		[Fact]
		public void OpenOfAnOlderVersionUpgradesInPlaceAndKeepsTheRows()
		{
			SlpDbDef dbDef = PointAtStandIn("SlpDbOld");
			theApp.theSetup.m_dbSettings.CreateDatabases();
			SlpAppDb db = OpenAppDb(dbDef);
			Assert.Equal(SlpErrCode.OK, PutPlus(db, 3));
			using (SqlConnection conn = new SqlConnection(db.m_sConnectString))
			{
				conn.Open();
				SqlCommand cmd = new SqlCommand("UPDATE VERSION SET Version = @version", conn);
				cmd.Parameters.AddWithValue("@version", db.CurrentVersion - 1);
				cmd.ExecuteNonQuery();
			}

			db = OpenAppDb(dbDef);
			Assert.Equal("Plu 3", GetPlus(db).Rows.Find(3)["DescText"]);
			int nVersion;
			using (SqlConnection conn = new SqlConnection(db.m_sConnectString))
			{
				conn.Open();
				Assert.Equal(SlpErrCode.OK, db.GetVersion(conn, out nVersion));
			}
			Assert.Equal(db.CurrentVersion, nVersion);
		}
	}
}
