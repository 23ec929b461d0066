using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Data for server connection events
	/// </summary>
	public class ServerConnectionChangedEventArgs : EventArgs
	{
		private readonly string _serverUrl;
		private readonly bool _connected;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connected">if true - designer connects to server, false - designer disconnected from server</param>
		/// <param name="serverUrl">server url</param>
		public ServerConnectionChangedEventArgs(bool connected, string serverUrl)
		{
			// The URL is kept for both connect and disconnect events. Note the constructor takes
			// connected before serverUrl.
			_connected = connected;
			_serverUrl = serverUrl;
		}

		/// <summary>
		/// Returns true if designer connects to server, false - disconnected from server
		/// </summary>
		public bool Connected => _connected;

		/// <summary>
		/// Returns server url
		/// </summary>
		public string ServerUrl => _serverUrl;
	}
}
