// Stand-in for Microsoft SQL Server, for the SLP suite's SQL Server engine (SlpDb). Not the real
// product: a small TDS server on 127.0.0.1 that speaks the part of the protocol the framework's
// SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql) and hands
// the statements to SQLite, one database file per catalog in a data folder of its own.
//
//   mono SqlServer.exe [port] [data folder]   (defaults: 14330, SqlServerData beside the program)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int nPort = args.Length > 0 ? int.Parse(args[0]) : 14330;
			string sDataDir = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerData"));

			SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
			Catalog catalog = new Catalog(sDataDir);

			TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
			listener.Start();
			Console.WriteLine("SqlServer stand-in listening on 127.0.0.1,{0}, data in {1}", nPort, sDataDir);
			while(true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				Thread thread = new Thread(() => new TdsSession(client, catalog).Run());
				thread.IsBackground = true;
				thread.Start();
			}
		}
	}
}
