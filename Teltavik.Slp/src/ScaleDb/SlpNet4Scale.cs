// Written for the build: the scale class of the Net4 models (UNI8, UNI9, UNI10, WM-AI, WM-MICRO),
// reached over TCP (port 55201 by default). SlpScales creates it for a SlpNet4ScaleDef; the data
// converters (label formats, scale config, transactions of part 001) create it to know the model.
// The link check connects to the scale. INCOMPLETE: the first commit holds the Net4 telegrams the
// scales send to this program (SlpNet4ScaleTcpServer, part 001) but not those this program sends
// to a scale, so a send or receive command ends as an error of this program (ErrorOnSlp) with a
// log line instead of being sent.
using System;
using System.Threading;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	public class SlpNet4Scale : SlpStreamScale
	{
		public SlpNet4Scale(SlpNet4ScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
			: base(scaleDef, sWorkDirectory, nMaxLogSize)
		{
		}

		public override bool DoLinkCheck()
		{
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			if (!OpenLink())
			{
				UpdateScaleStatus();
				return false;
			}
			CloseLink();
			Thread.Sleep(200); // Waiting for closing socket.
			UpdateScaleStatus();
			return true;
		}

		public override void DoSendOp()
		{
			RunCommand();
		}

		public override void DoReceiveOp()
		{
			RunCommand();
		}

		private void RunCommand()
		{
			m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultOK;
			if (OpenLink())
			{
				CloseLink();
				LogEvent(SlpScaleLog.LogError, "Net4 commands to the scale are not available in this build.");
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp;
			}
			UpdateCommandStatus();
			UpdateScaleStatus();
		}
	}
}
