// Written for the build: what a client learns about the users before it logs in, which the first
// commit hands out through SetupServer.GetSetupUserInfo but does not hold.
using System;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpUserInfo
	{
		/// <summary>True when users are defined, so a client must ask for a name and password.</summary>
		public bool m_bNeedsPassword;
	}
}
