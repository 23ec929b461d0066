/*
 * Holds schedule settings that are saved and loaded through SlpArchive, plus the table layout for
 * cassette records. A ScheduleItem carries one schedule entry: its repeat settings, an operation
 * object such as SlpPromoMsg, retry scale ids and a PLUProd block of export settings.
 * ResetSchedTime moves m_dtExecTime to the next run for the item's repeat type. Each SlpSerialize
 * both reads and writes through the same calls, so the order of those calls is the stored layout.
 * The Copy methods build independent copies, so the source and the copy share no list, PLUProd or
 * operation object.
 */
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using System;
using System.Data;

namespace Teltavik.Slp.SlpApp 
{
	/// <summary>
	/// A schedule operation holding a message number, an end time, a status and a list of group
	/// ids.
	/// </summary>
	[Serializable] 
	public class SlpPromoMsg : ISlpScheduleOperation 
	{
		public int m_nMsgNo ;
		public SlpPromoMsgStatus m_PromoMsgStatus ;
		public DateTime m_dtEndTime ;
		public SlpArrayList m_aGroups = new SlpArrayList() ;
		
		public SlpPromoMsg()
		{
            m_dtEndTime = DateTime.Now;
		}

		public ScheduleOpType OpType
		{
			get
			{
				return ScheduleOpType.PromoMsg;
			}
		}

		/// <summary>
		/// The same call sequence serves both reading and writing, so moving a line changes the
		/// archive layout and breaks older data.
		/// </summary>
		public void SlpSerialize( SlpArchive ar )
		{
			// バージョンチェック .
			ar.CheckVersion( 100 );

			// 値の読み込み / 書き出し .
            ar.SerializeInt32(ref m_nMsgNo);
            ar.SerializeDate(ref m_dtEndTime);
			// The enum goes through an int local because the archive works on ref int; after a
			// read the cast back stores the loaded value, and after a write it leaves the field as
			// it was.
			int nPromoMsgStatus = (int)m_PromoMsgStatus;
            ar.SerializeInt32(ref nPromoMsgStatus);
			m_PromoMsgStatus = (SlpPromoMsgStatus)nPromoMsgStatus;
			m_aGroups.SlpSerialize( ar );
		}

		/// <summary>
		/// ScheduleItem.Copy creates the target with the source's runtime type, so this type test
		/// passes there; any other implementation passed in throws.
		/// </summary>
		public void Copy( ISlpScheduleOperation src )
		{
			if( src is SlpPromoMsg )
			{
				Copy( (SlpPromoMsg)src );
			}
			else
			{
				throw( new Exception( "SlpSetupImport exception : Attempted to copy a ISlpScheduleOperation object that use not a SlpPromoMsg" ) );
			}
		}
		
		public void Copy( SlpPromoMsg src )
		{
			m_nMsgNo = src.m_nMsgNo ;
			m_dtEndTime = src.m_dtEndTime ;
			m_PromoMsgStatus = src.m_PromoMsgStatus;
			// Clearing first keeps this object's old groups from mixing with the copied ones. The
			// foreach casts each element to int, so a non-int element would throw
			// InvalidCastException.
			m_aGroups.Clear();
			foreach( int t in src.m_aGroups)
			{
				m_aGroups.Add( t );
			}
		}
	}

	public class ScheduleOpDef
	{
		public ScheduleOpType m_nScheduleOpType ;
		public SlpOperationId m_nOperationId ;

		public ScheduleOpDef( ScheduleOpType ScheduleOpType, SlpOperationId OperationId )
		{
			m_nScheduleOpType = ScheduleOpType ;
			m_nOperationId = OperationId ;
		}

		/// <summary>
		/// The resource key is built from the numeric enum value; a type whose value is 3 looks up
		/// "ScheduleOpType3".
		/// </summary>
		public string DisplayName
		{
			get
			{
				return( ResourceManage.GetString( string.Format( "ScheduleOpType{0}", (int)m_nScheduleOpType ) ) );
			}
		}
	}

