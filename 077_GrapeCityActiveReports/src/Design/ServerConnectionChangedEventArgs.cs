/*
 * Reports a server connection state change: whether it is now connected and the server URL, both
 * fixed at construction.
 */
using System;

namespace GrapeCity.ActiveReports.Design
{
	public class ServerConnectionChangedEventArgs : EventArgs
	{
		private readonly string _serverUrl;
		private readonly bool _connected;

		public ServerConnectionChangedEventArgs(bool connected, string serverUrl)
		{
			_connected = connected;
			_serverUrl = serverUrl;
		}

		public bool Connected => _connected;

		public string ServerUrl => _serverUrl;
	}
}
