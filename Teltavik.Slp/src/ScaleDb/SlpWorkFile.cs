/*
 * Tracks work files by integer id and moves their contents in blocks, and loads whole resource and
 * menu files into memory. SlpWorkFileList stores entries in slots, and each slot index is the id
 * given to callers. Removing an entry nulls its slot, so other ids stay valid, and the next add
 * reuses the first empty slot. The read and write methods reach their file lists through
 * SlpApp.theApp, not through the instance they are called on. They log any exception and return it
 * as an SlpErrCode.
 */
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.IO;

namespace Teltavik.Slp.ScaleDb
{
	public class SlpWorkFile
	{
		public string		m_sFileName					= "";
		public object		m_Tag;
		public bool			m_bDeleteWhenFinished;

		public SlpWorkFile()
		{
		}

		public SlpWorkFile(string sFileName)
		{
			m_sFileName = sFileName;
		}
	}

	public class SlpWorkFileList
	{
		/// <summary>
		/// Largest byte count one ReadFromWorkFile call returns; being static, it applies to every
		/// list.
		/// </summary>
		public static int nMaxBlockSize = 65536;

		private SlpArrayList m_aFileList = new SlpArrayList();

		public SlpWorkFileList()
		{
		}

		/// <summary>
		/// Fills the first null slot or appends, so ids freed by RemoveWorkFile are handed out
		/// again.
		/// </summary>
		private int AddWorkFile(SlpWorkFile workFile)
		{
			//find a vacant slot
			int n = m_aFileList.Count;
			for (int i = 0; i < n; ++i)
			{
				if (m_aFileList[i] == null)
				{
					m_aFileList[i] = workFile;
					return i;
				}
			}

			//no vacant slots, add to end
			_ = m_aFileList.Add(workFile);
			return m_aFileList.Count - 1;
		}

		/// <summary>
		/// Registers an existing file that RemoveWorkFile will forget but not delete.
		/// </summary>
		public int AddWorkFile(string sFileName)
		{
			PurgeOldFiles();

			//use the given file
			SlpWorkFile workFile = new SlpWorkFile(sFileName)
			{
				m_bDeleteWhenFinished = false
			};
			return AddWorkFile(workFile);
		}

		/// <summary>
		/// Creates an empty SlpWrkN.wrk in the work directory with the lowest free N counting from
		/// 1, and registers it so that removal deletes it.
		/// </summary>
		public int AddWorkFile()
		{
			int nFileNo = 1;
			bool bFound = false;
			string sFileName = "";

			PurgeOldFiles();

			while (!bFound)
			{
				// The leading backslash is needed because the name is appended straight onto
				// m_sWorkDirectory.
				sFileName = string.Format("\\SlpWrk{0}.wrk", nFileNo);

				if (!File.Exists(SlpApp.theApp.m_sWorkDirectory + sFileName))
				{
					// Creating the file at once claims the name, so a later call picks another N;
					// 8 is File.Create's buffer size, and the stream is closed immediately.
					using (File.Create(SlpApp.theApp.m_sWorkDirectory + sFileName, 8))
                    {
                    }

                    bFound = true;
				}
				else
				{
					++nFileNo;
				}
			}

			//found a spare work file name
			SlpWorkFile workFile = new SlpWorkFile(SlpApp.theApp.m_sWorkDirectory + sFileName)
			{
				m_bDeleteWhenFinished = true
			};
			return AddWorkFile(workFile);
		}

		/// <summary>
		/// Both AddWorkFile overloads call this first, passing the work directory and the
		/// SlpWrk*.wrk pattern to DeleteOldFilesByOsDate.
		/// </summary>
		public void PurgeOldFiles()
		{
			SlpUtils.DeleteOldFilesByOsDate(SlpApp.theApp.m_sWorkDirectory, "SlpWrk*.wrk", 2);
		}

		/// <summary>
		/// Out-of-range ids are ignored and still give OK. File.Delete exceptions are not caught
		/// here.
		/// </summary>
		public SlpErrCode RemoveWorkFile(int nFileId)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			if (nFileId >= 0 && nFileId < m_aFileList.Count)
			{
				SlpWorkFile workFile = (SlpWorkFile)m_aFileList[nFileId];
				if (workFile != null && workFile.m_bDeleteWhenFinished)
				{
					File.Delete(workFile.m_sFileName);
				}

				m_aFileList[nFileId] = null;
			}
			return nErrCode;
		}

		public SlpWorkFile GetWorkFile(int nFileId)
		{
			if (nFileId >= 0 && nFileId < m_aFileList.Count)
			{
				return (SlpWorkFile) m_aFileList[nFileId];
			}
			return null;
		}

		/// <summary>
		/// Appends aData, so repeated calls build the file up in call order. An unknown id gives
		/// FileNotExist.
		/// </summary>
		public SlpErrCode WriteToWorkFile(int nFileId, byte[] aData)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;

			try
			{
				SlpWorkFile workFile = SlpApp.theApp.theWorkFiles.GetWorkFile(nFileId);
				if (workFile != null)
				{
					using (FileStream theFileStream = new FileStream(workFile.m_sFileName, FileMode.Append, FileAccess.Write))
					{
						theFileStream.Write(aData, 0, aData.Length);
					}
				}
				else
				{
					nErrCode = SlpErrCode.FileNotExist;
				}
			}
			catch (Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}

		/// <summary>
		/// Reads the next block from nOffset and advances nOffset past it. For a 150000-byte file
		/// from offset 0, calls return 65536, 65536, then 18928 bytes with bEof true; another call
		/// returns null data with bEof true.
		/// </summary>
		public SlpErrCode ReadFromWorkFile(int nFileId, ref int nOffset, out byte[] aData, out bool bEof)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			int nLength;
			aData = null;
			bEof  = false;

