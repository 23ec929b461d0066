using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace AldeLor.Tests
{
	/// <summary>
	/// The driver as it runs: AldeLor.exe (Main: ParseCommandLine, ReadSetupFile, FtpOperate) in a
	/// folder of its own holding its config, scalesetup.txt and the data file, against a scale's
	/// FTP server on 127.0.0.1 whose port the config's PORT setting gives.
	/// </summary>
	public class TeltavikDriverTests : IDisposable
	{
		private readonly string m_sDir = Path.Combine(Path.GetTempPath(), "AldeLorTests" + Guid.NewGuid().ToString("N"));

		private const string Scale1 = "SCALENAME=Scale1,SCALENO=1,SCALETYPE=Weight,IP=127.0.0.1,USER=scale,PASSWORD=";

		public TeltavikDriverTests()
		{
			Directory.CreateDirectory(m_sDir);
			foreach (string sFile in new[] { "AldeLor.exe", "AldeLor.exe.config" })
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sFile), Path.Combine(m_sDir, sFile));
			File.WriteAllText(Path.Combine(m_sDir, "ITEM.csv"), "1,Plu 1,199\r\n");
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		/// <summary>the config's PORT and scalesetup.txt, as an installation sets them</summary>
		private void Setup(int nPort, params string[] aLines)
		{
			string sConfig = Path.Combine(m_sDir, "AldeLor.exe.config");
			XmlDocument config = new XmlDocument();
			config.Load(sConfig);
			config.SelectSingleNode("//setting[@name='PORT']/value").InnerText = nPort.ToString();
			config.Save(sConfig);
			File.WriteAllLines(Path.Combine(m_sDir, "scalesetup.txt"), aLines);
		}

		/// <summary>runs the driver in its folder and gives what it wrote to the console</summary>
		private string Run(string sArgs)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "AldeLor.exe " + sArgs);
			info.WorkingDirectory = m_sDir;
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			// the driver's paths are written with '\'
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process process = Process.Start(info))
			{
				// the key it waits for at the end
				process.StandardInput.Close();
				string sOutput = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(60000));
				return sOutput;
			}
		}

		[Fact]
		public void UploadSendsTheItemsThenFetchesAndDeletesTheScalesAnswer()
		{
			using (FtpServerStandIn server = new FtpServerStandIn("scale", "scale"))
			{
				// the scale writes its answer once the data is stored
				server.Stored = sName => server.m_files["ITEMANS1.CSV"] = Encoding.ASCII.GetBytes("1,OK\r\n");
				Setup(server.m_nPort, "; the test's scale", "", "LOGFILE=Job.log", Scale1 + "scale");
				Run("-u -fITEM ITEM.csv");

				// the name on the scale is the type's file name, the scale number and .CSV
				Assert.Equal("1,Plu 1,199\r\n", Encoding.ASCII.GetString(server.m_files["ITEM1.CSV"]));
				Assert.Equal("1,OK\r\n", File.ReadAllText(Path.Combine(m_sDir, "ITEMANS1.CSV")));
				Assert.False(server.m_files.ContainsKey("ITEMANS1.CSV"));
				Assert.Contains("Summary: 1 scale(s), additions: 1 succeeded.", File.ReadAllText(Path.Combine(m_sDir, "Job.log")));
			}
		}

		[Fact]
		public void APortOnTheScalesLineIsTheOneConnectedTo()
		{
			using (FtpServerStandIn server = new FtpServerStandIn("scale", "scale"))
			{
				server.Stored = sName => server.m_files["ITEMANS1.CSV"] = Encoding.ASCII.GetBytes("1,OK\r\n");
				// the config's port is not the scale's
				Setup(1, Scale1 + "scale,PORT=" + server.m_nPort);
				Assert.Contains("Summary: 1 scale(s), additions: 1 succeeded.", Run("-u -fITEM ITEM.csv"));
			}
		}

		[Fact]
		public void AScaleThatRefusesTheLoginCountsAsFailed()
		{
			using (FtpServerStandIn server = new FtpServerStandIn("scale", "scale"))
			{
				Setup(server.m_nPort, Scale1 + "wrong");
				Assert.Contains("Summary: 1 scale(s), additions: 0 succeeded, 1 failed.", Run("-u -fITEM ITEM.csv"));
				Assert.Empty(server.m_files);
			}
		}

		[Fact]
		public void CommandLineNeedsOneOperationAKnownTypeAndAnExistingFile()
		{
			Setup(21, Scale1 + "scale");
			Assert.Contains("Bad data type: XYZ", Run("-u ITEM.csv -fXYZ"));
			// listed, but no type the driver sends
			Assert.Contains("Bad data type: empty", Run("-u ITEM.csv -fTRANDEF"));
			Assert.Contains("Operation not supported", Run("-u -d -fITEM ITEM.csv"));
			Assert.Contains("Operation not supported", Run("-u -fITEM"));
			Assert.Contains("Data file not found: NoSuchFile.csv", Run("-u -fITEM NoSuchFile.csv"));
		}

		[Fact]
		public void SetupMustExistAndHoldACompleteScale()
		{
			Assert.Contains("Cannot read the setup file scalesetup.txt.", Run("-u -fITEM ITEM.csv"));
			// a scale line without its password is no scale
			Setup(21, "SCALENAME=Scale1,SCALENO=1,SCALETYPE=Weight,IP=127.0.0.1,USER=scale");
			Assert.Contains("No scale entry in the setup.", Run("-u -fITEM ITEM.csv"));
		}
	}
}