	[Serializable] 
	public class ScheduleItem : ISlpSetupItem 
	{
		#region Constructors

		/// <summary>
		/// A new item runs now, repeats at most hourly, and its repeat window covers the whole
		/// current day from 00:00:00 to 23:59:59.
		/// </summary>
		public ScheduleItem()
		{
			DateTime dtExecTime;
			dtExecTime = DateTime.Now ;

			m_dtExecTime = dtExecTime ;

			m_dtRepeatFrom = new DateTime(dtExecTime.Year,dtExecTime.Month,dtExecTime.Day,0,0,0);
			m_dtRepeatTo = new DateTime(dtExecTime.Year,dtExecTime.Month,dtExecTime.Day,23,59,59);

			m_tsRepeatInterval = new TimeSpan(0,1,0,0);
		}

		#endregion

		#region Public Items

		public string m_sName = "" ;
		public ScheduleItemSts m_nStatus = ScheduleItemSts.Waiting ;
		public ScheduleRepeatType m_nRepeatType = ScheduleRepeatType.OnceOnly ;
		public DateTime m_dtExecTime ;
		public TimeSpan m_tsRepeatInterval ;
		public DateTime m_dtRepeatFrom ;
		public DateTime m_dtRepeatTo ;
		public DateTime m_LastExecTime = DateTime.MinValue ;
		public SlpErrCode m_nLastResult ;
		public int m_nDbId = -1;
		public string m_sDbFileName = "" ;
		public bool m_bDeleteWhenFinished ;
		public ScheduleOpType m_nScheduleOpType;
		public ISlpScheduleOperation m_Operation; 
		public SlpArrayList m_aRetryScaleIds = new SlpArrayList() ;
		public int m_nScaleErrorCode;
		public PLUProd m_PluProd = new PLUProd();

		public void SlpSerialize( SlpArchive ar )
		{
			int nValue ;

			// CheckVersion returns the stored version. Fields added later are read only when that
			// version is high enough: retry ids and scale error code from 101, PLUProd from 102.
			// When an older archive is read, those fields keep their constructor defaults, so a
			// new field must go at the end behind a new version test.
			int nVersion = ar.CheckVersion( 102 );

			ar.SerializeString( ref m_sName );
			nValue = (int)m_nStatus ;
			ar.SerializeInt32( ref nValue );
			m_nStatus = (ScheduleItemSts)nValue ;
			nValue = (int)m_nRepeatType ;
			ar.SerializeInt32( ref nValue );
			m_nRepeatType = (ScheduleRepeatType)nValue ;
			nValue = (int)m_nLastResult;
			ar.SerializeInt32( ref nValue );
			m_nLastResult = (SlpErrCode)nValue;

			nValue = (int)m_nScheduleOpType;
			ar.SerializeInt32( ref nValue );
			m_nScheduleOpType = (ScheduleOpType)nValue;
			ar.SerializeDate( ref m_dtExecTime );
			ar.SerializeTimeSpan( ref m_tsRepeatInterval );
			ar.SerializeDate( ref m_dtRepeatFrom );
			ar.SerializeDate( ref m_dtRepeatTo );
			ar.SerializeDate( ref m_LastExecTime );

			ar.SerializeInt32( ref m_nDbId );
			ar.SerializeString( ref m_sDbFileName );
			ar.SerializeBoolean( ref m_bDeleteWhenFinished);
			ar.SerializeSchedOp(ref m_Operation);

			if (nVersion > 100)
			{
				m_aRetryScaleIds.SlpSerialize( ar );
				ar.SerializeInt32(ref m_nScaleErrorCode );
			}

			if (nVersion > 101)
			{
				m_PluProd.SlpSerialize(ar);
			}
		}
		
