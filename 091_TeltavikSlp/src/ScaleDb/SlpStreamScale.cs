// Written for the build: INCOMPLETE: declares the TCP-stream scale base class (SlpScale) so its subclasses resolve; the link members (m_sHostName, m_Socket, OpenLink, CloseLink, Send, Receive, ...) and the abstract SlpScale members are still to be written.
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	public abstract class SlpStreamScale : SlpScale
	{
		public SlpStreamScale(SlpStreamScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
			: base(scaleDef, sWorkDirectory, nMaxLogSize)
		{
		}
	}
}
