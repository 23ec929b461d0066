// Written for the build: the base class of the scales reached over a byte stream, a TCP socket
// or a serial port (host name "COM1" to "COM9"). It holds the link (OpenLink, CloseLink, Send,
// Receive, ReceiveVar) that Slp4000Scale, SlpIdEnqScale and SlpIz7000Scale drive; the members
// and their results are worked out from those callers.
using System;
using System.IO.Ports;
using System.Net.Sockets;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	public abstract class SlpStreamScale : SlpScale
	{
		public string m_sHostName = "";
		public int m_nPortNo;
		public int m_ConnectTimeout = 10000;

		/// <summary>
		/// The TCP link. It is never null, so callers can test Connected; on a serial link it
		/// stays unconnected.
		/// </summary>
		public Socket m_Socket;
		protected SerialPort m_SerialPort;

		public SlpStreamScale(SlpStreamScaleDef scaleDef, string sWorkDirectory, int nMaxLogSize)
			: base(scaleDef, sWorkDirectory, nMaxLogSize)
		{
			m_sHostName = scaleDef.m_sHostName;
			m_nPortNo = scaleDef.m_nPortNo;
			m_ConnectTimeout = scaleDef.m_ConnectTimeout;
			m_Socket = NewSocket();
		}

		private static Socket NewSocket()
		{
			return new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		}

		private SlpStreamScaleDef StreamDef
		{
			get { return (SlpStreamScaleDef)m_ScaleDef; }
		}

		/// <summary>
		/// Opens the link to the scale. On failure the result is ScaleOffline and false is
		/// returned.
		/// </summary>
		public bool OpenLink()
		{
			CloseLink();
			try
			{
				if (StreamDef.IsSerial)
				{
					m_SerialPort = new SerialPort("COM" + StreamDef.SerialPort, StreamDef.m_nBaudRate,
						GetParity(StreamDef.m_sParity), StreamDef.m_nDataBits,
						StreamDef.m_nStopBits == 2 ? StopBits.Two : StopBits.One);
					m_SerialPort.Handshake = StreamDef.m_bHardwareFlow ? Handshake.RequestToSend : Handshake.None;
					m_SerialPort.Open();
					LogEvent(SlpScaleLog.LogNotify, "Opened " + m_sHostName);
				}
				else
				{
					m_Socket = NewSocket();
					IAsyncResult ar = m_Socket.BeginConnect(m_sHostName, m_nPortNo, null, null);
					if (!ar.AsyncWaitHandle.WaitOne(m_ConnectTimeout, false))
					{
						m_Socket.Close();
						m_Socket = NewSocket();
						throw new TimeoutException("Timeout connecting to " + m_sHostName);
					}
					m_Socket.EndConnect(ar);
					m_Socket.NoDelay = true;
					LogEvent(SlpScaleLog.LogNotify, "Connected to " + m_sHostName + " - Port No " + m_nPortNo + ".");
				}
				return true;
			}
			catch (Exception e)
			{
				LogEvent(SlpScaleLog.LogError, "Unable to connect to " + m_sHostName + " : " + e.Message);
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
				return false;
			}
		}

		private static Parity GetParity(string sParity)
		{
			switch ((sParity ?? "").ToUpper())
			{
				case "E": return Parity.Even;
				case "O": return Parity.Odd;
				case "M": return Parity.Mark;
				case "S": return Parity.Space;
			}
			return Parity.None;
		}

		public void CloseLink()
		{
			try
			{
				if (m_SerialPort != null)
				{
					m_SerialPort.Close();
					m_SerialPort = null;
				}
				if (m_Socket.Connected)
				{
					m_Socket.Shutdown(SocketShutdown.Both);
					m_Socket.Close();
					m_Socket = NewSocket();
				}
			}
			catch (Exception e)
			{
				LogEvent(SlpScaleLog.LogError, "Close error : " + e.Message);
				m_Socket = NewSocket();
			}
		}

		/// <summary>Writes nLen bytes of aData to the link; errors are thrown to the caller.</summary>
		public void Send(byte[] aData, int nLen)
		{
			if (m_SerialPort != null)
			{
				m_SerialPort.Write(aData, 0, nLen);
				return;
			}
			int nSent = 0;
			while (nSent < nLen)
				nSent += m_Socket.Send(aData, nSent, nLen - nSent, SocketFlags.None);
		}

		public int Receive(byte[] aData, int nLen, int nTimeout)
		{
			return Receive(aData, 0, nLen, nTimeout);
		}

		/// <summary>
		/// Reads nLen bytes into aData from nOffset. When they do not all come within nTimeout
		/// milliseconds the result becomes ScaleOffline; the count read so far is returned.
		/// </summary>
		public int Receive(byte[] aData, int nOffset, int nLen, int nTimeout)
		{
			int nTotal = 0;
			DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeout);
			while (nTotal < nLen)
			{
				int nLeft = (int)Math.Max(0, (dtEnd - DateTime.Now).TotalMilliseconds);
				int nRead = ReadSome(aData, nOffset + nTotal, nLen - nTotal, nLeft);
				if (nRead < 0)
					return nTotal;
				nTotal += nRead;
				if (nTotal < nLen && DateTime.Now >= dtEnd)
				{
					LogEvent(SlpScaleLog.LogNotify, "Timeout waiting to receive from scale");
					m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
					break;
				}
			}
			return nTotal;
		}

		/// <summary>
		/// Reads whatever arrives, at most nMaxLen bytes, waiting up to nTimeout milliseconds for
		/// the first byte. Nothing within the time gives 0 and the result ScaleOffline.
		/// </summary>
		public int ReceiveVar(byte[] aData, int nOffset, int nMaxLen, int nTimeout)
		{
			int nRead = ReadSome(aData, nOffset, nMaxLen, nTimeout);
			if (nRead == 0)
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleOffline;
			return Math.Max(nRead, 0);
		}

		/// <summary>
		/// One read of up to nLen bytes. 0 means nothing came within nTimeout; -1 means the link
		/// failed or was closed, and the result is then ScaleCommsError.
		/// </summary>
		private int ReadSome(byte[] aData, int nOffset, int nLen, int nTimeout)
		{
			try
			{
				int nRead;
				if (m_SerialPort != null)
				{
					m_SerialPort.ReadTimeout = Math.Max(1, nTimeout);
					try
					{
						nRead = m_SerialPort.Read(aData, nOffset, nLen);
					}
					catch (TimeoutException)
					{
						return 0;
					}
				}
				else
				{
					// Polled in steps of at most a second: Poll takes microseconds in an int.
					DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeout);
					while (!m_Socket.Poll((int)Math.Min(1000, Math.Max(1, (dtEnd - DateTime.Now).TotalMilliseconds)) * 1000, SelectMode.SelectRead))
					{
						if (DateTime.Now >= dtEnd)
							return 0;
					}
					nRead = m_Socket.Receive(aData, nOffset, nLen, SocketFlags.None);
					if (nRead == 0)
						throw new SocketException((int)SocketError.ConnectionReset);
				}
				return nRead;
			}
			catch (Exception e)
			{
				m_nCmdResult = SlpScaleCmdResult.slpScaleCmdResultScaleCommsError;
				LogEvent(SlpScaleLog.LogError, "Socket receive error : " + e.Message);
				return -1;
			}
		}
	}
}