		/// <summary>
		/// Lists, PLUProd and the operation are rebuilt rather than shared, so a later change to
		/// src does not reach this item.
		/// </summary>
		public void Copy( ScheduleItem src )
		{
			m_sName = src.m_sName ;
			m_nStatus = src.m_nStatus ;
			m_nRepeatType = src.m_nRepeatType ;
			m_dtExecTime = src.m_dtExecTime ;
			m_tsRepeatInterval = src.m_tsRepeatInterval ;
			m_dtRepeatFrom = src.m_dtRepeatFrom ;
			m_dtRepeatTo = src.m_dtRepeatTo ;
			m_LastExecTime = src.m_LastExecTime ;
			m_nLastResult = src.m_nLastResult ;
			m_nDbId = src.m_nDbId;
			m_sDbFileName = src.m_sDbFileName;
			m_bDeleteWhenFinished = src.m_bDeleteWhenFinished;
			m_nScheduleOpType = src.m_nScheduleOpType;
			m_nScaleErrorCode = src.m_nScaleErrorCode;
			m_aRetryScaleIds.Clear();
			foreach(int t in src.m_aRetryScaleIds)
			{
				m_aRetryScaleIds.Add( t );
			}
			// Each field is copied into a new PLUProd, so the items do not share one instance.
			m_PluProd = new PLUProd();
			// GetFields returns the public fields, and every field of PLUProd is public; the
			// strings are immutable and DateTime is a value type, so copying each field gives a
			// fully separate object.
			foreach (System.Reflection.FieldInfo f in typeof(PLUProd).GetFields())
			{
				f.SetValue(m_PluProd, f.GetValue(src.m_PluProd));
			}

			NextExecTime = src.m_dtExecTime;

			if( src.m_Operation != null )
			{
				// The new operation is made through the source type's parameterless constructor
				// and then filled by that type's own Copy.
				m_Operation = (ISlpScheduleOperation)Activator.CreateInstance( src.m_Operation.GetType() );
				m_Operation.Copy( src.m_Operation );
			}
			else
			{
				m_Operation = null;
			}
		}

		/// <summary>
		/// The getter gives DateTime.MinValue for any item whose status is not Waiting, so callers
		/// never see a run time for those items. The setter writes m_dtExecTime whatever the
		/// status.
		/// </summary>
		public DateTime NextExecTime
		{
			get
			{
				if( m_nStatus != ScheduleItemSts.Waiting )
				{
					return( DateTime.MinValue );
				}

				return( m_dtExecTime );
			}

			set
			{
				m_dtExecTime = value; 
			}
		}

