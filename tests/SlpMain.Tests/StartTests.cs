using System.IO;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Xunit;

namespace SlpMain.Tests
{
	/// <summary>
	/// The start of SlpMain as MainForm_Load joins it, with the client setup (SlpMain.cfg) that ships
	/// beside the program.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void StartChecksTheSetupThenRefusesWithoutLicence()
		{
			SlpClient client = new SlpClient();
			client.EnableDbSupport = true;
			string sSetupPath = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "SlpMain.cfg");

			// The setup ships beside the program and passes the client setup check.
			Assert.True(File.Exists(sSetupPath));
			Assert.Equal(SlpErrCode.OK, ClientUtils.CheckClientSetup(client, sSetupPath));

			// Without a licence the check refuses: MainForm_Load takes neither the granted nor the
			// skipped branch, so the start ends before the setup, the login and the menu.
			int nNumLicenses;
			SlpErrCode nLicenseResult = ClientUtils.CheckNewLicense(client, out nNumLicenses);
			Assert.Equal(SlpErrCode.OperationNotAllowed, nLicenseResult);
			Assert.Equal(0, nNumLicenses);
		}
	}
}
