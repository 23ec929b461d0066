using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Represents the event arguments of ServerConnectionChanged event.
	/// </summary>
	public class ServerConnectionChangedEventArgs : EventArgs
	{
		private readonly bool _connected;
		private readonly string _serverUrl;

		/// <summary>
		/// Initializes new instance of <see cref="ServerConnectionChangedEventArgs"/>.
		/// </summary>
		public ServerConnectionChangedEventArgs(bool connected, string serverUrl)
		{
			_connected = connected;
			_serverUrl = serverUrl;
		}

		/// <summary>
		/// Gets the flag indicating whether it is connected to the server.
		/// </summary>
		public bool Connected
		{
			get
			{
				return _connected;
			}
		}

		/// <summary>
		/// Gets the server url.
		/// </summary>
		public string ServerUrl
		{
			get
			{
				return _serverUrl;
			}
		}
	}
}