		public string StatusText
		{
			get
			{
				// The key is built from the numeric status; a status value of 2 looks up
				// "ScheduleStatus2".
				return( ResourceManage.GetString( string.Format( "ScheduleStatus{0}", (int)m_nStatus ) ) );
			}
		}
        /// <summary>
        /// Moves m_dtExecTime forward from the current clock according to m_nRepeatType. Repeat
        /// types without a case, such as OnceOnly, leave the time as it is.
        /// </summary>
        public void ResetSchedTime()
        {
            DateTime now = DateTime.Now;

            switch (m_nRepeatType)
            {
                case ScheduleRepeatType.Daily:
                {
                    // For this operation type the stored time moves by exactly one day when it has
                    // passed, with no loop: a run at 09:00 today seen at 10:00 becomes 09:00
                    // tomorrow.
                    if (m_nScheduleOpType == ScheduleOpType.ExportPluTotal)
                    {
                        DateTime nextTime = m_dtExecTime ;
                        if ( nextTime < now )
                        {
                            m_dtExecTime += new System.TimeSpan(1,0,0,0);
                        }
                        break ;
                    }
                    // Equal window bounds mean one run a day at the stored time of day. With a run
                    // at 07:30 and the clock at 09:00, the result is 07:30 tomorrow.
                    if (m_dtRepeatFrom == m_dtRepeatTo)
                    {
                        m_dtExecTime = new DateTime(now.Year,now.Month,now.Day,m_dtExecTime.Hour,m_dtExecTime.Minute,m_dtExecTime.Second);
                        if (m_dtExecTime.TimeOfDay < now.TimeOfDay)
                        {
                            m_dtExecTime += new System.TimeSpan(1,0,0,0);
                        }
                    }
                    else
                    {
                        // Steps through the window until the run time is no longer in the past.
                        // Example with window 08:00–18:00 and a 1 hour interval: at 10:20 a stored
                        // 09:00 today becomes 10:00 and then 11:00.
                        while (m_dtExecTime < now)
                        {
                            // A time from an earlier day first jumps to today's window start; if
                            // that start is still ahead, it is the answer.
                            if (m_dtExecTime < now.Date)
                            {
                                m_dtExecTime = new DateTime(now.Year,now.Month,now.Day,m_dtRepeatFrom.Hour,m_dtRepeatFrom.Minute,m_dtRepeatFrom.Second);
                                if (m_dtExecTime >= now)
                                {
                                    break ;
                                }
                                // A step that would go past the window end moves to the next day's
                                // window start instead. With the window above, 17:30 plus 1 hour
                                // is 18:30, which is after 18:00, so the result is 08:00 the next
                                // day.
                                if (m_dtExecTime.TimeOfDay + m_tsRepeatInterval > m_dtRepeatTo.TimeOfDay )
                                {
                                    m_dtExecTime += new System.TimeSpan(1,0,0,0);
                                    m_dtExecTime = new DateTime(m_dtExecTime.Year,m_dtExecTime.Month,m_dtExecTime.Day,m_dtRepeatFrom.Hour,m_dtRepeatFrom.Minute,m_dtRepeatFrom.Second);
                                }
                                else
                                {
                                    m_dtExecTime += m_tsRepeatInterval ;
                                }
                                continue ;
                            }

                            if (m_dtExecTime.TimeOfDay + m_tsRepeatInterval > m_dtRepeatTo.TimeOfDay )
                            {
                                m_dtExecTime += new System.TimeSpan(1,0,0,0);
                                m_dtExecTime = new DateTime(m_dtExecTime.Year,m_dtExecTime.Month,m_dtExecTime.Day,m_dtRepeatFrom.Hour,m_dtRepeatFrom.Minute,m_dtRepeatFrom.Second);
                            }
                            else
                            {
                                m_dtExecTime += m_tsRepeatInterval ;
                            }
                        }
                    }
                break ;
                }
                // Each character of m_sDayOfWeekEnd stands for a DayOfWeek, starting at Sunday as
                // 0, and 'Y' marks a run day. The string needs seven characters or the scan throws
                // IndexOutOfRangeException. If no day is 'Y', the candidate time is kept
                // unchanged.
                case ScheduleRepeatType.Weekly :
                {
                    bool bFind = false;
                    char[] charArray = m_PluProd.m_sDayOfWeekEnd.ToCharArray();

                    DateTime nextTime = DateTime.Now ;
                    DateTime nextTimeofDay = nextTime.Date + m_PluProd.m_dtRepeatTime.TimeOfDay;
                    // Only the time of day of m_dtRepeatTime is used, placed on today's date. One
                    // day is added when that time has already passed.
                    if (nextTimeofDay < nextTime)
                    {
                        nextTimeofDay += new System.TimeSpan(1, 0, 0, 0);
                    }

                    // The scan starts on the candidate's own weekday. Example: with "NYNNNNN"
                    // (Monday), a 09:00 repeat time and a Wednesday noon clock, the candidate is
                    // Thursday, day 4. The scan tests days 4, 5, 6 and 0, and finds day 1 at step
                    // 4, giving Monday 09:00.
                    int i = (int)nextTimeofDay.DayOfWeek;

                    for (int nIdx = 0; !bFind && nIdx < 7; nIdx++)
                    {
                        if (charArray[(i + nIdx) % 7] == 'Y')
                        {
                            nextTimeofDay = nextTimeofDay + new System.TimeSpan(nIdx, 0, 0, 0);
                            bFind = true;
                        }
                    }
                    m_dtExecTime = nextTimeofDay;
                    break;
                }
                // Runs on day m_nExportMonthlyDays, cut back to the month's length, at the time of
                // day of m_dtRepeatTime. Day 31 in a non-leap February gives February 28. A day
                // below 1 makes the DateTime constructor throw ArgumentOutOfRangeException.
                case ScheduleRepeatType.Monthly:
                {
                    int dayInMonth  =   m_PluProd.m_nExportMonthlyDays;
                    int nowYear     =   now.Year;
                    int nowMonth    =   now.Month;
                    int nowHour     =   m_PluProd.m_dtRepeatTime.Hour;
                    int nowMinute   =   m_PluProd.m_dtRepeatTime.Minute;
                    int nowSecond   =   m_PluProd.m_dtRepeatTime.Second;

                    int maxDays = System.DateTime.DaysInMonth(nowYear,nowMonth);
                    int execDay = Math.Min(dayInMonth,maxDays);
                    DateTime execTime = new System.DateTime(nowYear,nowMonth,execDay, nowHour,nowMinute, nowSecond);
                    // A run time that is not strictly in the future moves to next month. For
                    // example, on February 28 after the repeat time with day 31, the next run is
                    // March 31.
                    if (now > execTime || execTime <= System.DateTime.Now)
                    {
                        // Starting from the first of the month before AddMonths keeps the day
                        // valid in every month; the target day is then cut back again for the new
                        // month's length.
                        DateTime nextMonth = new System.DateTime(nowYear,nowMonth,1).AddMonths(1);
                        maxDays = System.DateTime.DaysInMonth(nextMonth.Year,nextMonth.Month);
                        execDay = Math.Min(dayInMonth,maxDays);
                        m_dtExecTime = new System.DateTime(nextMonth.Year,nextMonth.Month,execDay, nowHour,nowMinute, nowSecond);
                    }
                    else
                    {
                        m_dtExecTime = new System.DateTime(nowYear,nowMonth,execDay, nowHour,nowMinute, nowSecond);
                    }
                    break;
                }
            }
        }
		#endregion
	}

