namespace Teltavik.Slp.Setup
{
	using System;
	using System.IO;
	using System.Collections;
	using System.Windows.Forms;
	
	using Teltavik.Slp;
	using Teltavik.Slp.Utils;

	#region class SlpSetupContainer
	[Serializable()]
	public abstract class SlpSetupContainer : ISlpSetupItem
	{
		public static TimeSpan m_LockTimeout = new TimeSpan(0, 0, 0, 30, 0);  // Wait 30 Sec

		#region member variable
		private static string	m_sLogFile = Application.StartupPath + "\\Logs\\ServerLog.txt";
		#endregion member variable
		#region method
		public abstract void SlpSerialize(SlpArchive ar);

		public bool Load(string FileName)
		{
			bool bRet = true;
			FileStream fStream = null;
			BinaryReader binReader = null;
			SlpArchive archive = null;
			try
			{
				// A missing file returns false without logging anything.
				if (!File.Exists(FileName))
				{
					bRet = false;
				}
				else
				{
					// Loads and saves on the same instance are serialized, so a load never reads a
					// half-written object state.
					lock(this)
					{
						fStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
						binReader = new BinaryReader(fStream);

						archive = new SlpArchive(binReader);

						SlpSerialize(archive);
					}
				}
			}
			catch (Exception ex)
			{
				WriteErrorLog("Error loading setup file");
				WriteExceptionLog(ex);
				bRet = false;
			}
			finally
			{
				if (archive != null)
					archive.Close();
				if (binReader != null)
					binReader.Close();
				if (fStream != null)
				{
					fStream.Close();
					fStream.Dispose();
				}
			}
			return bRet;
		}

		public bool Save(string FileName)
		{
			string bkFilePath = string.Empty;
			// Only the master Setup.ser is written through SetupTemp.ser and then swapped in; any
			// other file name is overwritten in place with no backup. The name match ignores case.
			if (FileName.ToUpper() == Path.Combine(SlpApp.theApp.m_sWorkDirectory, @"Setup.ser").ToUpper())
			{
				// Write a message to log that processing started, and keep the file path for backup
				WriteMessageLog("<<--- Start saving setting file --->>");
				bkFilePath = FileName;
				FileName = Path.Combine(SlpApp.theApp.m_sWorkDirectory, @"SetupTemp.ser");
			}
			try
			{
				// Make sure only one instance can manipulate the collection
				lock(this)
				{
					// Make sure commit the changes to the files
					using (var binFile = new FileStream(FileName, FileMode.Create, FileAccess.Write))
					{
						using (var writer = new BinaryWriter(binFile))
						{
							// Serialize to archive
							var archive = new SlpArchive(writer); SlpSerialize(archive); archive.Close();
						}
					}

					// Backup the current file, and rename the output file to master
					if (!string.IsNullOrEmpty(bkFilePath))
					{
						// Copy to the backup folder
						WriteMessageLog("Backup the Setup.ser. (Keep 5 days)");
						SlpUtils.BackupFile(bkFilePath, 5, false);
						// Delete the current and rename the output file to current one
						WriteMessageLog("Replace the output temporary file with Setup.ser.");
						// The old file is backed up before it is deleted, so a failure during the
						// write leaves Setup.ser untouched. If Delete succeeds and Move fails,
						// Setup.ser is missing until the next save.
						File.Delete(bkFilePath);  File.Move(FileName, bkFilePath);
						FileName = bkFilePath;
						// Write a message to log that processing has finished.
						WriteMessageLog("<<--- End saving setting file --->>");
					}
				}
			}
			catch (Exception ex)
			{
				WriteErrorLog("Error saving setup file");
				WriteExceptionLog(ex);
				return false;
			}
			return true;
		}

		private void WriteExceptionLog(Exception ex)
		{

			// When the event log is available, messages go only there and the text log is skipped.
			if (SlpApp.theApp.m_EventLog != null)
			{
				SlpApp.theApp.m_EventLog.LogException(ex);
				return;
			}
			string sMsg = DateTime.Now.ToString() + "|E ";
			sMsg += string.Format("Exception occured in {0} : {1}", ex.Source, ex.Message);
			sMsg += ex.StackTrace;
			WriteLog(sMsg);
		}		

