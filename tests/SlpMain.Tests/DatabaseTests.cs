using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Xunit;

namespace SlpMain.Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void RefreshSetupDataRebuildsTheMenuAndAboutOpens()
		{
			using (MainWindow main = new MainWindow())
			{
				Assert.DoesNotContain("NET4 Presets", main.Functions());
				// a WM-AI scale added on the server: the refreshed setup offers its presets
				main.Run(() =>
				{
					theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Add(new SlpScaleDef { m_nId = 2, m_sName = "Scale2", m_nModel = SlpScaleModel.WMAI, m_bIsEnabled = false });
					theApp.theSetup.UpdateSupportedFunctions();
				});
				main.Open("Refresh Setup Data");
				Assert.Contains("NET4 Presets", main.Functions());

				Form about = main.Open("About SLP-V");
				Assert.Equal("AboutSetupUtil", about.GetType().Name);
				Assert.Empty(main.m_aShown);
			}
		}
	}
}