	/// <summary>
	/// Holds the scheduled operations as one archived list; OnUpdateSetup passes a setup change on
	/// through theApp.FireScheduleSetupEvent.
	/// </summary>
	[Serializable] 
	public class ScheduledOpList : ISlpSetupItem 
	{
		public SlpArrayList m_aOps = new SlpArrayList() ;
		
		public ScheduledOpList()
		{
		}

		public void SlpSerialize( SlpArchive ar )
		{
			// Version Check .
			ar.CheckVersion( 100 );

			m_aOps.SlpSerialize( ar );
		}

		public void OnUpdateSetup()
		{
			theApp.FireScheduleSetupEvent() ;
		}
	}

	/// <summary>
	/// Export settings kept inside a ScheduleItem. Most numbers start at -1 and the strings start
	/// empty. m_dtRepeatTime defaults to DateTime's zero value, so its time of day is 00:00:00.
	/// </summary>
	[Serializable]
	public class PLUProd : ISlpSetupItem
	{
        public int 		m_nPluContents = -1;
        public int 		m_nExportType = -1;
        public int 		m_nSortby = -1;
        public int 		m_nPluNumFrom = -1;
        public int 		m_nPluNumTo = -1;
        public int 		m_nDepartment = -1;
        public string 	m_sDepartment = "";
        public int 		m_nGroup = -1;
        public string 	m_sGroup = "";
        public int 		m_nScales = -1;
        public string   m_sScales = "";
        public int 		m_nScalesGroup = -1;
        public string 	m_sScalesGroup = "";
        public int 		m_nShowPluLines = -1;
        public int      m_nRepeatTypeforPluProd = -1;
        public bool     m_bAddTimeStampToName;
        public string 	m_sExportFilePath = "";
        public int      m_nExportDays = -1;
        /// <summary>
        /// One character per weekday, starting at Sunday; ResetSchedTime runs on the days marked
        /// 'Y'.
        /// </summary>
        public string   m_sDayOfWeekEnd = "NNNNNNN";
        public int      m_nExportMonthlyDays = 1;
        public DateTime m_dtRepeatTime = new DateTime();

