using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace SlpMain.Tests
{
	public class DatabaseTests
	{
		/// <summary>Chooses the database of the given line in the change-database list.</summary>
		private static void Choose(MainWindow main, int nIdx)
		{
			main.m_dialog = dlg =>
			{
				dlg.Controls.OfType<ListBox>().Single().SelectedIndex = nIdx;
				dlg.DialogResult = DialogResult.OK;
				return true;
			};
			main.Open("Change Database");
			main.m_dialog = null;
		}

		[Fact]
		public void DatabasesChangeAndRefresh()
		{
			using (MainWindow main = new MainWindow())
			{
				// a second store's database beside the first, each department its own, both for the user
				string sFirst = null;
				main.Run(() =>
				{
					object oSettings;
					Assert.Equal(SlpErrCode.OK, main.Client.GetSetupObject(SlpSetupType.dbSettings, true, out oSettings));
					SlpDbSettings dbSettings = (SlpDbSettings)oSettings;
					SlpDbDef first = dbSettings.GetSingleFileDbDef();
					sFirst = first.m_sName;
					SlpDbDef second = new SlpDbDef();
					second.Copy(first);
					second.m_nId = dbSettings.FreeDbId;
					second.m_sName = "Store2";
					second.m_sDbName = first.m_sDbName + "2";
					dbSettings.AddDbDef(second);
					dbSettings.m_nMode = SlpDbMode.slpDbModeDepartment;
					Assert.Equal(SlpErrCode.OK, main.Client.PutSetupObject(SlpSetupType.dbSettings, dbSettings));
					Assert.Equal(SlpErrCode.OK, theApp.theSetup.m_dbSettings.CreateDatabases());
					main.Client.m_UserSettings.m_aDbIds.Clear();
					main.Client.m_UserSettings.m_aDbIds.AddRange(new object[] { first.m_nId, second.m_nId });
					// the client's login step that reads the database settings: no store chosen yet
					Assert.Equal(SlpErrCode.InvalidParameter, main.Client.InitializeDb());
				});
				// the menu offers the change once the setup is refreshed
				Assert.DoesNotContain("Change Database", main.Functions());
				main.Open("Refresh Setup Data");
				Assert.Contains("Change Database", main.Functions());

				// an operator in the first store's database, once it is chosen (the screens opened before say the session has none)
				Choose(main, 0);
				Assert.Equal(sFirst, main.Run(() => main.Client.m_DbDef.m_sName));
				main.m_aShown.Clear();
				main.Click(main.Open("Operators"), "Add");
				main.Click(main.Active(), "Save");
				Assert.Equal(1, main.Read(SlpDataTableId.Operators).Rows.Count);

				// the second store's database holds none; the first keeps its own
				Choose(main, 1);
				Assert.Equal("Store2", main.Run(() => main.Client.m_DbDef.m_sName));
				Assert.Equal(0, main.Read(SlpDataTableId.Operators).Rows.Count);
				Choose(main, 0);
				Assert.Equal(sFirst, main.Run(() => main.Client.m_DbDef.m_sName));
				Assert.Equal(1, main.Read(SlpDataTableId.Operators).Rows.Count);
				Assert.Empty(main.m_aShown);

				// a cancelled choice is reported and keeps the database open
				main.Open("Change Database");
				Assert.Equal(new[] { "dialog Select Database", "DbOpenError" }, main.m_aShown);
				Assert.Equal(sFirst, main.Run(() => main.Client.m_DbDef.m_sName));
				Assert.Equal(1, main.Read(SlpDataTableId.Operators).Rows.Count);
				main.m_aShown.Clear();

				// the utilities back up the database open now: as a Jet (Access) file, which OLE DB cannot write here
				DbUtilities utilities = Assert.IsType<DbUtilities>(main.Open("Database Utilitys"));
				main.Click(utilities, "Backup");
				Assert.Equal(new[] { "DbSaveAsError" }, main.m_aShown);
			}
		}
	}
}