			try
			{
				SlpWorkFile workFile = SlpApp.theApp.theWorkFiles.GetWorkFile(nFileId);
				if (workFile != null)
				{
				FileStream theFileStream = new FileStream(workFile.m_sFileName, FileMode.Open, FileAccess.Read);

					nLength = (int) (theFileStream.Length - nOffset);
					if (nLength > nMaxBlockSize)
					{
						nLength = nMaxBlockSize;
					}
					else
					{
						bEof = true;
					}

					if (nLength > 0)
					{
						aData = new byte[nLength];
						_ = theFileStream.Seek(nOffset, SeekOrigin.Begin);
						_ = theFileStream.Read(aData, 0, nLength);
						nOffset += nLength;
					}

					theFileStream.Close();
				}
				else
				{
					nErrCode = SlpErrCode.FileNotExist;
				}
			}
			catch (Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}
	}
	public class SlpResourceFile
	{
		public string m_sFileName = "";
		public object m_Tag;
		public bool m_bDeleteWhenFinished;

		public SlpResourceFile()
		{
		}

		public SlpResourceFile(string sFileName)
		{
			m_sFileName = sFileName;
		}
	}

	public class SlpResourceFileList
	{
		private SlpArrayList m_aFileList = new SlpArrayList();
		public SlpResourceFileList()
		{
			foreach (var a in Teltavik.Slp.Resource.SlpResourceManage.GetInstance().LangageFileName())
				AddResourceFile(a);
		}

		private int AddResourceFile(SlpResourceFile workFile)
		{
			//find a vacant slot
			int n = m_aFileList.Count;
			for (int i = 0; i < n; ++i)
			{
				if (m_aFileList[i] == null)
				{
					m_aFileList[i] = workFile;
					return i;
				}
			}

			//no vacant slots, add to end
			_ = m_aFileList.Add(workFile);
			return m_aFileList.Count - 1;
		}

		private int AddResourceFile(string sFileName)
		{
			//use the given file
			SlpResourceFile workFile = new SlpResourceFile(sFileName)
			{
				m_bDeleteWhenFinished = false
			};
			return AddResourceFile(workFile);
		}

		/// <summary>
		/// The language enum's integer value is the list index, so file names must be registered in
		/// the enum's order; out of range gives null.
		/// </summary>
		private SlpResourceFile GetResourceFile(Teltavik.Slp.Resource.SlpResourceManageLanguage currentLang)
		{
			if ((int)currentLang >= 0 && (int)currentLang < m_aFileList.Count)
			{
				return (SlpResourceFile)m_aFileList[(int)currentLang];
			}

			return null;
		}

		/// <summary>
		/// Refreshes the resource manager, then reads the selected language's whole file. aData
		/// stays null for an empty file.
		/// </summary>
		public SlpErrCode ReadFromResourceFile(out byte[] aData, out string fileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			int nLength;
			aData = null;
			fileName = null;

			try
			{
                Teltavik.Slp.Resource.SlpResourceManage.GetInstance().UpdateResourceObject();
				Teltavik.Slp.Resource.SlpResourceManageLanguage language = Teltavik.Slp.Resource.SlpResourceManage.GetInstance().GetSelectedResourceManageLanguage();
				SlpApp.theApp.m_EventLog.LogMessage("Current resource language = " + language.ToString());
				SlpResourceFile workFile = SlpApp.theApp.theResourceFiles.GetResourceFile(language);
				if (workFile != null)
				{
					SlpApp.theApp.m_EventLog.LogMessage("Resource file = " + workFile.m_sFileName);
					using (FileStream theFileStream = new FileStream(workFile.m_sFileName, FileMode.Open, FileAccess.Read))
					{
						fileName = workFile.m_sFileName;
						nLength = (int)theFileStream.Length;
						if (nLength > 0)
						{
							aData = new byte[nLength];
							_ = theFileStream.Seek(0, SeekOrigin.Begin);
							_ = theFileStream.Read(aData, 0, nLength);
						}
					}
				}
				else
				{
					nErrCode = SlpErrCode.FileNotExist;
				}
			}
			catch (Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}
	}
	/// <summary>
	/// Menu.xml is a relative path, so it resolves against the process's current directory.
	/// </summary>
	public class SlpMenuXmlFile
	{
		private object m_MenuXmlFile = new object();
		public SlpMenuXmlFile()
		{
			SlpWorkFile workFile = new SlpWorkFile("Menu.xml")
			{
				m_bDeleteWhenFinished = false
			};
			m_MenuXmlFile = workFile;
		}
		/// <summary>
		/// Reads the file held by SlpApp.theApp.theMenuXmlFile, with the same error handling as
		/// ReadFromResourceFile.
		/// </summary>
		public SlpErrCode ReadFromMenuXmlFile(out byte[] aData, out string fileName)
		{
			SlpErrCode nErrCode = SlpErrCode.OK;
			int nLength;
			aData = null;
			fileName = null;

			try
			{
				SlpWorkFile workFile = (SlpWorkFile)SlpApp.theApp.theMenuXmlFile.m_MenuXmlFile;
				if (workFile != null)
				{
					using (FileStream theFileStream = new FileStream(workFile.m_sFileName, FileMode.Open, FileAccess.Read))
					{
						fileName = workFile.m_sFileName;
						nLength = (int)theFileStream.Length;
						if (nLength > 0)
						{
							aData = new byte[nLength];
							_ = theFileStream.Seek(0, SeekOrigin.Begin);
							_ = theFileStream.Read(aData, 0, nLength);
						}
					}
				}
				else
				{
					nErrCode = SlpErrCode.FileNotExist;
				}
			}
			catch (Exception ex)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				nErrCode = SlpErrCode.InternalSoftError;
			}
			return nErrCode;
		}
	}
}