		private void WriteErrorLog(string sMsg)
		{
			if (SlpApp.theApp.m_EventLog != null)
			{
				SlpApp.theApp.m_EventLog.LogError(sMsg);
				return;
			}
			sMsg = DateTime.Now.ToString() + "|E " + sMsg;
			WriteLog(sMsg);
		}		

		private void WriteMessageLog(string sMsg)
		{
			if (SlpApp.theApp.m_EventLog != null)
			{
				SlpApp.theApp.m_EventLog.LogMessage(sMsg);
				return;
			}
			sMsg = DateTime.Now.ToString() + "|G " + sMsg;
			WriteLog(sMsg);
		}		

		private void WriteLog(string sMsg)
		{
			// Every instance locks the same static path string, so writes to the shared text log
			// never interleave.
			lock(m_sLogFile)
			{
				try
				{
					if (!Directory.Exists(Path.GetDirectoryName(m_sLogFile)))
						Directory.CreateDirectory(Path.GetDirectoryName(m_sLogFile));

					using (FileStream fStream = new FileStream(m_sLogFile, FileMode.Append, FileAccess.Write, FileShare.Read))
					{
						using (StreamWriter sWriter = new StreamWriter(fStream))
						{
							sWriter.WriteLine(sMsg);
						}
					}
				}
				catch {}
			}
		}		

		#endregion method
	}
	#endregion class

	#region class SlpSettingItemList
	/// <summary>
	/// use this class create array of bool from resource
	/// </summary>
	[Serializable()]
	public class SlpSettingItemList : ISlpSetupItem
	{
		#region member variable
		public SlpArrayList	m_aSettings = new SlpArrayList();
		private int			m_nMaxSettings = 0;
		private string		m_sResourceNameStem;
		private bool		m_bDefault = false;
		#endregion member variable
		#region constructor
		public SlpSettingItemList(string sResourceNameStem, int nMaxSettings, bool bDefault)
		{
			m_nMaxSettings = nMaxSettings;
			m_sResourceNameStem = sResourceNameStem;
			m_bDefault = bDefault;
		}

		public SlpSettingItemList(SlpSettingItemList src)
		{
			Copy(src);
		}
		#endregion constructor
		#region method
		public void SlpSerialize(SlpArchive ar)
		{
			m_aSettings.SlpSerialize(ar);

			if (ar.IsLoading())
			{
				// After loading, the list is padded with the default or trimmed so it holds
				// exactly m_nMaxSettings entries. For example, a file with 3 entries and a maximum
				// of 5 gains 2 defaults.
				while (m_aSettings.Count < m_nMaxSettings)
				{
					bool b = false;
					b = m_bDefault;
					m_aSettings.Add(b);
				}
				if (m_aSettings.Count > m_nMaxSettings)
				{
					m_aSettings.RemoveRange(m_nMaxSettings, m_aSettings.Count - m_nMaxSettings);
				}
			}
		}

		public void Copy(SlpSettingItemList src)
		{
			// m_bDefault is copied, so a copy pads and reads missing entries with the source's
			// default.
			m_bDefault = src.m_bDefault;
			m_nMaxSettings = src.m_nMaxSettings;
			m_sResourceNameStem = src.m_sResourceNameStem;
			m_aSettings.Clear();
			for (int i = 0; i < src.m_aSettings.Count; i++)
			{
				bool b = (bool)src.m_aSettings[i];
				m_aSettings.Add(b);
			}
		}

