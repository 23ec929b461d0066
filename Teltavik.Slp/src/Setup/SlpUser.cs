// Written for the build: one user of the server with its password, permissions, PLU profile and
// properties. The first commit (and the client parts) use it but do not hold it. Only the
// members that this project's files use.
using System;
using System.Collections;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpUser : ISlpSetupItem
	{
		public string				m_sName = "";
		public string				m_sPassword = "";
		public SlpSettingItemList	m_aOperationPermissions = new SlpSettingItemList("Operation", 43, true);
		public SlpSettingItemList	m_aDataPermissions = new SlpSettingItemList("DataTable", 177, true);
		/// <summary>SlpRecordRange entries that limit the PLU records this user may see; empty means all.</summary>
		public SlpArrayList			m_aPluProfile = new SlpArrayList();
		/// <summary>Ids of the databases this user is assigned to; empty means all.</summary>
		public SlpArrayList			m_aDbIds = new SlpArrayList();
		public SlpTypeHashtable		m_Properties = new SlpTypeHashtable();

		public SlpUser()
		{
		}

		public SlpUser(SlpUser src)
		{
			Copy(src);
		}

		public void SlpSerialize(SlpArchive ar)
		{
			ar.CheckVersion(100);
			ar.SerializeString(ref m_sName);
			ar.SerializeString(ref m_sPassword);
			m_aOperationPermissions.SlpSerialize(ar);
			m_aDataPermissions.SlpSerialize(ar);
			m_aPluProfile.SlpSerialize(ar);
			m_aDbIds.SlpSerialize(ar);
			m_Properties.SlpSerialize(ar);
		}

		public void Copy(SlpUser src)
		{
			m_sName = src.m_sName;
			m_sPassword = src.m_sPassword;
			// copied into this user's own lists, which keep their default (a copied list's is false)
			m_aOperationPermissions.Copy(src.m_aOperationPermissions);
			m_aDataPermissions.Copy(src.m_aDataPermissions);
			m_aPluProfile = new SlpArrayList();
			foreach (SlpRecordRange range in src.m_aPluProfile)
				m_aPluProfile.Add(new SlpRecordRange(range));
			m_aDbIds = new SlpArrayList();
			m_aDbIds.AddRange(src.m_aDbIds);
			m_Properties = new SlpTypeHashtable();
			foreach (DictionaryEntry de in src.m_Properties)
				m_Properties[de.Key] = de.Value;
		}

		public bool IsOperationSupported(SlpOperationId nOperation)
		{
			return m_aOperationPermissions.GetSetting((int)nOperation);
		}

		public bool IsDataUpdateSupported(SlpDataTableId nTableId)
		{
			return m_aDataPermissions.GetSetting((int)nTableId);
		}

		/// <summary>
		/// True when the PLU record may be used: there is no record or department range in the
		/// profile, or the record number lies in a record range (filter 0), or the department
		/// lies in a department range (filter -1).
		/// </summary>
		public bool IsPermittedByProfile(long nRecNo, int nDept)
		{
			bool bHasRange = false;
			foreach (SlpRecordRange range in m_aPluProfile)
			{
				if (range.m_nFilterType == 0)
				{
					bHasRange = true;
					if (nRecNo >= range.m_nStartRecNo && nRecNo <= range.m_nEndRecNo)
						return true;
				}
				else if (range.m_nFilterType == SlpRecordRange.PluDeptFilter)
				{
					bHasRange = true;
					if (nDept >= range.m_nStartRecNo && nDept <= range.m_nEndRecNo)
						return true;
				}
			}
			return !bHasRange;
		}

		/// <summary>
		/// True when the record of a category may be used: there is no range for that category
		/// in the profile, or the record number lies in one of them.
		/// </summary>
		public bool IsPermittedByProfileItem(long nRecNo, int nCategoryNo)
		{
			bool bHasRange = false;
			foreach (SlpRecordRange range in m_aPluProfile)
			{
				if (range.m_nFilterType == 0 || range.m_nFilterType == SlpRecordRange.PluDeptFilter || range.m_nFilterType != nCategoryNo)
					continue;
				bHasRange = true;
				if (nRecNo >= range.m_nStartRecNo && nRecNo <= range.m_nEndRecNo)
					return true;
			}
			return !bHasRange;
		}

		/// <summary>
		/// Narrows nStartRecNo..nEndRecNo to the first part of it that a record range of the
		/// profile allows. Without record ranges the range is left as it is; when none overlaps,
		/// nStartRecNo is set past nEndRecNo.
		/// </summary>
		public void GetNextPermittedRecRange(ref long nStartRecNo, ref long nEndRecNo)
		{
			bool bHasRange = false;
			long nBestStart = long.MaxValue;
			long nBestEnd = 0;
			foreach (SlpRecordRange range in m_aPluProfile)
			{
				if (range.m_nFilterType != 0)
					continue;
				bHasRange = true;
				long nStart = Math.Max(nStartRecNo, range.m_nStartRecNo);
				long nEnd = Math.Min(nEndRecNo, range.m_nEndRecNo);
				if (nStart <= nEnd && nStart < nBestStart)
				{
					nBestStart = nStart;
					nBestEnd = nEnd;
				}
			}
			if (!bHasRange)
				return;
			if (nBestStart == long.MaxValue)
			{
				nStartRecNo = nEndRecNo + 1;
				return;
			}
			nStartRecNo = nBestStart;
			nEndRecNo = nBestEnd;
		}

		/// <summary>True when the user may open the database with this id (it is in m_aDbIds).</summary>
		public bool IsDbAllowed(int nDbId)
		{
			return m_aDbIds.Contains(nDbId);
		}

		// The user holds one permission per data table (m_aDataPermissions): it covers viewing,
		// adding, deleting and sending/receiving the table as well as updating it.
		public bool IsDataViewSupported(SlpDataTableId nTableId)
		{
			return m_aDataPermissions.GetSetting((int)nTableId);
		}

		public bool IsDataAddSupported(SlpDataTableId nTableId)
		{
			return m_aDataPermissions.GetSetting((int)nTableId);
		}

		public bool IsDataDeleteSupported(SlpDataTableId nTableId)
		{
			return m_aDataPermissions.GetSetting((int)nTableId);
		}

		public bool IsDataSendReceiveSupported(SlpDataTableId nTableId)
		{
			return m_aDataPermissions.GetSetting((int)nTableId);
		}

		// The user holds no list of reports, fields or scale status buttons: those are limited
		// by the general setup alone (SlpClient checks it first), so the user adds no limit.
		public bool IsReportSupported(SlpReportId nReportId)
		{
			return true;
		}

		public bool IsDisplayPluField(int nFieldId)
		{
			return true;
		}

		public bool IsDisplayItemField(int nFieldId)
		{
			return true;
		}

		public bool IsDisplayPriceZones(int nFieldId)
		{
			return true;
		}

		public bool IsScaleStatusButtonSupported(ScaleStatusButtons nScaleStatusButton)
		{
			return true;
		}

		/// <summary>
		/// As GetNextPermittedRecRange, for the item ranges of the profile (those whose filter is
		/// a category number, IsPermittedByProfileItem).
		/// </summary>
		public void GetNextPermittedRecRangeItem(ref long nStartRecNo, ref long nEndRecNo)
		{
			bool bHasRange = false;
			long nBestStart = long.MaxValue;
			long nBestEnd = 0;
			foreach (SlpRecordRange range in m_aPluProfile)
			{
				if (range.m_nFilterType == 0 || range.m_nFilterType == SlpRecordRange.PluDeptFilter)
					continue;
				bHasRange = true;
				long nStart = Math.Max(nStartRecNo, range.m_nStartRecNo);
				long nEnd = Math.Min(nEndRecNo, range.m_nEndRecNo);
				if (nStart <= nEnd && nStart < nBestStart)
				{
					nBestStart = nStart;
					nBestEnd = nEnd;
				}
			}
			if (!bHasRange)
				return;
			if (nBestStart == long.MaxValue)
			{
				nStartRecNo = nEndRecNo + 1;
				return;
			}
			nStartRecNo = nBestStart;
			nEndRecNo = nBestEnd;
		}
	}
}
