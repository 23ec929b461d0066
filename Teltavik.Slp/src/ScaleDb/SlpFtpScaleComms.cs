// Written for the build: FTP transfer of program and master files to a scale on port 21 of its
// host, with the user name and password of its scale definition. Slp4000Scale calls it to send
// the files of a folder (FtpPutAllFolderFiles); the members are worked out from those callers.
using System;
using System.IO;
using System.Net;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	public class SlpFtpScaleComms
	{
		public SlpStreamScaleDef m_ScaleDef;
		/// <summary>The command sent; its request status counts the files sent.</summary>
		public SlpScaleCmd m_slpCmd;
		public bool m_bIsUni7;
		public int m_nTimeout = 30000;

		public SlpFtpScaleComms(SlpStreamScaleDef scaleDef)
		{
			m_ScaleDef = scaleDef;
		}

		private FtpWebRequest CreateRequest(string sRemotePath, string sMethod)
		{
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + m_ScaleDef.m_sHostName + ":21/" + sRemotePath.TrimStart('/'));
			request.Credentials = new NetworkCredential(m_ScaleDef.m_sUserName, m_ScaleDef.m_sPassword);
			request.UsePassive = true;
			request.Proxy = null;
			request.Timeout = m_nTimeout;
			request.KeepAlive = false;
			request.UseBinary = true;
			request.Method = sMethod;
			return request;
		}

		/// <summary>
		/// Sends every file of sLocalFolder, sub folders included, into sRemoteFolder on the
		/// scale. The request status of the command gets the file count as its send total and one
		/// step per file sent.
		/// </summary>
		public SlpErrCode FtpPutAllFolderFiles(string sLocalFolder, string sRemoteFolder)
		{
			if (!Directory.Exists(sLocalFolder))
				return SlpErrCode.FtpFileNotExist;

			string[] aFiles = Directory.GetFiles(sLocalFolder, "*", SearchOption.AllDirectories);
			if (m_slpCmd != null && m_slpCmd.m_RequestSts != null)
				m_slpCmd.m_RequestSts.ReSetSendTotal(m_ScaleDef, aFiles.Length);

			string sLocalRoot = Path.GetFullPath(sLocalFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			try
			{
				foreach (string sFile in aFiles)
				{
					string sRelative = Path.GetFullPath(sFile).Substring(sLocalRoot.Length).Replace(Path.DirectorySeparatorChar, '/');
					string sRemote = string.IsNullOrEmpty(sRemoteFolder) ? sRelative : sRemoteFolder.TrimEnd('/') + "/" + sRelative;
					MakeRemoteFolders(sRemote);
					FtpPutFile(sFile, sRemote);
					if (m_slpCmd != null && m_slpCmd.m_RequestSts != null)
						m_slpCmd.m_RequestSts.IncrementSendRecCount(m_ScaleDef);
				}
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.ScaleCommsError;
			}
			return SlpErrCode.OK;
		}

		public void FtpPutFile(string sLocalFile, string sRemotePath)
		{
			FtpWebRequest request = CreateRequest(sRemotePath, WebRequestMethods.Ftp.UploadFile);
			byte[] aData = File.ReadAllBytes(sLocalFile);
			request.ContentLength = aData.Length;
			using (Stream s = request.GetRequestStream())
				s.Write(aData, 0, aData.Length);
			using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
				response.Close();
		}

		/// <summary>Creates the folders of a remote path one level at a time; existing ones are kept.</summary>
		private void MakeRemoteFolders(string sRemotePath)
		{
			string[] aParts = sRemotePath.Split('/');
			string sPath = "";
			for (int i = 0; i < aParts.Length - 1; i++)
			{
				sPath += aParts[i] + "/";
				try
				{
					using (FtpWebResponse response = (FtpWebResponse)CreateRequest(sPath, WebRequestMethods.Ftp.MakeDirectory).GetResponse())
						response.Close();
				}
				catch (WebException)
				{
					// already there
				}
			}
		}
	}
}
