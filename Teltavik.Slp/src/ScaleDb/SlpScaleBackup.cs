// Written for the build: the scale backup file and the backup item tables, worked out from the
// callers (Slp4000Scale backup/restore, SlpScale receive of backup records, SlpScales restore count,
// and the backup, restore and summary screens of part 010).
// File layout: a header record (id -1: model and the 99 item counts), then one record per block
// received, each an 8-byte header (item id and data size, little-endian ints) and the data.
// INCOMPLETE: the first commit does not hold the scale message numbers of the backup items
// (m_aReqMsgNos, m_aRestoreMsgNos, m_aNet4ReqMsgNos, m_aNet4ReqCmdUniqs) nor the table id of each
// item (m_aDataTableIds); those tables are left at 0 ("none"), so a backup requests no item and a
// restore sends none until they are filled.
using System;
using System.Collections;
using System.IO;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	public class SlpScaleBackup
	{
		public const int nItemCount = (int)ScaleReceiveID.ScaleReceiveID_End;
		public const int nRecHeaderSize = 8;
		private const int nFileHeaderId = -1;
		private const int nFileHeaderDataSize = 4 + nItemCount * 4;

		/// <summary>Set by the restore screen: the file was written by SLP-3, whose item ids are older.</summary>
		public static bool m_bSLP3BackupFile;

		/// <summary>The data table of each backup item, indexed by ScaleReceiveID (0: none).</summary>
		public static int[] m_aDataTableIds = new int[nItemCount];
		/// <summary>The Net4 request message of each backup item (0: none).</summary>
		public static int[] m_aNet4ReqMsgNos = new int[nItemCount];
		/// <summary>The Net4 request operand of each backup item.</summary>
		public static int[] m_aNet4ReqCmdUniqs = new int[nItemCount];
		/// <summary>The request and restore message of each backup item on the stream scales (0: none).</summary>
		public static int[] m_aReqMsgNos = new int[nItemCount];
		public static int[] m_aRestoreMsgNos = new int[nItemCount];

		public string m_sFileName = "";
		public SlpScaleModel m_nModel;
		/// <summary>Read position of the restore in the file; starts after the file header.</summary>
		public long m_nOffset;
		/// <summary>The items ticked for the restore: one bool per ScaleReceiveID; null restores all.</summary>
		public ArrayList m_aIncludeInRestore;
		/// <summary>The number of records of each item in the file.</summary>
		public ArrayList m_aRecCounts = new ArrayList();

		public SlpScaleBackup(string sFileName, SlpScaleModel nModel)
		{
			m_sFileName = sFileName;
			m_nModel = nModel;
			m_nOffset = HasFileHeader(sFileName) ? nRecHeaderSize + nFileHeaderDataSize : 0;
			for (int i = 0; i < nItemCount; i++)
				m_aRecCounts.Add(0);
		}

		/// <summary>True when the model backs up this item (the comms matrix of the general setup).</summary>
		public static bool IncludeInBackup(SlpScaleModel nModel, ScaleReceiveID nId)
		{
			if ((int)nId < 0 || (int)nId >= nItemCount || (int)nModel < 0 || (int)nModel >= (int)SlpScaleModel.SlpScaleModel_End)
				return false;
			return SlpGeneralSetup.aCommsNonDbOpMatrix[(int)nId, (int)nModel] == 'y';
		}

		public bool IncludeInRestore(ScaleReceiveID nId)
		{
			int i = (int)nId;
			if (i < 0 || i >= nItemCount)
				return false;
			if (m_aIncludeInRestore != null && (i >= m_aIncludeInRestore.Count || !(bool)m_aIncludeInRestore[i]))
				return false;
			return true;
		}

		public static int GetRestoreMsgNo(SlpScaleModel nModel, ScaleReceiveID nId)
		{
			int i = (int)nId;
			return (i >= 0 && i < nItemCount) ? m_aRestoreMsgNos[i] : 0;
		}

		/// <summary>The request message of a non-database operation that is also a backup item.</summary>
		public static int GetReqMsgNo(SlpScaleModel nModel, SlpNonDbScaleOp nOp)
		{
			ScaleReceiveID nId;
			if (!Enum.TryParse(nOp.ToString(), out nId))
				return 0;
			return m_aReqMsgNos[(int)nId];
		}

		/// <summary>
		/// Moves nSendRecNo on to the next item the scale backs up and has a request message for,
		/// and gives that message (no data). False when no item is left.
		/// </summary>
		public static bool GetRequestData(SlpScaleDef scaleDef, ref long nSendRecNo, out int nMsgNo, byte[] aBuffer, out int nDataSize)
		{
			nMsgNo = 0;
			nDataSize = 0;
			for (long i = Math.Max(nSendRecNo + 1, 0); i < nItemCount; i++)
			{
				if (IncludeInBackup(scaleDef.m_nModel, (ScaleReceiveID)i) && m_aReqMsgNos[i] != 0)
				{
					nSendRecNo = i;
					nMsgNo = m_aReqMsgNos[i];
					return true;
				}
			}
			nSendRecNo = nItemCount;
			return false;
		}

		public static void ConvertRecHeader(byte[] aHeader, out ScaleReceiveID nRecId, out int nSize)
		{
			nRecId = (ScaleReceiveID)BitConverter.ToInt32(aHeader, 0);
			nSize = BitConverter.ToInt32(aHeader, 4);
		}

		private static void WriteRecHeader(Stream s, int nRecId, int nSize)
		{
			s.Write(BitConverter.GetBytes(nRecId), 0, 4);
			s.Write(BitConverter.GetBytes(nSize), 0, 4);
		}

		private static bool HasFileHeader(string sFileName)
		{
			try
			{
				using (FileStream file = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					byte[] aHeader = new byte[nRecHeaderSize];
					if (file.Read(aHeader, 0, nRecHeaderSize) != nRecHeaderSize)
						return false;
					return BitConverter.ToInt32(aHeader, 0) == nFileHeaderId && BitConverter.ToInt32(aHeader, 4) == nFileHeaderDataSize;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Starts an empty backup file: the header with the model and zero counts.</summary>
		public static void InitBackupFile(string sFileName, SlpScaleModel nModel)
		{
			using (FileStream file = new FileStream(sFileName, FileMode.Create, FileAccess.Write))
			{
				WriteRecHeader(file, nFileHeaderId, nFileHeaderDataSize);
				file.Write(BitConverter.GetBytes((int)nModel), 0, 4);
				for (int i = 0; i < nItemCount; i++)
					file.Write(BitConverter.GetBytes(0), 0, 4);
			}
		}

		/// <summary>Appends a received block of item nRecId to the backup file of work file nWorkFileId.</summary>
		public static void WriteBackupRec(int nWorkFileId, int nRecId, SlpScaleModel nModel, byte[] aData)
		{
			SlpWorkFile wf = SlpApp.theApp.theWorkFiles.GetWorkFile(nWorkFileId);
			if (wf == null)
				return;
			if (!HasFileHeader(wf.m_sFileName))
				InitBackupFile(wf.m_sFileName, nModel);
			using (FileStream file = new FileStream(wf.m_sFileName, FileMode.Append, FileAccess.Write))
			{
				WriteRecHeader(file, nRecId, aData.Length);
				file.Write(aData, 0, aData.Length);
			}
		}

		/// <summary>Stores the item counts of a finished backup in the file header.</summary>
		public static void UpdateRecCounts(string sFileName, ArrayList aRecCounts)
		{
			if (!HasFileHeader(sFileName))
				return;
			using (FileStream file = new FileStream(sFileName, FileMode.Open, FileAccess.Write))
			{
				file.Seek(nRecHeaderSize + 4, SeekOrigin.Begin);
				for (int i = 0; i < nItemCount; i++)
				{
					int n = i < aRecCounts.Count ? Convert.ToInt32(aRecCounts[i]) : 0;
					file.Write(BitConverter.GetBytes(n), 0, 4);
				}
			}
		}

		/// <summary>
		/// Reads the item counts of the file into m_aRecCounts. A file without the header is an
		/// SLP-3 file: it is counted record by record when m_bSLP3BackupFile is set, else refused.
		/// </summary>
		public SlpErrCode RefreshBackupSummary()
		{
			try
			{
				if (!File.Exists(m_sFileName))
					return SlpErrCode.FileNotExist;
				for (int i = 0; i < nItemCount; i++)
					m_aRecCounts[i] = 0;
				using (FileStream file = new FileStream(m_sFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					byte[] aHeader = new byte[nRecHeaderSize];
					if (HasFileHeader(m_sFileName))
					{
						byte[] aData = new byte[nFileHeaderDataSize];
						file.Read(aHeader, 0, nRecHeaderSize);
						file.Read(aData, 0, nFileHeaderDataSize);
						for (int i = 0; i < nItemCount; i++)
							m_aRecCounts[i] = BitConverter.ToInt32(aData, 4 + i * 4);
						return SlpErrCode.OK;
					}
					if (!m_bSLP3BackupFile)
						return SlpErrCode.ERR_FILE_SLP3_BAC_FILE;
					while (file.Read(aHeader, 0, nRecHeaderSize) == nRecHeaderSize)
					{
						ScaleReceiveID nRecId;
						int nSize;
						ConvertRecHeader(aHeader, out nRecId, out nSize);
						if (nSize < 0 || file.Position + nSize > file.Length)
							return SlpErrCode.BadFileVersion;
						if ((int)nRecId >= 0 && (int)nRecId < nItemCount)
							m_aRecCounts[(int)nRecId] = (int)m_aRecCounts[(int)nRecId] + 1;
						file.Seek(nSize, SeekOrigin.Current);
					}
				}
				return SlpErrCode.OK;
			}
			catch (Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
				return SlpErrCode.FileNotExist;
			}
		}
	}
}
