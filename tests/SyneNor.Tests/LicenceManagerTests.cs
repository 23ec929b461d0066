using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using LicenseServer;
using Xunit;

namespace SyneNor.Tests
{
	/// <summary>
	/// The licence manager as it runs from the command line: synenor.exe (Program.Main and its verbs)
	/// in a folder of its own, with a new user folder (a new machine's licence store and settings)
	/// for each test, and its config's LicenseServer pointing at the stand-in on 127.0.0.1.
	/// </summary>
	public class LicenceManagerTests : IDisposable
	{
		private readonly string m_sDir = Path.Combine(Path.GetTempPath(), "SyneNorTests" + Guid.NewGuid().ToString("N"));
		private readonly string m_sHome;
		private readonly LicenseServerStandIn m_server = new LicenseServerStandIn();

		public LicenceManagerTests()
		{
			m_sHome = Path.Combine(m_sDir, "home");
			Directory.CreateDirectory(m_sHome);
			string sBin = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string sFile in Directory.GetFiles(sBin, "*.dll"))
				File.Copy(sFile, Path.Combine(m_sDir, Path.GetFileName(sFile)));
			File.Copy(Path.Combine(sBin, "synenor.exe"), Path.Combine(m_sDir, "synenor.exe"));
			// the shipped config, with the stand-in's port
			XmlDocument config = new XmlDocument();
			config.Load(Path.Combine(sBin, "synenor.exe.config"));
			config.SelectSingleNode("//appSettings/add[@key='LicenseServer']/@value").Value = "http://127.0.0.1:" + m_server.Port;
			config.Save(Path.Combine(m_sDir, "synenor.exe.config"));
		}

		public void Dispose()
		{
			m_server.Dispose();
			Directory.Delete(m_sDir, true);
		}

		/// <summary>runs the program with the arguments and gives what it wrote to the console</summary>
		private string Run(params string[] aArgs)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "synenor.exe " + string.Join(" ", aArgs));
			info.WorkingDirectory = m_sDir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.EnvironmentVariables["HOME"] = m_sHome;
			info.EnvironmentVariables.Remove("XDG_DATA_HOME");
			info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			using (Process process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				string sOutput = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000));
				return sOutput + error.Result;
			}
		}

		[Fact]
		public void ListOnANewMachineHoldsNoLicence()
		{
			Assert.EndsWith("\nNo product", Run("list").Trim());
			// a product the (hidden) add-product verb registers is listed, without licence
			Run("add-product", "--code", "ABC", "--guid", "0f8fad5b-d9cb-469f-a165-70867728950e", "--name", "Designer");
			Assert.Equal("Designer\n    No license", Run("list").Trim());
		}

		[Fact]
		public void LicenseCompileWritesNothingWithoutALicence()
		{
			Run("add-product", "--code", "ABC", "--guid", "0f8fad5b-d9cb-469f-a165-70867728950e", "--name", "Designer");
			string sFile = Path.Combine(m_sDir, "licenses.lic");

			string sOutput = Run("license-compile", "-p", "ABC", "-t", "App", "-o", sFile);

			Assert.Contains("error: Compilation failed because the license is missing or invalid.", sOutput);
			Assert.Equal("", File.ReadAllText(sFile));
		}

		[Fact]
		public void ActivateReachesTheServerAndReportsItsRefusal()
		{
			string sOutput = Run("activate", "1234-5678-9012-3456-789");

			Assert.Equal(new[] { "/api/activate" }, m_server.Requests.ToArray());
			Assert.Contains("License activation failed", sOutput);
			Assert.Contains("Invalid Key (1004)", sOutput);
			Assert.Equal("No product", Run("list").Trim());
		}

		[Fact]
		public void ActivateChecksTheKeyAndTheProductBeforeAsking()
		{
			Assert.Contains("The serial key is invalid.", Run("activate", "12-34"));
			// a product code that no installed product has needs --force
			Assert.Contains("Cannot find the product.", Run("activate", "ABC-1234-5678-9012-3456-789"));
			Assert.Empty(m_server.Requests);
		}

		[Fact]
		public void ImportRefusesAFileThatIsNoLicence()
		{
			string sFile = Path.Combine(m_sDir, "offline.lic");
			File.WriteAllText(sFile, "This is no licence.\n");

			string sOutput = Run("import", sFile);

			Assert.Contains("License import failed", sOutput);
			Assert.Contains("(2001)", sOutput);
			Assert.Equal("No product", Run("list").Trim());
			Assert.Contains("The specified path is not found.", Run("import", Path.Combine(m_sDir, "none.lic")));
		}

		[Fact]
		public void DeactivateAndRefreshFindNoStoredLicence()
		{
			Assert.Contains("The specified serial key is invalid or not unique.", Run("deactivate", "1234"));
			Assert.Contains("The specified serial key is invalid or not unique.", Run("refresh", "1234"));
			Assert.Empty(m_server.Requests);
		}

		[Fact]
		public void LogSwitchesTheRuntimeLog()
		{
			Assert.EndsWith("\nLog is disabled.", Run("log").Trim());
			Assert.Equal("Log is enabled.", Run("log", "--on").Trim());
			Assert.Contains("Log is recorded at", Run("log"));
			Assert.Equal("Log is disabled.", Run("log", "--off").Trim());
			Assert.Equal("Log is disabled.", Run("log").Trim());
			Assert.Contains("'on' is not compatible with: 'off'", Run("log", "--on", "--off"));
		}

		[Fact]
		public void CheckShowsTheAutoUpdateSetting()
		{
			Assert.EndsWith("\nSyneNor[1.4.1](update)", Run("check").Trim());
			Assert.Equal("Automatic updates are disabled.", Run("auto-update", "--off").Trim());
			Assert.Equal("SyneNor[1.4.1]", Run("check").Trim());
		}

		[Fact]
		public void LaunchUiInstallsTheWindowAndOffWindowsPrintsTheMainVerbs()
		{
			// every start first installs the window the program carries, once
			Assert.StartsWith("'synenor-ui.exe' is installed at ", Run());
			Assert.True(File.Exists(Path.Combine(m_sHome, ".local", "share", "GARRITO", "synenor-ui.exe")));
			string sOutput = Run();

			Assert.DoesNotContain("is installed at", sOutput);
			Assert.Contains("List all licenses.", sOutput);
			Assert.Contains("Activate the specified serial key.", sOutput);
			Assert.DoesNotContain("ERROR", sOutput);
			// launch-ui is the default verb: a word that is no verb runs it too
			Assert.Equal(sOutput, Run("bogus"));
		}

		[Fact]
		public void AWrongOptionPrintsTheParsersHelp()
		{
			string sOutput = Run("--bogus");

			Assert.Contains("Option 'bogus' is unknown.", sOutput);
			Assert.Contains("Display this help screen.", sOutput);
		}
	}
}