        public PLUProd()
		{
		}

		/// <summary>
		/// There is no version check here; ScheduleItem calls this only for archives above version
		/// 101, and this call order is the layout.
		/// </summary>
		public void SlpSerialize( SlpArchive ar )
		{
            ar.SerializeInt32(ref m_nPluContents);
            ar.SerializeInt32(ref m_nExportType);
            ar.SerializeInt32(ref m_nSortby);
            ar.SerializeInt32(ref m_nPluNumFrom);
            ar.SerializeInt32(ref m_nPluNumTo);
            ar.SerializeInt32(ref m_nDepartment);
            ar.SerializeString(ref m_sDepartment);
            ar.SerializeInt32(ref m_nGroup);
            ar.SerializeString(ref m_sGroup);
            ar.SerializeInt32(ref m_nScales);
            ar.SerializeString(ref m_sScales);
            ar.SerializeInt32(ref m_nScalesGroup);
            ar.SerializeString(ref m_sScalesGroup);
            ar.SerializeInt32(ref m_nShowPluLines);
            ar.SerializeInt32(ref m_nRepeatTypeforPluProd);
            ar.SerializeBoolean(ref m_bAddTimeStampToName);
            ar.SerializeString(ref m_sExportFilePath);
            ar.SerializeInt32(ref m_nExportDays);
            ar.SerializeString(ref m_sDayOfWeekEnd);
            ar.SerializeInt32(ref m_nExportMonthlyDays);
            ar.SerializeDate(ref m_dtRepeatTime);
        }
    }
    #region CassettesTable

    /// <summary>
    /// Describes a cassette record table with 32 columns. The third AddField argument is the column
    /// index that SetDefaults uses, so index, FieldCnt and defaults must change together. MaxRecNo
    /// allows records up to 99.
    /// </summary>
    [Serializable]
	public class CassettesTable : SlpDbTable
	{
		public CassettesTable() 
		{
        }
 
		public override void AddTableFields()
		{
			AddField( "GroupNo",		dbType.dbInteger, 0 );
			AddField( "CassetteNo",		dbType.dbInteger, 1 );
			AddField( "PrinterNo",		dbType.dbInteger, 2 );
			AddField( "LabelFmtNo",		dbType.dbInteger, 3 );
			AddField( "LabelSpecNo",	dbType.dbInteger, 4 );
			AddField( "PeelMode",		dbType.dbByte,	  5 );
			AddField( "PrintMode",		dbType.dbByte,	  6 );
			AddField( "LabelType",		dbType.dbByte,	  7 );
			AddField( "StorePrintFlag",	dbType.dbByte,	  8 );
			AddField( "TitlePrintFlag",	dbType.dbByte,    9 );
			AddField( "ComNameOvflowFlag", dbType.dbByte, 10 );
			AddField( "DefPresetPageNo",dbType.dbInteger, 11 );
            AddField("LabelFmtNo2", dbType.dbInteger, 12);
            AddField("SubTotalLabelFmtNo", dbType.dbInteger, 13);
			AddField( "SalesMode",      dbType.dbInteger, 14);
			AddField( "FixPriceLFTNo",  dbType.dbInteger, 15);
			AddField( "ProductName" ,   dbType.dbInteger, 16);
			AddField( "ExtraMsg1" ,     dbType.dbInteger, 17);
			AddField( "ExtraMsg2" ,     dbType.dbInteger, 18);
			AddField( "ExtraMsg3" ,     dbType.dbInteger, 19);
			AddField( "SafeHangImg" ,   dbType.dbInteger, 20);
			AddField( "LogoImg1" ,      dbType.dbInteger, 21);
			AddField( "LogoImg2" ,      dbType.dbInteger, 22);
			AddField( "LogoImg3" ,      dbType.dbInteger, 23);
			AddField( "HeightHangImg" , dbType.dbInteger, 24);
			AddField( "HeightLogoImg1", dbType.dbInteger, 25);
			AddField( "HeightLogoImg2", dbType.dbInteger, 26);
			AddField( "HeightLogoImg3", dbType.dbInteger, 27);
			AddField( "MainGroupNo",    dbType.dbInteger, 28);
			AddField( "MainPageNo",     dbType.dbInteger, 29);
			AddField( "FuncGroupNo",    dbType.dbInteger, 30);
			AddField( "FuncPageNo",     dbType.dbInteger, 31);
		}

