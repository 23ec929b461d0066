// STAND-IN for the licence server that the licence manager (SyneNor, LicenseClient) posts to.
// The real server cannot be had, so this one grants no licence to anybody: it listens on
// 127.0.0.1 and answers every activation, deactivation and refresh with a refusal, in the
// server's reply form (result code in hex, warning flags in hex, a message, one a line).
// No request, setting or date changes that.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
	public sealed class LicenseServerStandIn : IDisposable
	{
		// Result codes of the licence protocol (GARRITO.ActivationResult).
		private const int RequestInvalidData = 1001;
		private const int RequestInvalidKey = 1004;
		private const int RequestInvalidPreviousActivation = 1007;

		private readonly HttpListener m_listener = new HttpListener();
		private readonly Thread m_thread;

		public int Port { get; }

		/// <summary>the paths asked for, in order</summary>
		public readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

		/// <summary>listens on 127.0.0.1 at the port, or at a free one when port is 0</summary>
		public LicenseServerStandIn(int port = 0)
		{
			Port = port != 0 ? port : FreePort();
			m_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			m_listener.Start();
			m_thread = new Thread(Serve) { IsBackground = true };
			m_thread.Start();
		}

		private static int FreePort()
		{
			var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private void Serve()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception)
				{
					context.Response.Abort();
				}
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			Requests.Enqueue(path);
			string body;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			// The request is the form field "key", encrypted for the real server: it is not read.
			bool hasKey = body.StartsWith("key=", StringComparison.Ordinal) && body.Length > 4;
			int result;
			string message;
			switch (context.Request.HttpMethod == "POST" ? path : "")
			{
				case "/api/activate":
					result = hasKey ? RequestInvalidKey : RequestInvalidData;
					message = "This server activates no key.";
					break;
				case "/api/deactivate":
				case "/api/refresh":
					result = hasKey ? RequestInvalidPreviousActivation : RequestInvalidData;
					message = "This server holds no activation.";
					break;
				default:
					context.Response.StatusCode = 404;
					context.Response.Close();
					return;
			}
			byte[] reply = Encoding.UTF8.GetBytes(result.ToString("X") + "\n0\n" + message + "\n");
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = reply.Length;
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			m_listener.Close();
		}

		/// <summary>LicenseServer.exe [port]: serves until the input ends or a line is entered</summary>
		public static void Main(string[] args)
		{
			using (var server = new LicenseServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 17480))
			{
				Console.WriteLine("Licence server stand-in on 127.0.0.1:" + server.Port + "; it refuses every request.");
				Console.ReadLine();
			}
		}
	}
}