		#endregion method
		#region property
		public int Count
		{
			// Count reports the configured size, which can differ from m_aSettings.Count before a
			// load or a SetSetting.
			get	{ return m_nMaxSettings; }
		}
		public bool GetSetting(int nIdx)
		{
			// Indexes past the stored entries return the default instead of throwing. A negative
			// index is not checked.
			return ((nIdx >= m_aSettings.Count) ? m_bDefault : (bool)m_aSettings[nIdx]);
		}
		public void SetSetting(int nIdx, bool bValue)
		{
			// Writes beyond the fixed size are ignored. The list is padded first so the indexed
			// assignment stays in range.
			if (nIdx >= m_nMaxSettings)
				return;
			while (m_aSettings.Count < m_nMaxSettings)
			{
				bool b = false;
				b = m_bDefault;
				m_aSettings.Add(b);
			}
			bool bTemp = false;
			bTemp = bValue;
			m_aSettings[nIdx] = bTemp;
		}
		public string GetTitle(int nIdx)
		{
			if (nIdx >= m_nMaxSettings)
				return "";
			// A title is looked up under the resource name stem followed by the index, and a
			// missing resource gives an empty string.
			string sValue = Teltavik.Slp.Resource.ResourceManage.GetString(string.Format("{0}{1}", m_sResourceNameStem, nIdx));
			return (sValue == null) ? "" : sValue;
		}
		#endregion property
	}
	#endregion class

	#region class SlpTypeHashtable
	/// <summary>
	/// TypeHashtable is a Hashtable with a save and load function
	/// </summary>
	[Serializable()]
	public class SlpTypeHashtable : Hashtable, ISlpSetupItem
	{
		#region constructor
		public SlpTypeHashtable() {}
		public SlpTypeHashtable(Hashtable hashTable) : base(hashTable) {}
		// remoting hands the table on (a user's properties, a scale's data block)
		protected SlpTypeHashtable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		#endregion constructor
		#region method
		public void SlpSerialize(SlpArchive ar)
		{
			int nHashKeys = this.Count;
			int iKey = 0;
			try
			{
				ar.SerializeInt32(ref nHashKeys);
				if (ar.IsStoring())
				{
					foreach (DictionaryEntry oEntry in this)
					{					// Counter	   K(int32), T(string), V
						// Keys must be boxed Int32. Any other key type throws
						// InvalidCastException, which is rethrown as a load error even while
						// storing.
						iKey = (int)oEntry.Key;
						ar.SerializeInt32(ref iKey);
						object oValue = oEntry.Value;
						// Each entry is stored as key, then the full type name, then the value.
						// Loading resolves the name with Type.GetType, so value types must be
						// loadable by that name.
						ar.BinWriter.Write(oValue.GetType().ToString());
						// We have to make some special cases - if it is an array we cannot treat
						// it as a single type.
						if (oValue is byte[])
						{
							int nLength = ((byte[])oValue).Length;
							ar.BinWriter.Write(nLength);
							for (int i = 0; i < nLength; i++)
								ar.BinWriter.Write(((byte[])oValue)[i]);
						}
						else
						{
							// Hashtable only has a couple types which involve data transfer to comm and which
							// are not serialized elsewhere - Strings and byte[]
							ar.SerializeSimpleType(ref oValue);
						}
					}
				}
				else
				{
					// Loading replaces the whole table instead of merging into it.
					Clear();

					// Loading
					Type valueType;
					object oValue;
					for (int i = 0; i < nHashKeys; i++)
					{
						ar.SerializeInt32(ref iKey);
						valueType = Type.GetType(ar.BinReader.ReadString());
						if (valueType == Type.GetType("System.Byte[]"))
						{
							// byte[] is stored as an Int32 length followed by the raw bytes. For
							// example, a 3-byte array takes 4 + 3 = 7 bytes after the type name.
							int nLength = ar.BinReader.ReadInt32();
							object bVal = new byte[nLength];
							for (int j = 0; j < nLength; j++)
								((byte[])bVal)[j] = ar.BinReader.ReadByte();
							oValue = bVal;
						}
						else
						{
							// String has no parameterless constructor, so a one-space placeholder
							// is created and then overwritten by SerializeSimpleType.
							if (valueType == Type.GetType("System.String"))
								oValue = new String(' ', 1);
							else
								oValue = Activator.CreateInstance(valueType);
							ar.SerializeSimpleType(ref oValue);
						}
						// Add throws on a duplicate key, so a file holding the same key twice
						// fails to load.
						Add(iKey, oValue);
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Error loading setup file", ex);
			}
		}
		#endregion method
	}
	#endregion class
}
