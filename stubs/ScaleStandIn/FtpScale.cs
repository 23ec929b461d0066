// The FTP side of the scale stand-in (see Program.cs): the file server of the scales reached over
// FTP (the IZ7000's link check and data files, program and master files that SlpFtpScaleComms
// sends). Passive mode, the commands .NET's FtpWebRequest sends; any user and password are let in.
// The files are kept in <data folder>/ftp; messages.log lists the commands. A data file stored as <NAME><number>.<ext>
// (the free messages' names FREE1 to FREE5 end in their digit) is taken at
// once, as the scale does, and answered with <NAME>ANS<number>.<ext>: its header line, then one
// line a record, the record's first field and error 0 ("key,0,0").
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ScaleStandIn
{
	public static class FtpScale
	{
		public static void Run(TcpListener listener, string sDataDir)
		{
			string sRoot = Path.Combine(sDataDir, "ftp");
			Directory.CreateDirectory(sRoot);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Thread thread = new Thread(() => Serve(client, sRoot));
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private static void Answer(string sPath)
		{
			Match name = Regex.Match(Path.GetFileName(sPath), @"^(FREE\d|[A-Za-z]+?)(\d+)(\.\w+)$");
			if (!name.Success || name.Groups[1].Value.ToUpperInvariant().EndsWith("ANS"))
				return;
			string[] aLines = File.ReadAllLines(sPath, Encoding.UTF8).Where(l => l.Length > 0).ToArray();
			File.WriteAllLines(Path.Combine(Path.GetDirectoryName(sPath), name.Groups[1].Value + "ANS" + name.Groups[2].Value + name.Groups[3].Value),
				aLines.Take(1).Concat(aLines.Skip(1).Select(l => l.Split(',')[0] + ",0,0")));
		}

		private static void Serve(TcpClient client, string sRoot)
		{
			using (client)
			using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII))
			using (StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
			{
				writer.WriteLine("220 scale ready");
				TcpListener data = null;
				string sLine;
				try
				{
					while ((sLine = reader.ReadLine()) != null)
					{
						int nSpace = sLine.IndexOf(' ');
						string sCmd = (nSpace < 0 ? sLine : sLine.Substring(0, nSpace)).ToUpperInvariant();
						string sArg = nSpace < 0 ? "" : sLine.Substring(nSpace + 1);
						string sPath = Path.Combine(sRoot, sArg.Trim('/').Replace('/', Path.DirectorySeparatorChar));
						if (sCmd != "PASS")
							File.AppendAllText(Path.Combine(Path.GetDirectoryName(sRoot), "messages.log"), sLine + Environment.NewLine);
						switch (sCmd)
						{
							case "USER": writer.WriteLine("331 password"); break;
							case "PASS": writer.WriteLine("230 logged in"); break;
							case "QUIT": writer.WriteLine("221 bye"); return;
							case "PWD": writer.WriteLine("257 \"/\""); break;
							case "TYPE":
							case "CWD":
							case "OPTS": writer.WriteLine("200 ok"); break;
							case "MKD":
								Directory.CreateDirectory(sPath);
								writer.WriteLine("257 created");
								break;
							case "SIZE":
								writer.WriteLine(File.Exists(sPath) ? "213 " + new FileInfo(sPath).Length : "550 no file");
								break;
							case "DELE":
								if (File.Exists(sPath))
								{
									File.Delete(sPath);
									writer.WriteLine("250 deleted");
								}
								else
									writer.WriteLine("550 no file");
								break;
							case "PASV":
								data = new TcpListener(IPAddress.Loopback, 0);
								data.Start();
								int nDataPort = ((IPEndPoint)data.LocalEndpoint).Port;
								writer.WriteLine("227 passive (127,0,0,1,{0},{1})", nDataPort / 256, nDataPort % 256);
								break;
							case "STOR":
							case "RETR":
							case "NLST":
							case "LIST":
								if (data == null || sCmd == "RETR" && !File.Exists(sPath))
								{
									writer.WriteLine("550 no file");
									break;
								}
								writer.WriteLine("150 data");
								using (TcpClient dataClient = data.AcceptTcpClient())
								using (Stream stream = dataClient.GetStream())
								{
									if (sCmd == "STOR")
									{
										Directory.CreateDirectory(Path.GetDirectoryName(sPath));
										using (FileStream file = File.Create(sPath))
											stream.CopyTo(file);
										Answer(sPath);
									}
									else if (sCmd == "RETR")
									{
										byte[] content = File.ReadAllBytes(sPath);
										stream.Write(content, 0, content.Length);
									}
									else
									{
										string sDir = Directory.Exists(sPath) ? sPath : sRoot;
										byte[] names = Encoding.ASCII.GetBytes(string.Concat(Directory.GetFileSystemEntries(sDir)
											.Select(f => Path.GetFileName(f) + "\r\n")));
										stream.Write(names, 0, names.Length);
									}
								}
								data.Stop();
								data = null;
								writer.WriteLine("226 done");
								break;
							default:
								writer.WriteLine("502 not implemented");
								break;
						}
					}
				}
				catch (IOException)
				{
					// the program closed the link
				}
				finally
				{
					if (data != null)
						data.Stop();
				}
			}
		}
	}
}
