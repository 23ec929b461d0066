/*
 * Holds the setup record for each configured scale, together with the rules for which
 * communication operations each scale model allows. SlpScaleDef keeps the model, preset and
 * keyboard ids, flags, status lists and timestamps. It writes and reads them through an SlpArchive
 * in a fixed, version-gated order. Its per-model setters store an id only when the current model
 * accepts it, and its static IsScaleOpSupported overloads combine global settings, per-model
 * special cases and lookup matrices. Subclasses add connection settings such as a host, port,
 * serial parameters and credentials, and give each model a default port. Each Copy overload calls
 * the one in its parent class before copying its own fields.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Teltavik.Slp.Setup
{
    [Serializable]
	public class SlpScaleDef : ISlpSetupItem
	{
		/// <summary>
		/// Identifier of this scale definition. It is the first value serialized and is copied by
		/// Copy.
		/// </summary>
		public int						m_nId;
		public string					m_sName = "";
		public bool						m_bIsEnabled=true;
		public bool						m_bIsLogOn=false;
		/// <summary>
		/// Selects which branch the Set* methods and IsScaleOpSupported take. It is stored in the
		/// archive as an int.
		/// </summary>
		public SlpScaleModel			m_nModel;
		public int						m_nKeyboardId;    
		public int						m_nIndexPresetId;
		public int						m_nMemoPresetId;
		public int						m_nCategoryPresetId;
		public int						m_nConfigDataSetId;
		public int						m_nScrollId;
		public int						m_nPriceZone;
		public bool						m_SpecialTareFormat;
        public bool                     m_bHasAlarm;
        /// <summary>
        /// Keyboard id per machine, indexed by machine id and padded with zeros by SetKeyboardId.
        /// Only MSCU4 scales use it.
        /// </summary>
        public SlpArrayList				m_aKeyboardIds = new SlpArrayList();
		/// <summary>
		/// Serialized after the fixed header. It is emptied just before saving whenever the scale
		/// is disabled.
		/// </summary>
		public SlpArrayList				m_aCmdQueue = new SlpArrayList();
		public SlpArrayList				m_aFilters = new SlpArrayList();
		public SlpArrayList				m_aCommsErrors = new SlpArrayList();
		public SlpArrayList				m_aScaleErrors = new SlpArrayList();
		public SlpArrayList				m_aHeadSts = new SlpArrayList();
		public SlpArrayList				m_aOldHeadSts = new SlpArrayList();
		public SlpServiceJournal		m_ServiceJournal = new SlpServiceJournal();
		public string					m_sLastBackup = "";
        public string                   m_sFileName = "";
        public string                   m_sSelectedRestoreFile = "";
        public int                      m_nLookupDataId;
        public int                      m_nMachineNo;
        public int                      m_nScaleType;
        /// <summary>
        /// Starts at -1, not 0, until it is set or read from an archive.
        /// </summary>
        public int                      m_nScaleLinkId = -1;
        public int                      m_nCassettePresetId;
        public int                      m_nLabSpecPresetId;
        public bool                     m_bSelfService;
        public int                      m_nScaleGroupNo = 0;
		public bool						m_bWM_NANO = false;
        public bool                     m_bUNI_5 = false;
		public bool						m_bUNI_3 = false;
		public int						m_nSequenseNo = 0;
        public int                      nKeyboardType = 1;
        public bool                     m_bWM_MICRO = false;
		public bool						m_bUNI_8 = false;
		public bool						m_bUNI_10 = false;
        /// <summary>
        /// Both timestamps start at DateTime.MinValue and are only archived from version 117 on.
        /// </summary>
        public DateTime                 m_LastSendDateTime = DateTime.MinValue;    
        public DateTime                 m_LastRecvDateTime = DateTime.MinValue;
        /// <summary>
        /// Defaults to the local machine's time zone id when the object is constructed; archives
        /// before version 118 leave it at that default.
        /// </summary>
        public string                   m_sTimeZoneId = TimeZoneInfo.Local.Id;

        // ----------------------------------------------------------------------------

        public SlpScaleDef()
		{
		}

        // ----------------------------------------------------------------------------

        public virtual void	SlpSerialize(SlpArchive ar)
		{
			// The archive calls below must keep the same order for reading and writing. Each later
			// field is gated on the version, so an older archive only touches the fields it
			// contains. A new field belongs at the end, under a higher version passed to
			// CheckVersion.
			int		nVersion = ar.CheckVersion(118);

			ar.SerializeInt32(ref m_nId);
			ar.SerializeString(ref m_sName);
			ar.SerializeBoolean(ref m_bIsEnabled);
			ar.SerializeBoolean(ref m_bIsLogOn);
			ar.SerializeInt32(ref m_nKeyboardId);
			ar.SerializeInt32(ref m_nIndexPresetId);
			ar.SerializeInt32(ref m_nMemoPresetId);
			ar.SerializeInt32(ref m_nPriceZone);
			// SerializeInt32 needs an int by ref, so the enum goes through a local int and is cast
			// back. On a read, this is what loads the model.
			int		nModel = (int)(m_nModel);
			ar.SerializeInt32(ref nModel); 
			m_nModel = (SlpScaleModel)nModel;

			// m_bIsEnabled has already been serialized above, so this check uses the value for
			// this archive. The clear happens before the queue is serialized, which means a
			// disabled scale always writes an empty queue.
			if(!m_bIsEnabled)
			{
				m_aCmdQueue.Clear();			// don't save command queue if diabled
			}

			m_aCmdQueue.SlpSerialize(ar);

			if(nVersion > 100)		m_aFilters.SlpSerialize(ar);
			if(nVersion > 101)		m_aKeyboardIds.SlpSerialize(ar);
			if(nVersion > 102)		ar.SerializeBoolean(ref m_SpecialTareFormat);
			// Version 104 adds three fields as one block: both error lists and the alarm flag.
			// They must stay together in this order.
			if(nVersion > 103)		{ m_aCommsErrors.SlpSerialize(ar); m_aScaleErrors.SlpSerialize(ar); ar.SerializeBoolean(ref m_bHasAlarm); }
			if(nVersion > 104)		ar.SerializeInt32(ref m_nScrollId);
			// Version 106 adds the config data set id, the current and old head status lists and
			// the service journal, in this order.
			if(nVersion > 105)		{ ar.SerializeInt32(ref m_nConfigDataSetId); m_aHeadSts.SlpSerialize(ar); m_aOldHeadSts.SlpSerialize(ar); m_ServiceJournal.SlpSerialize(ar); }
			if(nVersion > 106)		{ ar.SerializeString(ref m_sLastBackup); ar.SerializeString(ref m_sFileName); }
			if(nVersion > 107)		ar.SerializeInt32(ref m_nCategoryPresetId);
			if(nVersion > 108)		{ ar.SerializeInt32(ref m_nMachineNo); ar.SerializeInt32(ref m_nScaleType); ar.SerializeInt32(ref m_nScaleLinkId); }
            if (nVersion > 109) { ar.SerializeInt32(ref m_nCassettePresetId); ar.SerializeInt32(ref m_nLabSpecPresetId); }
            if (nVersion > 110) { ar.SerializeBoolean(ref m_bSelfService); }
            if (nVersion > 111) { ar.SerializeInt32(ref m_nScaleGroupNo); }
			if (nVersion > 112) { ar.SerializeBoolean(ref m_bWM_NANO); }
			if (nVersion > 113) { ar.SerializeBoolean(ref m_bUNI_3); }
			if (nVersion > 114) { ar.SerializeInt32(ref m_nSequenseNo); }
            if (nVersion > 115) { ar.SerializeBoolean(ref m_bUNI_5); ar.SerializeInt32(ref nKeyboardType); }
            if (nVersion > 116) { ar.SerializeDate(ref m_LastSendDateTime); ar.SerializeDate(ref m_LastRecvDateTime); }
            if (nVersion > 117) { ar.SerializeString(ref m_sTimeZoneId); }
        }

        // ----------------------------------------------------------------------------

        public virtual void	Copy(SlpScaleDef src)
		{
			m_nId = src.m_nId;
			m_sName = src.m_sName;
			// Model, keyboard and preset ids, flags and the time zone are copied. The command
			// queue, the error and head status lists and the service journal are not touched here.
			m_bIsEnabled = src.m_bIsEnabled;
			m_bIsLogOn = src.m_bIsLogOn;
			m_nModel = src.m_nModel;    
			m_nKeyboardId = src.m_nKeyboardId;    
			m_nIndexPresetId = src.m_nIndexPresetId;
			m_nMemoPresetId = src.m_nMemoPresetId;
            m_nCategoryPresetId = src.m_nCategoryPresetId;
            m_nConfigDataSetId = src.m_nConfigDataSetId;
			m_nPriceZone = src.m_nPriceZone;
			m_SpecialTareFormat = src.m_SpecialTareFormat;

            m_aFilters.Clear();
			// Each range is rebuilt with the SlpRecordRange copy constructor, so changing a filter
			// on the copy leaves the source's ranges alone.
			foreach(SlpRecordRange range in src.m_aFilters)
			{
                m_aFilters.Add(new SlpRecordRange(range));
			}

			// Building a new list means a later SetKeyboardId on the copy cannot change the
			// source's list.
			m_aKeyboardIds = new SlpArrayList(src.m_aKeyboardIds);		// copying like this does a shallow copy - good!
            m_nCassettePresetId = src.m_nCassettePresetId;
            m_nLabSpecPresetId = src.m_nLabSpecPresetId;
            m_bSelfService = src.m_bSelfService;
            m_nScaleGroupNo = src.m_nScaleGroupNo;
			m_bWM_NANO = src.m_bWM_NANO;
			m_bUNI_3 = src.m_bUNI_3;
            m_bUNI_5 = src.m_bUNI_5;
            nKeyboardType = src.nKeyboardType;
            m_nSequenseNo = src.m_nSequenseNo;
            m_LastSendDateTime = src.m_LastSendDateTime;
            m_LastRecvDateTime = src.m_LastRecvDateTime;
            m_sTimeZoneId = src.m_sTimeZoneId;         
		}

        // ----------------------------------------------------------------------------

        public void SetKeyboardId(int nMachineId, int nKeyboardId)
		{
            // On MSCU4 the id is stored per machine. For example, with machine id 5 and a list of
            // 2 entries, zeros are added at indexes 2 to 5 and then index 5 is set. Machine ids
            // outside 2 to 31 are dropped without notice.
            if(m_nModel == SlpScaleModel.MSCU4)
            {
			    if(nMachineId >=2 && nMachineId <= 31)
			    {
				    while (m_aKeyboardIds.Count <= nMachineId)
					    m_aKeyboardIds.Add((int)0);			// fill in dummy machine ids

			        m_aKeyboardIds[nMachineId] = nKeyboardId;
                }
            }
            else if(m_nModel == SlpScaleModel.IPEMZ || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.WMMICRO)
            {
                m_nMemoPresetId = nKeyboardId;        
            }
            else
            {
				m_nKeyboardId = nKeyboardId;       
            }
        }

        // ----------------------------------------------------------------------------

        public void SetIndexId(int nIndexId)
		{
            // Only IPEMZ scales keep an index preset id. For every other model the call does
            // nothing.
            if(m_nModel == SlpScaleModel.IPEMZ)
            {
                m_nIndexPresetId = nIndexId;        
            }
        }

        // ----------------------------------------------------------------------------

        public void SetCategoryId(int nCategoryId)
        {
            // Same rule as SetIndexId: only IPEMZ stores a category preset id.
            if (m_nModel == SlpScaleModel.IPEMZ)
            {
                m_nCategoryPresetId = nCategoryId;
            }
        }

        // ----------------------------------------------------------------------------

        public void SetCassettePresetId(int nCassetteId)
        {
            // The cassette and label-spec setters share this list of six models. Any other model
            // ignores the value.
            if(m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                m_nCassettePresetId = nCassetteId;
            }
        }

        // ----------------------------------------------------------------------------

        public void SetLabSpecPresetId(int nLabSpecId)
        {
            if(m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                m_nLabSpecPresetId = nLabSpecId;
            }
        }

        // ----------------------------------------------------------------------------

        public void SetScrollId(int nScrollId)
		{
			// Stored for every model, with no model check.
			m_nScrollId = nScrollId;
		}

        // ----------------------------------------------------------------------------

		public void SetSrPresetKeyId(int nIndexId)
		{
			// This one and the two setters after it all write m_nKeyboardId, each for a different
			// model test. SetUni3PresetKeyId also requires the UNI_3 flag on a UNI7 model.
			if(m_nModel == SlpScaleModel.SR2000)
			{
				m_nKeyboardId = nIndexId;
			}
		}

		// ----------------------------------------------------------------------------

        public void SetUni7PresetKeyId(int nIndexId)
		{
			if(m_nModel == SlpScaleModel.UNI7)
			{
				m_nKeyboardId = nIndexId;
			}
		}

		// ----------------------------------------------------------------------------

        public void SetUni3PresetKeyId(int nIndexId)
		{
			if(m_nModel == SlpScaleModel.UNI7 && m_bUNI_3)
			{
				m_nKeyboardId = nIndexId;
			}
		}

        // ----------------------------------------------------------------------------

        public void SetNet4PresetKeyId(int nIndexId)
        {
			// The Net4 setters share the same five-model list. For any other model the stored
			// value stays as it was.
			if(m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                m_nKeyboardId = nIndexId;
            }
        }
                
        // ----------------------------------------------------------------------------
		public void SetNet4SequenseNo(int nIndexId)
		{
			if(m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
			{
				m_nSequenseNo = nIndexId;
			}
		}

        // ----------------------------------------------------------------------------

        public void SetNet4ScaleErrors(SlpArrayList aScaleErrors)
        {
			if(m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                // For a listed model, the list is replaced by copies of each entry made with the
                // SlpScaleElogEntry copy constructor, so later edits to the argument list do not
                // reach this definition.
                m_aScaleErrors.Clear();
                foreach(SlpScaleElogEntry errEntry in aScaleErrors)
                {
                    m_aScaleErrors.Add(new SlpScaleElogEntry(errEntry));
                }
            }
        }

        // ----------------------------------------------------------------------------

        public int GetKeyboardId(int nMachineId)
		{
			// Machine ids past the end of the list read as 0, the same value SetKeyboardId uses to
			// fill gaps.
			if (nMachineId < m_aKeyboardIds.Count)
			{
				return (int)m_aKeyboardIds[nMachineId];
			}
			else
			{
				return 0;
			}
		}

        // ----------------------------------------------------------------------------

        public bool	IsScaleOpSupported(SlpScaleOp nScaleOp, SlpDataTableId nTableId)
		{
			// Checks against this scale's current model, using the static rules below.
			return IsScaleOpSupported(m_nModel, nScaleOp, nTableId);
		}

		// ----------------------------------------------------------------------------

        public static bool	IsScaleOpSupported(SlpScaleModel nModel, SlpScaleOp nScaleOp, SlpDataTableId nTableId) 
		{
			// A China BC4000 is checked under the AC4000XT rules from here on. Because of this,
			// the later HK China check for BC4000 does not match such a model.
			if(SlpUtils.IsChinaBc4000(nModel))
			{
				nModel = SlpScaleModel.AC4000XT;
			}

			// The rules are tried in order and the first one that decides wins. For table ids 154
			// to 164, 538 to 540 and 200, only IZ7000 with an op numbered 3 or 4, or
			// ReceiveTransToProd, is allowed.
			if((int)nTableId >= 154 && (int)nTableId <= 164
				|| (int)nTableId >= 538 && (int)nTableId <= 540
				|| (int)nTableId == 200)
			{
				// labelling items...
				if(nModel == SlpScaleModel.IZ7000 && (((int)nScaleOp >= 3 && (int)nScaleOp <= 4) || nScaleOp == SlpScaleOp.slpScaleOpReceiveTransToProd))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			// Every other non-zero table on IZ7000 is refused, except LabelFormat and Logos with
			// op 3 or 4. Table id 0 on IZ7000 goes on to the general rules.
			if((int)nTableId != 0 && nModel == SlpScaleModel.IZ7000)
			{
				if(nTableId == SlpDataTableId.LabelFormat || nTableId == SlpDataTableId.Logos)
				{
					if((int)nScaleOp >= 3 && (int)nScaleOp <= 4)
					{
						return true;
					}
				}

				return false;
			}		

			// Outside the labelling tables handled above, ReceiveTransToProd is refused for every
			// model.
			if(nScaleOp == SlpScaleOp.slpScaleOpReceiveTransToProd)
			{
				return false;
			}

			// NZ Australia label printer - can send but not receive texts
			if(nTableId == SlpDataTableId.ExtraMsg2 && SlpUtils.IsNzAust)
			{
				// With the IsZalviMex setting, these three models can send this table but cannot
				// receive or compare it. Every other model allows every operation on it.
				if(SlpUtils.IsZalviMex)
				{
					switch(nModel)
					{
						case SlpScaleModel.AC4000:
						case SlpScaleModel.AC3000:
						case SlpScaleModel.MSCU4:
							return (nScaleOp != SlpScaleOp.slpScaleOpReceive && nScaleOp != SlpScaleOp.slpScaleOpCompare);
					}
				}
				return true;
			}

			// NZ Australia label printer - no ingredients
			if(nTableId == SlpDataTableId.ExtraMsg3 && SlpUtils.IsNzAust)
			{
				return false;
			}

			// Together with the next check, only one of IndexPresets and CategoryPresets is
			// offered, depending on the IsUseCategoryKeys setting.
			if(SlpUtils.IsUseCategoryKeys && nTableId == SlpDataTableId.IndexPresets)
			{
				return false;
			}
			
			if(!SlpUtils.IsUseCategoryKeys && nTableId == SlpDataTableId.CategoryPresets)
			{
				return false;
			}

			// special rule for mince traceability - cannot send TO a scale, can only receive it...
			if(nTableId == SlpDataTableId.MinceTraceabilityData && nScaleOp == SlpScaleOp.slpScaleOpSend)
			{
				return false;
			}

			// for compare operation, only compare tables that dont have sub-tables..
			if(nScaleOp == SlpScaleOp.slpScaleOpCompare && SlpUtils.HasChildTable(nTableId))
			{
				return false;
			}

			// For Taiwan, scale configuration is refused for every op on IPEMZ.
			if(nTableId == SlpDataTableId.ScaleConfig && nModel == SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
			{
				return false;
			}

			// With IsAusAlreza and model value 0, tables 7 to 10 are allowed for every op, before
			// the per-op rules run. Other tables fall through.
			if(SlpUtils.IsAusAlreza && (int)nModel == 0)
			{
				// support all in, all out on these tables
				if((int)nTableId >= 7 && (int)nTableId <= 10)
				{
					return true;
				}
			}

			// Under either setting, tables 2 and 3 and FreeMsg1 are allowed for every op on these
			// three models. Other tables fall through to the per-op rules.
			if(SlpUtils.IsSurefire || SlpUtils.IsCyvoZa)
			{
				switch(nModel) 
				{
					case SlpScaleModel.AC4000:
					case SlpScaleModel.BC4000:
					case SlpScaleModel.WPL5000:
						if(((int)nTableId >= 2 && (int)nTableId <= 3) || nTableId == SlpDataTableId.FreeMsg1)
						{
							return true;
						}
						break;
				}
			}

			// Hong Kong China
			if(SlpUtils.IsHKChina && nModel == SlpScaleModel.BC4000)
			{
				// for HK China, support all in, all out on these tables
				if((int)nTableId >= 7 && (int)nTableId <= 9)
				{
					return true;
				}
			}

			// From here the decision depends on the op. Any op not listed below returns false at
			// the end.
			switch(nScaleOp)
			{
				case SlpScaleOp.slpScaleOpSend:
				case SlpScaleOp.slpScaleOpDelete:
				{
					// EMZ PopMsg is data link - not supported for older comms version
					if(nTableId == SlpDataTableId.PopMsg && nModel != SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
					{
						return true;
					}

					// nothing delete-able on SR2000
					if(nScaleOp == SlpScaleOp.slpScaleOpDelete && nModel == SlpScaleModel.SR2000 && nTableId == SlpDataTableId.SrPresets)
					{
						return false;
					}

					// The matrix has one row per table id and one column per model. An id outside
					// either bound counts as unsupported instead of causing an index error. A cell
					// value of 'y' means allowed.
					if((int)nTableId >= SlpGeneralSetup.aCommsOpMatrix.GetLength(0))
					{
						return false;
					}

					if((int)nModel >= SlpGeneralSetup.aCommsOpMatrix.GetLength(1))
					{
						return false;
					}

					return (SlpGeneralSetup.aCommsOpMatrix[(int)nTableId, (int)nModel] == 'y');
				}
				
				case SlpScaleOp.slpScaleOpReceive:
				case SlpScaleOp.slpScaleOpCompare:
				{
					// MSCU4 can never receive or compare, because it is not UNI7. PriceChanges can
					// be received or compared only on UNI7.
					if( nModel == SlpScaleModel.MSCU4 || nTableId == SlpDataTableId.PriceChanges)
					{
						if(nModel != SlpScaleModel.UNI7)
						{
							return false;
						}
					}

					if(nModel == SlpScaleModel.FileBasedScale && SlpUtils.IsDigiComms())	// only supported on IP BPT
					{
						return false;
					}

					// Under NzAust, AC3000 can receive and compare ExtraMsg1 and ExtraMsg2.
					// Otherwise AC3000 is limited to PLU, ExtraMsg1 and Coupon, and the matrix is
					// not consulted for it.
					if(nModel == SlpScaleModel.AC3000 && SlpUtils.IsNzAust)
					{
						if(nTableId == SlpDataTableId.ExtraMsg1 || nTableId == SlpDataTableId.ExtraMsg2)
						{
							return true;
						}
					}

					if(nModel == SlpScaleModel.AC3000)
					{
						if(nTableId == SlpDataTableId.PLU || nTableId == SlpDataTableId.ExtraMsg1 || nTableId == SlpDataTableId.Coupon)
						{
							return true;
						}
						return false;
					}

					// EMZ PopMsg is data link - not supported for older comms version
					if(nTableId == SlpDataTableId.PopMsg && nModel != SlpScaleModel.IPEMZ && SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
					{
						return true;
					}

					// SR2000 can compare only the PLU table. Receiving other tables still goes to
					// the matrix.
					if(nScaleOp == SlpScaleOp.slpScaleOpCompare && nModel == SlpScaleModel.SR2000)
					{
						if(nTableId != SlpDataTableId.PLU)
						{
							return false;
						}
					}

					// Same bounds checks and 'y' test as the send and delete case, on the same
					// matrix.
					if((int)nTableId >= SlpGeneralSetup.aCommsOpMatrix.GetLength(0))
					{
						return false;
					}

					if((int)nModel >= SlpGeneralSetup.aCommsOpMatrix.GetLength(1))
					{
						return false;
					}

					return (SlpGeneralSetup.aCommsOpMatrix[(int)nTableId, (int)nModel] == 'y');
				}
				
				case SlpScaleOp.slpScaleOpReceiveProd:
				case SlpScaleOp.slpScaleOpDeleteProd:
				{
					// record outside of presets cannot be deleted from/received on MSCU
					if(nModel == SlpScaleModel.MSCU4)
					{
						return false;
					}
				
					return true;
				}

				case SlpScaleOp.slpScaleOpPriceChange:
				case SlpScaleOp.slpScaleOpMkdPriceChange:
				{
					// Price changes are allowed for every model and table once the earlier rules
					// have passed.
					return true;
				}
				
				case SlpScaleOp.slpScaleOpReceiveNonDb:
				case SlpScaleOp.slpScaleOpSendNonDb:
				case SlpScaleOp.slpScaleOpDeleteNonDb:
				{
					// Here the table id is a non-database item number rather than a data table.
					// Item 0 is always allowed. Item 1 is refused on SR2000 and IPEMZ unless EU
					// comms is active. Item 2 is refused on AC3000, MSCU4 and IPEMZ. Any other
					// item is allowed.
					switch((int)nTableId)
					{
						case 0:
							return	true;

						case 1:
							if(!SlpUtils.IsEUComms())
							{
							if(nModel == SlpScaleModel.SR2000 || nModel == SlpScaleModel.IPEMZ)
									return false; 
							}
							return true;

						case 2:		// text type 2
							return nModel != SlpScaleModel.AC3000 && nModel != SlpScaleModel.MSCU4 && nModel != SlpScaleModel.IPEMZ;						
					}
					return true;
				}

				case SlpScaleOp.slpScaleOpReceiveTrans:
				{
					// Transaction receive is offered only on these three models.
					if(nModel == SlpScaleModel.UNI7 || nModel == SlpScaleModel.SR2000 || nModel == SlpScaleModel.IPEMZ)
					{
						return true;
					}
					return false;
				}
			}

			return false;
		}

        // ----------------------------------------------------------------------------

        public static bool	IsScaleOpSupported(SlpScaleModel nModel, ScaleReceiveID nReceiveId) 
		{
			// Maps a receive id either to a data table, which gets the full receive rules above,
			// or to a non-database item looked up in its own matrix.
			if(SlpUtils.IsChinaBc4000(nModel))
			{
				nModel = SlpScaleModel.AC4000XT;
			}

			// Receive ids 64 to 66 on SR2000 are decided by the comms setting before any lookup:
			// refused for EU comms and allowed for USA comms.
			if(SlpUtils.IsEUComms() && nModel == SlpScaleModel.SR2000 && 
				((int)nReceiveId >= 64 && (int)nReceiveId <= 66)
				)
			{
				return false;
			}

			if(SlpUtils.IsUSAComms() && nModel == SlpScaleModel.SR2000 && 
				((int)nReceiveId >= 64 && (int)nReceiveId <= 66))
			{
				return true;
			}
	
			// -1 means the receive id has no data table. This also covers ids past the end of the
			// mapping array, which then take the non-database path.
			int	nDataTableIndex = -1;
			if((int)nReceiveId < SlpScaleBackup.m_aDataTableIds.Length)
			{
				nDataTableIndex = SlpScaleBackup.m_aDataTableIds[(int)nReceiveId];
			}

			if(nDataTableIndex >= 0)
			{
				// Runs the database-table rules with op Receive, including the China BC4000 remap
				// already applied above.
				return IsScaleOpSupported(nModel, SlpScaleOp.slpScaleOpReceive, (SlpDataTableId)nDataTableIndex);
			}
			else
			{
				
				// Non-database matrix: rows are receive ids and columns are models. Out-of-range
				// indexes count as unsupported, and 'y' means allowed.
				if((int)nReceiveId >= SlpGeneralSetup.aCommsNonDbOpMatrix.GetLength(0))
				{
					return false;
				}

				if((int)nModel >= SlpGeneralSetup.aCommsNonDbOpMatrix.GetLength(1))
				{
					return false;
				}

				return (SlpGeneralSetup.aCommsNonDbOpMatrix[(int)nReceiveId, (int)nModel] == 'y');
			}
		}
	}

	/// <summary>
	/// Adds connection settings to the base definition. The host name holds either a network host
	/// or a serial port name of the form COMn.
	/// </summary>
	[Serializable]
	public class SlpStreamScaleDef : SlpScaleDef
	{
        /// <summary>
        /// Defaults to the loopback address. Setting SerialPort replaces it with a COM name.
        /// </summary>
        public string       m_sHostName = "127.0.0.1";
        public string		m_sUserName = "";
        public string		m_sPassword = "";
        public string		m_sFtpSendFolder = "";
        /// <summary>
        /// Defaults to 10000.
        /// </summary>
        public int			m_ConnectTimeout = 10000;
		public int			m_nBaudRate = 9600;
		public int			m_nPortNo;
		public int			m_nDataBits = 7;
		public int			m_nStopBits = 1;
		/// <summary>
		/// The serial settings default to 9600 baud, 7 data bits, 1 stop bit and parity "E".
		/// </summary>
		public string		m_sParity = "E";
		public bool			m_bHardwareFlow;
		public int			m_nDept = 1;
		public ScaleSpecification m_ScaleSpecification;
		
		// ----------------------------------------------------------------------------

		public SlpStreamScaleDef()
		{
		}

		// ----------------------------------------------------------------------------

		public bool IsSerial
		{
			get
			{
				return (m_sHostName.Length == 4 && m_sHostName.Substring(0, 3) == "COM" && char.IsDigit(m_sHostName,3) && m_sHostName.Substring(3, 1) != "0");
			}
		}

        // ----------------------------------------------------------------------------

        public int SerialPort
        {
            get
            {
                if (IsSerial)
                {
                    // Returns the single digit after COM, such as 3 for "COM3". It returns -1
                    // whenever IsSerial is false.
                    return Convert.ToInt32(m_sHostName.Substring(3, 1));
                }
                else
                {
                    return -1;
                }
            }

            set
            {
                // Accepts only 1 to 9, the same range IsSerial recognises, and throws for anything
                // else.
                if (1 <= value && value <= 9)
                {
                    m_sHostName = String.Format("COM{0}", value);
                }
                else
                {
                    throw new Exception("Invalid COM port number");
                }
            }
        }

        // ----------------------------------------------------------------------------

        public override void	SlpSerialize(SlpArchive ar)
		{
			// This class's fields come before the base fields in the archive. Reordering the
			// blocks or the base call would shift every later value for existing archives.
			int		nVersion = ar.CheckVersion(106);

			ar.SerializeString(ref m_sHostName);
			ar.SerializeInt32(ref m_nPortNo);
			ar.SerializeInt32(ref m_ConnectTimeout);

			if(nVersion > 100)		ar.SerializeInt32(ref m_nBaudRate);
			if(nVersion > 101)		
			{
				ar.SerializeInt32(ref m_nDataBits);
				ar.SerializeInt32(ref m_nStopBits);
				ar.SerializeString(ref m_sParity);
				ar.SerializeBoolean(ref m_bHardwareFlow);
			}
			if(nVersion > 102) 
			{
				ar.SerializeString(ref m_sUserName);
				ar.SerializeString(ref m_sPassword);
			}
			if(nVersion > 103)		ar.SerializeString(ref m_sFtpSendFolder);	
			if (nVersion > 104) 	ar.SerializeInt32(ref m_nDept);
			if (nVersion > 105) 	
			{
				// The enum goes through a local int for the by-ref call and is cast back
				// afterwards.
				int nScaleSpecification = (int)this.m_ScaleSpecification;
				ar.SerializeInt32(ref nScaleSpecification);
				this.m_ScaleSpecification = (ScaleSpecification)nScaleSpecification;
			}
			base.SlpSerialize(ar);	
		}

		// ----------------------------------------------------------------------------

		public virtual void	Copy(SlpStreamScaleDef src)
		{
			// The base Copy runs first. The assignments after it repeat some base fields and also
			// take flags that the base Copy leaves alone, such as m_bUNI_8, m_bUNI_10 and
			// m_bWM_MICRO.
			base.Copy(src);
			m_sHostName = src.m_sHostName;
			m_nPortNo = src.m_nPortNo;
			m_ConnectTimeout = src.m_ConnectTimeout;
			m_nBaudRate = src.m_nBaudRate;
			m_sUserName = src.m_sUserName;
			m_sPassword = src.m_sPassword;
			m_nScaleType = src.m_nScaleType;
			m_nScaleLinkId = src.m_nScaleLinkId;
			m_nMachineNo = src.m_nMachineNo;
			m_sFtpSendFolder = src.m_sFtpSendFolder;
			m_nDataBits = src.m_nDataBits;
			m_nStopBits = src.m_nStopBits;
			m_sParity = src.m_sParity;
			m_bHardwareFlow = src.m_bHardwareFlow;
			m_nDept = src.m_nDept;
			m_bWM_NANO = src.m_bWM_NANO;
			m_bUNI_3 = src.m_bUNI_3;
			m_bUNI_5 = src.m_bUNI_5;
            nKeyboardType = src.nKeyboardType;
            m_bUNI_8 = src.m_bUNI_8;
			m_bUNI_10 = src.m_bUNI_10;
			m_bWM_MICRO = src.m_bWM_MICRO;
			m_ScaleSpecification = src.m_ScaleSpecification;
			m_sTimeZoneId = src.m_sTimeZoneId;
		}

		// ----------------------------------------------------------------------------
	}

    [Serializable]
	public class SlpNet4ScaleDef : SlpStreamScaleDef
	{
        public SlpNet4ScaleDef()
        {

        }

		/// <summary>
		/// Sets the model and uses 55201 as the default port for every model of this kind.
		/// </summary>
		public SlpNet4ScaleDef(SlpScaleModel nScaleModel) 
		{
			m_nModel = nScaleModel;
			m_nPortNo = 55201;
		}

        // ----------------------------------------------------------------------------

        // copy ctor
		public SlpNet4ScaleDef(SlpNet4ScaleDef scaleDef)
		{
			// Overload resolution picks Copy(SlpNet4ScaleDef), which passes down through the
			// stream and base Copy overloads.
			Copy(scaleDef);
        }

        // ----------------------------------------------------------------------------

        public virtual void	Copy(SlpNet4ScaleDef src)
		{
			base.Copy(src);
        }

        // ----------------------------------------------------------------------------

        public override void SlpSerialize(SlpArchive ar)
		{
            // The call on the archive comes before the stream and base data, and reads and writes
            // must keep this order.
            int nVersion = ar.CheckVersion(100);
            
            base.SlpSerialize(ar);
		}

	}
	
	[Serializable]
	public class Slp4000ScaleDef : SlpStreamScaleDef
	{
		public Slp4000ScaleDef()
		{
		}

		/// <summary>
		/// Gives each listed model its own default port. IPEMZ and WPL5000 share one value, and any
		/// model not listed gets the default case.
		/// </summary>
		public Slp4000ScaleDef(SlpScaleModel nScaleModel) 
		{
			m_nModel = nScaleModel;
			switch(nScaleModel)
			{
				case SlpScaleModel.AC4000:
				{
					m_nPortNo = 4031;
					break;
				}
				case SlpScaleModel.IPEMZ:
				{
					m_nPortNo = 5041;
					break;
				}
				case SlpScaleModel.AC4000XT:
				{
					m_nPortNo = 50031;
					break;
				}
				case SlpScaleModel.BC4000:
				{
					m_nPortNo = 7061;
					break;
				}
				case SlpScaleModel.SR2000:
				{
					m_nPortNo = 6051;
					break;
				}
				case SlpScaleModel.UNI7:
				{
					m_nPortNo = 8071;
					break;
				}
				case SlpScaleModel.WPL5000:
				{
					m_nPortNo = 5041;
					break;
				}
				case SlpScaleModel.IZ7000:
				{
					m_nPortNo = 21;
					break;
				}
				default:
				{
					m_nPortNo = 50021;
					break;
				}
			}
		}

		// ----------------------------------------------------------------------------

		public override void SlpSerialize(SlpArchive ar)
		{
			// Same layout as the Net4 variant: this class's version call, then everything from the
			// stream class.
			int nVersion = ar.CheckVersion(100);

			base.SlpSerialize(ar);
		}
	
		// ----------------------------------------------------------------------------

		// copy ctor
		public Slp4000ScaleDef(Slp4000ScaleDef scaleDef)
		{
			// Resolves to Copy(Slp4000ScaleDef), which hands off to the stream and base copies.
			Copy(scaleDef);
		}

		// ----------------------------------------------------------------------------
		public virtual void	Copy(Slp4000ScaleDef src)
		{
			// This class adds no fields, so copying is entirely the parent classes' work.
			base.Copy(src);
		}
	}

    [Serializable]
    public class SlpIdEnqScaleDef : SlpStreamScaleDef
    {
		/// <summary>
		/// The ID/ENQ-specific fields are written after all inherited data, unlike the stream
		/// class, which writes its own fields before the base.
		/// </summary>
		public bool m_Is8bit;
		public int m_nIdEnqNo = 1;

        // ----------------------------------------------------------------------------

        public SlpIdEnqScaleDef()
        {
        }

        // ----------------------------------------------------------------------------

        public SlpIdEnqScaleDef(SlpScaleModel nScaleModel)
        {
            m_nModel = nScaleModel;
            // Uses 3001 as the default port for every model of this kind.
            m_nPortNo = 3001;
        }

        // ----------------------------------------------------------------------------

        // copy ctor
        public SlpIdEnqScaleDef(SlpIdEnqScaleDef scaleDef)
        {
            Copy(scaleDef);
        }

        // ----------------------------------------------------------------------------

        public override void SlpSerialize(SlpArchive ar)
        {
            int nVersion = ar.CheckVersion(100);

            // After the inherited data come the 8-bit flag, the ID/ENQ number and a trailing
            // boolean slot. All three must stay in this order.
            base.SlpSerialize(ar);
	        ar.SerializeBoolean(ref m_Is8bit);
			ar.SerializeInt32(ref m_nIdEnqNo);
			// Writes false and throws away whatever is read, which keeps a boolean's place in the
			// archive layout.
			bool bDummy=false; 
			ar.SerializeBoolean(ref bDummy);
        }

        // ----------------------------------------------------------------------------

        public virtual void Copy(SlpIdEnqScaleDef src)
        {
            // Copies the stream and base fields, then the two ID/ENQ fields. The archive-only
            // boolean has no field to copy.
            base.Copy(src);
			m_Is8bit = src.m_Is8bit;
			m_nIdEnqNo = src.m_nIdEnqNo;
        }
    }

	/// <summary>
	/// A named scale group with only an id and a name.
	/// </summary>
	[Serializable]
	public class SlpScaleGroupDef : ISlpSetupItem
	{
		public int m_nId;
		public string m_sName = "";

		public SlpScaleGroupDef()
		{
		}

		public void	SlpSerialize(SlpArchive ar)
		{
			// The id is written before the name, and no fields are gated on the version yet.
			int nVersion = ar.CheckVersion(100);

			ar.SerializeInt32(ref m_nId);
			ar.SerializeString(ref m_sName);
		}

		public void	Copy(SlpScaleGroupDef src)
		{
			// Both fields are copied directly.
			m_nId = src.m_nId;
			m_sName = src.m_sName;
		}
	}
}