        public override int    FieldCnt  { get {return 32;}}

        public override long   MaxRecNo  { get {return 99; }}
        #endregion


        /// <summary>
        /// Column 0 gets the record number. The others are set by index, so the order of the calls
        /// does not matter; 10 and 11 are set in reverse order with the same result. Column 14
        /// defaults to 6. Columns 1–4 and 28–31 default to 1, and the rest default to 0.
        /// </summary>
        public override void SetDefaults( DataRow dataRow, long nRecNo )
		{
			SetValue( dataRow, 0, nRecNo );
			SetValue( dataRow, 1, 1 );					// CassetteNo
			SetValue( dataRow, 2, 1 );					// PrinterNo
			SetValue( dataRow, 3, 1 );					// LabelFmtNo
			SetValue( dataRow, 4, 1 );					// LabelSpecNo
			SetValue( dataRow, 5, 0 );					// PeelMode		
			SetValue( dataRow, 6, 0 );					// PrintMode		
			SetValue( dataRow, 7, 0 );					// LabelType		
			SetValue( dataRow, 8, 0 );					// StorePrintFlag
			SetValue( dataRow, 9, 0 );					// TitlePrintFlag
			SetValue( dataRow,11, 0 );					// DefPresetPageNo
			SetValue( dataRow,10, 0 );					// ComNameOvflowFlag
            SetValue(dataRow, 12, 0 );					// LabelFmtNo2
            SetValue(dataRow, 13, 0 );					// SubTotalLabelFmtNo
			SetValue( dataRow,14, 6 );					// SalesMode
			SetValue( dataRow,15, 0 );					// FixPriceLFTNo
			SetValue( dataRow,16, 0 );					// ProductName
			SetValue( dataRow,17, 0 );					// ExtraMsg1
			SetValue( dataRow,18, 0 );					// ExtraMsg2
			SetValue( dataRow,19, 0 );					// ExtraMsg3
			SetValue( dataRow,20, 0 );					// SafeHangImg
			SetValue( dataRow,21, 0 );					// LogoImg1
			SetValue( dataRow,22, 0 );					// LogoImg2
			SetValue( dataRow,23, 0 );					// LogoImg3
			SetValue( dataRow,24, 0 );					// HeightHangImg
			SetValue( dataRow,25, 0 );					// HeightLogoImg1
			SetValue( dataRow,26, 0 );					// HeightLogoImg2
			SetValue( dataRow,27, 0 );					// HeightLogoImg3
			SetValue( dataRow,28, 1 );					// MainGroupNo
			SetValue( dataRow,29, 1 );					// MainPageNo
			SetValue( dataRow,30, 1 );					// FuncGroupNo
			SetValue( dataRow,31, 1 );					// FuncPageNo
		}

        /// <summary>
        /// Gives back nStartRecNo unchanged; the table's rows are not examined.
        /// </summary>
        public long GetMaxRecordNo(DataTable dataTable, long nStartRecNo)
        {
            return nStartRecNo;
        }
    }
}
