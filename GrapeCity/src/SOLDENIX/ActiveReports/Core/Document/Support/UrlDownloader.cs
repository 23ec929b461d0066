/*
 * Downloads a URL asynchronously into a growing in-memory buffer and reports progress through
 * events. StartDownload issues the request, and the response callback opens the stream and chains
 * 64 KiB reads, each appending to the buffer and raising DataAvailable. A zero-length read raises
 * DataAvailable with the final flag. A shared event is reset at start and set on completion, error
 * or Abort, so Wait blocks until the download ends.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	internal class UrlDownloader
	{
		public event FrameEventHandler DataAvailable;

		public event UrlErrorEventHandler DownloadError;

		public bool StartDownload(string uri)
		{
			try
			{
				if (uri == null)
				{
					return false;
				}
				Uri uri2 = new Uri(uri);
				if (null == uri2)
				{
					return false;
				}
				// An earlier request is dropped before a new one starts, and its open response is
				// closed first.
				if (m_wr != null)
				{
					if (m_resp != null)
					{
						m_resp.Close();
						m_resp = null;
					}
					m_wr = null;
				}
				// The event is reset before the request is issued, so Wait blocks until this
				// download signals.
				m_waitHandle.Reset();
				m_wr = WebRequest.Create(uri2);
				if (m_wr == null)
				{
					return false;
				}
				// This call returns at once, and the response arrives in TryOnBeginRead with this
				// instance as state.
				IAsyncResult asyncResult = m_wr.BeginGetResponse(TryOnBeginRead, this);
				if (asyncResult == null)
				{
					return false;
				}
			}
			catch (WebException ex)
			{
				if (this.DownloadError != null)
				{
					this.DownloadError(this, new UrlErrorEventArgs(ex));
				}
				return false;
			}
			return true;
		}

		public void Abort()
		{
			if (m_wr == null)
			{
				return;
			}
			m_wr.Abort();
			// Setting the event releases a thread blocked in Wait even if no callback completes.
			m_waitHandle.Set();
		}

		public bool Wait()
		{
			// Waits with no timeout until completion, an error or Abort.
			return m_waitHandle.WaitOne();
		}

		private static void TryOnBeginRead(IAsyncResult ar)
		{
			UrlDownloader downloader = (UrlDownloader)ar.AsyncState;
			try
			{
				if (downloader != null)
				{
					downloader.m_resp = downloader.m_wr.EndGetResponse(ar);
					if (downloader.m_resp != null)
					{
						downloader.m_stream = downloader.m_resp.GetResponseStream();
						if (downloader.m_stream != null)
						{
							downloader.m_ms = new MemoryStream();
							downloader.m_stream.BeginRead(downloader.m_tempBuffer, 0, 65536, TryOnEndRead, downloader);
						}
					}
				}
			}
			catch (WebException ex)
			{
				if (downloader.DownloadError != null)
				{
					downloader.DownloadError(downloader, new UrlErrorEventArgs(ex));
				}
				downloader.m_waitHandle.Set();
			}
		}

		private static void TryOnEndRead(IAsyncResult ar)
		{
			UrlDownloader downloader = (UrlDownloader)ar.AsyncState;
			try
			{
				int num = downloader.m_stream.EndRead(ar);
				if (num > 0)
				{
					// The chunk goes at the end and the position is restored so readers keep their
					// place; for example, at position 100 and length 300, a 500-byte read leaves
					// length 800 and position 100.
					long position = downloader.m_ms.Position;
					downloader.m_ms.Position = downloader.m_ms.Length;
					downloader.m_ms.Write(downloader.m_tempBuffer, 0, num);
					downloader.m_ms.Position = position;
					if (downloader.DataAvailable != null)
					{
						downloader.DataAvailable(downloader, new StreamEventArgs(downloader.m_ms, false));
					}
					// Each completion starts the next read until one returns zero bytes.
					downloader.m_stream.BeginRead(downloader.m_tempBuffer, 0, 65536, TryOnEndRead, downloader);
				}
				else
				{
					if (downloader.DataAvailable != null)
					{
						downloader.DataAvailable(downloader, new StreamEventArgs(downloader.m_ms, true));
					}
					downloader.m_stream.Close();
					downloader.m_waitHandle.Set();
					downloader.m_resp = null;
					downloader.m_stream = null;
					downloader.m_ms = null;
				}
			}
			catch (WebException ex)
			{
				if (downloader.DownloadError != null)
				{
					downloader.DownloadError(downloader, new UrlErrorEventArgs(ex));
				}
				CloseResponse(downloader);
			}
			catch (Exception)
			{
				CloseResponse(downloader);
			}
		}

		private static void CloseResponse(UrlDownloader downloader)
		{
			if (downloader.m_stream != null)
			{
				downloader.m_stream.Close();
				downloader.m_stream = null;
			}
			if (downloader.m_resp != null)
			{
				downloader.m_resp.Close();
				downloader.m_resp = null;
			}
			// Signals waiters so Wait returns after a failed read.
			downloader.m_waitHandle.Set();
		}

		private WebRequest m_wr;

		private WebResponse m_resp;

		private Stream m_stream;

		private MemoryStream m_ms;

		private const int m_nBufferSize = 65536;

		private byte[] m_tempBuffer = new byte[65536];

		private ManualResetEvent m_waitHandle = new ManualResetEvent(initialState: false);
	}
}
