/*
 * Implements the PLU table's row-level behaviour, covering control and lock bit edits, activity
 * checks, per-scale-model description length probing, default values for new rows, price-zone
 * overlays, and department-based filtering by user profile. It also holds lookups that decide
 * which nutrition, ingredient, allergen, preparation and custom text record a PLU refers to.
 * OnModifyRow and OnDeleteRow queue changes in the parallel lists m_PosFileQueue and
 * m_PosFileQueueOp, and OnModifyEnd then flushes them as fixed-width lines appended to a POS file,
 * so index i in both lists must always describe the same change. SaveDelDigi and SaveMsgDigi write
 * fixed-width text records to a caller-supplied stream, building on GetDigiPluString and
 * WriteDigiDescriptionText. Most decisions read global setup through theApp.theSetup, so results
 * depend on the configured country version, scale types and settings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Drawing.Imaging;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;

using Teltavik.Slp;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
    public partial class PluTable : SlpDbTable
    {
        #region Class Methods

        //************************************************************************
        // Method:		ChangeControlFlag
        //
        // Description:	Change a bit in the control flag
        //
        // Arguments:	row			- 
        //				nIdx		- 
        //				bValue		- 
        //
        // Returns:		new control flag value
        //
        //************************************************************************
        public int ChangeControlFlag(DataRow row, PluCtrlFlagIdx nIdx,
            bool bValue)
        {
            // Read-modify-write on the CtrlFlags column. The integer overload computes the new
            // flag word, and this wrapper only loads the current value and stores the result back
            // into the row.
            int nFlag = GetNumericValue(row, (int)PluFieldId.CtrlFlags);

            nFlag = ChangeControlFlag(nFlag, nIdx, bValue);
            // The new word is written into the row before it is returned, so the caller's return
            // value and the stored column always agree.
            SetValue(row, (int)PluFieldId.CtrlFlags, nFlag);

            return nFlag;
        }

        //************************************************************************
        // Method:		ChangeLockFlag
        //
        // Description:	Change a bit in the lock flag
        //
        // Arguments:	row			- 
        //				nIdx		- 
        //				bValue		- 
        //
        // Returns:		new control flag value
        //
        //************************************************************************
        public int ChangeLockFlag(DataRow row, PluCtrlFlagIdx nIdx, bool bValue)
        {
            // Same read-modify-write as ChangeControlFlag, but on the LockFlag column. It reuses
            // the control-flag bit helper and PluCtrlFlagIdx indices, so a lock bit sits at the
            // same position as the matching control bit.
            int nFlag = GetNumericValue(row, (int)PluFieldId.LockFlag);

            nFlag = ChangeControlFlag(nFlag, nIdx, bValue);
            SetValue(row, (int)PluFieldId.LockFlag, nFlag);

            return nFlag;
        }

        //************************************************************************
        // Method:		IsActive
        //
        // Description:	test the control flags
        //
        // Arguments:	nControlFlag - control flag field value
        //
        // Returns:		true if active
        //				
        //************************************************************************
        public static bool IsActive(int nControlFlag)
        {
            // A PLU counts as active when the setup does not support the PluStatus operation at
            // all, or when the Status bit is clear. A set Status bit therefore means inactive, and
            // without PluStatus support every PLU is active whatever its flags hold.
            return !theApp.theSetup.m_GeneralSettings.IsOperationSupported(SlpOperationId.PluStatus)
                || !SlpUtils.CheckBit(nControlFlag, (int)PluCtrlFlagIdx.Status);
        }

        //************************************************************************
        // Method:		IsActive
        //
        // Description:	
        //
        // Arguments:	row - 
        //
        // Returns:		
        //
        //************************************************************************
        public override bool IsActive(DataRow row)
        {
            // A null row is reported as inactive instead of being passed on; otherwise the static
            // test runs on the row's CtrlFlags value.
            if (row == null)
                return false;

            return IsActive(GetNumericValue(row, (int)PluFieldId.CtrlFlags));
        }

        //************************************************************************
        // Method:		IsHostSupported
        //
        // Description:	test the control flags
        //
        // Arguments:		nControlFlag - control flag field value
        //
        // Returns:		true if active
        //				
        //************************************************************************
        public static bool IsHostSupported(int nControlFlag)
        {
            // True when the Host bit of the control word is set. Unlike IsActive, this ignores
            // whether the PluStatus operation is supported.
            return SlpUtils.CheckBit(nControlFlag, (int)PluCtrlFlagIdx.Host);
        }

        //************************************************************************
        // Method:		GetName
        //
        // Description:	Returns the name of the item - the first line 
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public string GetName(DataRow row)
        {
            // Name1 holds the multi-line description text. GetNextLineText, started at index 0,
            // returns only its first line, and that line serves as the item name in the POS file
            // below.
            return SlpDescTextUtils.GetNextLineText(
                    GetStringValue(row, (int)PluFieldId.Name1).ToCharArray(), 0);
        }

        //************************************************************************
        // Method:		IsTextLengthOk
        //
        // Description:	Test the description text length if it is short enough to
        //				be downloaded to the scale
        //
        // Arguments:	string			- text
        //				out nMaxLen		- max length allowed
        //
        // Returns:		true if DescText is short enough.
        //				
        //************************************************************************
        public static bool IsTextLengthOk(string sDescText, out int nMaxLen)
        {
            // bErr is filled by each description writer probe. Any probe that reports an error
            // makes the whole check fail at once, without running the remaining scale types.
            bool bErr = false;
            int nLen = 0;
            // array to hold the converted description, also for probing
            byte[] convertedText = new byte[nMaxDescLengthDB];
            // One encoding, chosen by the country version, is used for every probe except the UNI9
            // family block, which always measures in UTF-8.
            System.Text.Encoding encoding = SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion);

#region Test for 1 line AC3000
            // Each applicable scale-model block overwrites nMaxLen. On success it holds the limit
            // of the last block that ran, and on failure it holds the limit of the block that
            // rejected the text. With no matching scale type it stays 0 and the method returns
            // true.
            nMaxLen = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC3000)
                || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.MSCU4))
            {
                // When SlpUtils.IsNzAust holds, a separate AC3000 limit applies instead of
                // nMaxDescLengthAc3000. MSCU4 shares this block and its limits.
                if (SlpUtils.IsNzAust)
                    nMaxLen = nMaxDescLengthAc3000Nz;
                else
                    nMaxLen = nMaxDescLengthAc3000;
                // The converted bytes land in convertedText only as a probe. The output is
                // discarded, and only bErr decides the result.
                SlpConvert.WriteIdEnqDescription(encoding,
                                                convertedText,
                                                ref nLen,
                                                sDescText,
                                                nMaxLen,
                                                out bErr);
                if (bErr)
                    return false;
            }
#endregion

#region Test for 1 line WPL5000
            // nLen is the write offset into the shared probe buffer. It is reset before each probe
            // that writes, otherwise a probe would start after the bytes left by the previous one.
            nLen = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WPL5000))
            {
                // The WPL5000 probe uses its own writer and its own length limit.
                nMaxLen = nMaxDescLengthWpl5000;
                SlpConvert.WriteWPL5000Description(encoding,
                                                convertedText,
                                                ref nLen,
                                                sDescText,
                                                nMaxLen,
                                                out bErr);
                if (bErr)
                    return false;
            }
#endregion

#region Test for 1 line IPE MZ
            // This block measures length with helper functions instead of writing into the buffer,
            // so it needs no nLen reset. The limit is chosen first by IsWm4000 for IPEMZ, then by
            // the HongKong country version, and otherwise the nMaxDescLengthAc4000Emz limit
            // applies.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.IPEMZ))
            {
                if (SlpUtils.IsWm4000(SlpScaleModel.IPEMZ))
                {
                    // The IsWm4000 variant allows the full LongName field width, measured with
                    // EmzScaleDataLength.
                    nMaxLen = (int)PluFieldWidth.LongName;
                    if(SlpConvert.EmzScaleDataLength(encoding, sDescText) > nMaxLen)
                        return false;
                }
                else if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong) 
                {
                    // HongKong measures with GetScaleDescTextLength under the IPEMZ rules against
                    // the long EMZ limit instead of the plain EMZ data length.
                    nMaxLen = nMaxDescLongLengthEmz;
                    if (SlpConvert.GetScaleDescTextLength(encoding, sDescText, SlpScaleModel.IPEMZ) > nMaxLen)
                        return false;
                }
                else
                {
                    nMaxLen = nMaxDescLengthAc4000Emz;
                    if(SlpConvert.EmzScaleDataLength(encoding, sDescText) > nMaxLen)
                        return false;
                }
            }
#endregion

#region Test for 1 line AC4000
            nLen = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000))
            {
                // AC4000 allows the full LongName field width through the AC4000 writer.
                nMaxLen = (int)PluFieldWidth.LongName;
                SlpConvert.WriteAc4000Description(encoding,
                                                convertedText,
                                                ref nLen,
                                                sDescText,
                                                nMaxLen,
                                                out bErr);
                if (bErr)
                    return false;
            }
#endregion
            
#region Test for 1 line AC4000XT/Astra XT/BC4000 China
            nLen = 0;
            // This probe also covers BC4000 in the China country version, which is why the barcode
            // block below excludes China.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AC4000XT) ||
                theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.AstraXT) ||
                (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.China
                && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000)))
            {
                nMaxLen = nMaxDescLengthAstraXt;
                SlpConvert.WriteAstraXtDescription(encoding,
                                                    convertedText,
                                                    ref nLen,
                                                    sDescText,
                                                    nMaxLen,
                                                    out bErr);
                if (bErr)
                    return false;
            }
#endregion

#region Test for 1 line Barcode
            nLen = 0;
            // Non-China BC4000 setups choose their limit with IsLongPluBc4000Country. Most
            // countries get the LongName field width, while the countries that function excludes
            // get the shorter nMaxDescLengthAc4000Emz limit. Both branches use the AC4000 writer.
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.China
                && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))
            {
                if (IsLongPluBc4000Country()
                    && theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.BC4000))
                {
                    nMaxLen = (int)PluFieldWidth.LongName;
                    SlpConvert.WriteAc4000Description(encoding,
                                                    convertedText,
                                                    ref nLen,
                                                    sDescText,
                                                    nMaxLen,
                                                    out bErr);
                    if (bErr)
                        return false;
                }
                else
                {
                    nMaxLen = nMaxDescLengthAc4000Emz;
                    SlpConvert.WriteAc4000Description(encoding,
                                                    convertedText,
                                                    ref nLen,
                                                    sDescText,
                                                    nMaxLen,
                                                    out bErr);
                    if (bErr)
                        return false;
                }
            }
#endregion

#region Test for 1 line SR2000
            // SR2000 and UNI7 reset nLen like the other probes that write into convertedText.
            nLen = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.SR2000))
            {
                // IsSr2000CT selects the shorter EMZ limit, and other SR2000 setups allow the full
                // LongName width.
                if (SlpUtils.IsSr2000CT())  
                {
                    nMaxLen = nMaxDescLengthAc4000Emz;
                }
                else
                {
                    nMaxLen = (int)PluFieldWidth.LongName;
                }
                SlpConvert.WriteAc4000Description(encoding,
                                                convertedText,
                                                ref nLen,
                                                sDescText,
                                                nMaxLen,
                                                out bErr);
                if (bErr)
                    return false;
            }
#endregion
            
#region Test for 1 line UNI9/WMAI/UNI8
            // Five scale types share this block, but the text is measured under the UNI9, UNI8 and
            // UNI10 rules in UTF-8 and must fit nMaxDescLengthUni9 under all three. This probe
            // writes nothing into the buffer, so nLen is not reset before it.
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI9)
                || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMAI)
                || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI8)
                || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI10)
                || theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.WMMICRO))
            {
                nMaxLen = nMaxDescLengthUni9;
                if (SlpConvert.GetScaleDescTextLength(System.Text.Encoding.UTF8, sDescText, SlpScaleModel.UNI9) > nMaxLen)
                    return false;
                if (SlpConvert.GetScaleDescTextLength(System.Text.Encoding.UTF8, sDescText, SlpScaleModel.UNI8) > nMaxLen)
                    return false;
                if (SlpConvert.GetScaleDescTextLength(System.Text.Encoding.UTF8, sDescText, SlpScaleModel.UNI10) > nMaxLen)
                    return false;
            }
#endregion

#region Test for 1 line UNI7 
            nLen = 0;
            if (theApp.theSetup.m_ScaleSettings.SysTypeExist(SlpScaleModel.UNI7))
            {
                // UNI7 uses the AC4000 writer with its own nMaxDescLengthUni7 limit.
                nMaxLen = nMaxDescLengthUni7;
                SlpConvert.WriteAc4000Description(encoding,
                                                convertedText,
                                                ref nLen,
                                                sDescText,
                                                nMaxLen,
                                                out bErr);
                if (bErr)
                    return false;
            }
#endregion

            // Reached only when every configured scale type accepted the text; nMaxLen then
            // reports the last limit checked.
            return true;
        }

        /// <summary>
        /// True for every country version except SouthAmerica, Turkey and Mexico. BC4000
        /// descriptions in those three get the shorter EMZ limit in IsTextLengthOk.
        /// </summary>
        public static bool IsLongPluBc4000Country()
        {
            return (theApp.theSetup.m_GeneralSettings.m_nCountryVersion
                        != SlpCountryVersion.SouthAmerica)
                && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion
                        != SlpCountryVersion.Turkey)
                && (theApp.theSetup.m_GeneralSettings.m_nCountryVersion
                        != SlpCountryVersion.Mexico);
        }

        //************************************************************************
        // Method:		IsFoodStuffsPosEnabled
        //
        // Description:	Test if foodstuffs pos file is enabled.
        // Arguments:	sUserName	- 
        //
        // Returns:		bool - 
        //
        //************************************************************************
        public bool IsFoodStuffsPosEnabled(string sUserName)
        {
            // The POS feed must be on globally, and the user must not have the
            // sDisablePosFileOutput property equal to the exact string "true". Any other value,
            // including one that differs only in case, leaves output enabled.
            return SlpUtils.IsPosFeed && theApp.theSetup.m_UserSettings.GetUserProperty(
                                                    sUserName, sDisablePosFileOutput) != "true";
        }

        
        //************************************************************************
        // Method:		OnModifyRow
        //
        // Description:	Write to the change log
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public override void OnModifyRow(string sUserName, bool bIsBatch, long nRecNo,
            DataRow newRow, DataRow oldRow)
        {
            // Every modification goes to the customer change log first, including batch changes
            // and users without POS output. The early return below skips only the POS queue.
            theApp.theSetup.m_CustLog.WritePluUpdateLog(newRow);

            if(bIsBatch || !IsFoodStuffsPosEnabled(sUserName))
                return;

            // The row and its opcode are appended together so both lists stay index-aligned. A
            // null oldRow marks a new PLU (N), otherwise the change is C. The DataRow reference
            // itself is queued, so the POS line shows the row's values at flush time, not at this
            // call.
            m_PosFileQueue.Add(newRow);
            if (oldRow == null)
                m_PosFileQueueOp.Add("N");
            else
                m_PosFileQueueOp.Add("C");

        }

        public override void OnDeleteRow(string sUserName, bool bIsBatch, long nRecNo)
        {
            if(bIsBatch || !IsFoodStuffsPosEnabled(sUserName))
                return;

            // A delete queues only the record number, boxed as a long, because the row is gone.
            // The flush unboxes it with (Int64), so the queued item must stay a long.
            m_PosFileQueue.Add(nRecNo);
            m_PosFileQueueOp.Add("D");
        }

        public override void OnModifyEnd(string sUserName)
        {
            // Ending a modify session writes everything queued by OnModifyRow and OnDeleteRow in
            // one append.
            OutputFoodStuffsPosFile();
        }

        public void OutputFoodStuffsPosFile()
        {
			// With nothing queued no file is opened, so an empty session does not create or touch
			// the POS file.
			if(m_PosFileQueue.Count == 0)
			{
				return;
			}

            // The lock on this instance serialises flushes from this object. The queues are
            // cleared inside it only after the loop has written every entry.
            lock(this)
            {
                FileStream outStream = null;
                StreamWriter outWriter = null;
                try
                {
                    // FileMode.Append creates the file if needed and adds lines at its end, so
                    // output accumulates across flushes. FileShare.None keeps other handles out
                    // while this one is open.
                    outStream = new FileStream(theApp.theSetup.m_GeneralSettings.m_sZalviMexPosFileName,
                                                        FileMode.Append,
                                                        FileAccess.Write,
                                                        FileShare.None);
                    outWriter = new StreamWriter(outStream);

                    string sLine;
                    DataRow row;
                    int i = 0;
                    int nCount = m_PosFileQueue.Count;

                    for (i = 0; i < nCount; ++i)
                    {
                        // The opcode at index i decides how the matching queue entry is read: D
                        // holds a record number, while N and C hold a DataRow.
                        if ((string)m_PosFileQueueOp[i] == "D")
                        {
                            Int64 nPluNo = (Int64)m_PosFileQueue[i];
                            // A delete line has the record number left-aligned in 6 characters,
                            // then a fixed block of spaces, nine zeros, the letter D and trailing
                            // spaces. For example, record 42 starts with "42" followed by four
                            // spaces.
                            sLine = string.Format("{0}                              000000000D                                  ",
                                nPluNo.ToString().PadRight(6, ' '));
                            outWriter.WriteLine(sLine);
                        }
                        else
                        {
                            row = (DataRow)m_PosFileQueue[i];
                            // Rows deleted or detached since they were queued are skipped without
                            // a line, since the current values of a deleted row cannot be read.
                            if (row.RowState != DataRowState.Deleted &&
                                row.RowState != DataRowState.Detached)
                            {
                                string sName = GetName(row);
                                // The name is forced to exactly 18 characters: longer names are
                                // cut and shorter ones are padded with spaces, so later columns
                                // keep their positions.
                                if (sName.Length > 18)
                                    sName = sName.Substring(0, 18);
                                else
                                    sName = sName.PadRight(18, ' ');

                                // A change line holds the record number left-aligned in 6, the
                                // 18-character name, a space gap, the barcode zero-padded to 6,
                                // the group zero-padded to 3, then N or C. For example, record 7,
                                // barcode 123 and group 5 give "7", five spaces, the name, the
                                // gap, "000123", "005" and "N". PadLeft never truncates, so longer
                                // numbers widen the line.
                                sLine = string.Format("{0}{1}            {2}{3}{4}                                  ",
                                    GetRecordNo(row).ToString().PadRight(6, ' '),
                                    sName,
                                    GetNumericValue(row, (int)PluFieldId.BarCode).ToString().PadLeft(6, '0'),
                                    GetNumericValue(row, (int)PluFieldId.Group).ToString().PadLeft(3, '0'),
                                    m_PosFileQueueOp[i]
                                    );
                                outWriter.WriteLine(sLine);
                            }
                        }
                    }

                    // Clearing happens only after the loop finishes. If a write throws, the catch
                    // logs it and all queued entries stay for the next flush.
                    m_PosFileQueue.Clear();
                    m_PosFileQueueOp.Clear();
                }
                catch (Exception e)
                {
                    // Failures are logged and not rethrown, so OnModifyEnd returns normally even
                    // when the file cannot be written.
                    theApp.m_EventLog.LogException(e);
                }
                finally
                {
                    // Closing the writer flushes its buffered text. The stream is checked
                    // separately because the writer is still null if opening the stream failed.
                    if (outWriter != null)
                        outWriter.Close();
                    if (outStream != null)
                        outStream.Close();
                }
            }
        }

        //************************************************************************
        // Method:		GetFieldName
        //
        // Description:	Returns the field name for use in the character
        //				delimited file
        //
        // Arguments:	field - 
        //
        // Returns:		
        //
        //************************************************************************
        public override string GetFieldName(SlpDbField field)
        {
            // Prefers the name from the configured PLU field definition for this field id, and
            // falls back to the table field's own m_sName when the setup has no definition.
            SlpField fieldDef = theApp.theSetup.m_aPluFields.GetSlpField(field.m_nFieldId);

            if (fieldDef != null)
                return fieldDef.m_sName;

            return field.m_sName;
        }

        //************************************************************************
        // Method:		GetWithPriceZone
        //
        // Description:	Get a copy of the row with the zone values
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public override DataRow GetWithPriceZone(int nPriceZone,
            SlpDbServerTable  table,
            DataRow row)
        {
            // Zone 0 is the base price set and has no rows in the zone table, so the row is
            // returned unchanged.
            if (nPriceZone == 0)                     // no zone 0 in DB
                return row;

            // The first child table of the server table holds the zone values, and GetZoneRows
            // collects those for this PLU's record number.
            SlpDbServerTable zoneTable = (SlpDbServerTable)table.m_aChildTables[0];
            long nRecNo = GetRecordNo(row);
            ArrayList aZoneValues = GetZoneRows(nPriceZone, zoneTable, nRecNo);

            SlpDbField zoneField = null;
            DataRow zoneRow = null;

            // Only entries for the requested zone whose field maps to a real column (index 0 or
            // more) are applied. The first match clones the row as a detached NewRow via
            // CopyRowData, so the caller's row is never changed, and later matches overwrite
            // columns in that same clone.
            foreach (PriceZoneValue zoneValue in aZoneValues)
            {
                if (zoneValue.nZone == nPriceZone)
                {
                    zoneField = GetField(zoneValue.nFieldId);
                    if (zoneField != null && zoneField.m_nColumnIdx >= 0)
                    {
                        if (zoneRow == null)
                        {
                            zoneRow = row.Table.NewRow();
                            SlpDbServerTable.CopyRowData(zoneRow, row);
                        }
                        zoneRow[zoneField.m_nColumnIdx] = zoneValue.nValue;
                    }
                }
            }

            // With no applicable zone entry the original row comes back, so callers cannot assume
            // they received a copy.
            if (zoneRow != null)
                return zoneRow;

            return row;
        }

        //************************************************************************
        // Method:		CompareFieldValue
        //
        // Description:	Compare a field between two rows for difference, take
        //				into account any special data types
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public override bool CompareFieldValue(DataRow row1,
                                DataRow row2,
                                SlpDbField field)
        {
            // PLU numbers are compared as decimals parsed from their strings, so "0012" and "12"
            // count as equal. The result is true when the values differ. A non-numeric string
            // makes Convert.ToDecimal throw.
            if (field.m_nFieldId == (int)PluFieldId.PluNo)
            {
                string str1 = GetStringValue(row1, (int)PluFieldId.PluNo);
                string str2 = GetStringValue(row2, (int)PluFieldId.PluNo);
                return Convert.ToDecimal(str1) != Convert.ToDecimal(str2);
            }

            return base.CompareFieldValue(row1, row2, field);
        }

        //************************************************************************
        // Method:		SetDefaults
        //
        // Description:	Set default parameters when creating a new row
        //
        // Arguments:	dataRow - the row to set the values
        //				nRecNo	- row primary key
        //
        // Returns:		
        //
        //************************************************************************
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // Every configured PLU field gets a value. The record key gets nRecNo, the five
            // language-string fields get "en", Name1 gets one empty description line, and every
            // other field gets the field's configured default as a decimal.
            foreach (SlpField field in theApp.theSetup.m_aPluFields.m_aFields)
            {
                if (field.m_nId == (int)PluFieldId.RecNo)       // record key
                {
                    SetValue(dataRow, field.m_nId, (decimal)nRecNo);
                }
                else if (field.m_nId == (int)PluFieldId.EanLanguageStr
                    || field.m_nId == (int)PluFieldId.IdEnqLanguageStr
                    || field.m_nId == (int)PluFieldId.NutrLanguageStr
                    || field.m_nId == (int)PluFieldId.AllergenLanguageStr
                    || field.m_nId == (int)PluFieldId.PreLanguageStr)
                {
                    SetValue(dataRow, field.m_nId, "en");
                }
                else if (field.m_nId == (int)PluFieldId.Name1)
                {
                    // The default PLU font and the label setup's default description width are
                    // passed to AppendDescLine, so a new PLU starts with one encoded empty line
                    // carrying that font and width.
                    int nFont = SlpDescTextUtils.GetDefaultFont(SlpDataTableId.PLU, 0, -1);
                    int nLineWidth = theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth;
                    string newLine = SlpDescTextUtils.AppendDescLine("", "",
                                        nFont,
                                        null,
                                        nLineWidth);
    
                    SetValue(dataRow, field.m_nId, newLine);
                }
                else
                {
                    SetValue(dataRow, field.m_nId, (decimal)field.m_nDefaultValue);
                }
            }
        }

        private void SetDeliveryDefaults(DataRow dataRow, long nRecNo)
        {
            // Column 0 gets the key, and the fixed ids 1 through 8 are set to 0 whatever the row's
            // actual width.
            SetValue(dataRow, 0, (decimal)nRecNo);
            for (int i = 1; i < 9; ++i)
            {
                SetValue(dataRow, i, 0);
            }
        }

        private void SetWPLPriceDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, 0, (decimal)nRecNo);
            // Unlike the delivery version, zeroing runs over the full ItemArray length, so every
            // field after index 0 becomes 0.
            for (int i = 1; i < dataRow.ItemArray.Length; ++i)
            {
                SetValue(dataRow, i, 0);
            }
        }

        //************************************************************************
        // Method:		IsValidRecNo
        //
        // Description:	Overrideable function to test if the recno is allowed,
        //				negative record no is reserved for future use
        //
        // Arguments:	nRecNo	
        //
        // Returns:		
        //
        //************************************************************************
        public override bool IsValidRecNo(long nRecNo)
        {
            // Zero and negative numbers are rejected, so only positive record numbers are valid
            // PLU keys.
            return nRecNo > 0;
        }

        //************************************************************************
        // Method:		RemovedExcludedRows
        //
        // Description:	Remove rows that are not permited by the user profile
        //				AT THE SERVER END
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public override void RemoveExcludedRows(DataTable dataTable, SlpUser user)
        {
            int nDept = 0;

            // Each row is checked against the user's profile by record number and department.
            // Rejected rows are marked Deleted, and AcceptChanges then removes them, leaving only
            // permitted rows with no pending changes.
            foreach (DataRow row in dataTable.Rows)
            {
                nDept = GetNumericValue(row, (int) PluFieldId.Department);

                if (!user.IsPermittedByProfile(GetRecordNo(row), nDept))
                    row.Delete();
            }

            dataTable.AcceptChanges();
        }

        //************************************************************************
        // Method:		GetNextPermittedRecRange
        //
        // Description:	Use the user profile to find the next PLU record range
        //				actual check of the presence of the record is
        //				not done at this stage
        //
        // Arguments:	
        //
        // Returns:		
        //
        //************************************************************************
        public override void GetNextPermittedRecRange(SlpUser user,
            ref long nStartRecNo, ref long nEndRecNo)
        {
            // The user's record-number profile narrows the range first, and the department filter
            // below then trims it further.
            user.GetNextPermittedRecRange(ref nStartRecNo, ref nEndRecNo);

            GetNextPermittedDeptRecRange(user, ref nStartRecNo, ref nEndRecNo);
        }

        //************************************************************************
        // Method:		GetNextPermittedDeptRecRange
        //
        // Description:	Go through the base selection and take any ranges
        //				that appears in the user department profile
        //
        // Arguments:	user			- 
        //				nStartRecNo		- 
        //				nEndRecNo		- 
        //
        // Returns:		
        //
        //************************************************************************
        public void GetNextPermittedDeptRecRange(SlpUser user,
            ref long nStartRecNo, ref long nEndRecNo)
        {
            // An inverted range is returned as it is, without any lookups.
            if (nStartRecNo > nEndRecNo)
                return;

            int nLoop;
            int nDeptNo;
            long nRecNo;
            DataTable dataTable = null;
            DataRow row = null;
            // The search window is fixed at the incoming bounds, while nStartRecNo and nEndRecNo
            // are moved as matches are found.
            long nSearchStart = nStartRecNo;
            long nSearchEnd = nEndRecNo;

            // Only profile entries with filter type -1 are used here. For those entries,
            // m_nStartRecNo and m_nEndRecNo are department bounds, not record numbers.
            for (nLoop = 0; nLoop < user.m_aPluProfile.Count; ++nLoop)
            {
                SlpRecordRange range = (SlpRecordRange)user.m_aPluProfile[nLoop];
                if (range.m_nFilterType == -1)
                {
                    // Each record in the window is loaded with GetChildRows. Missing records and
                    // lookup errors are skipped, and only the first returned row is examined.
                    for (nRecNo = nSearchStart; nRecNo <= nSearchEnd; ++nRecNo)
                    {
                        if (GetChildRows(nRecNo, out dataTable) == SlpErrCode.OK &&
                            dataTable != null && dataTable.Rows.Count > 0)
                        {
                            row = dataTable.Rows[0];

                            nDeptNo = GetNumericValue(row, (int)PluFieldId.Department);

                            // department permitted
                            if (nDeptNo >= range.m_nStartRecNo &&
                                nDeptNo <= range.m_nEndRecNo)
                            {
                                // A record whose department falls in the range trims the window.
                                // If it is the current start, the start moves past it and scanning
                                // continues; otherwise the end is pulled back to just before it
                                // and the method returns. Example: in window 10..20, record 10
                                // matches and start becomes 11, then record 15 matches and end
                                // becomes 14, leaving 11..14. Once start reaches end, the method
                                // stops.
                                if (nStartRecNo >= nEndRecNo)
                                    return;

                                if (nRecNo == nStartRecNo)
                                {
                                    nStartRecNo = nRecNo + 1;
                                }
                                else
                                {
                                    nEndRecNo = nRecNo - 1;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The row's own value is used when there is no zone list, zone 0 is requested, or the
        /// setup does not treat nFieldId as a zone field. Otherwise the first entry for this zone
        /// and field wins, with the row value as fallback. Example: for zone 2 with an entry (zone
        /// 2, field F, 550), the result is 550 instead of the row's F.
        /// </summary>
        public override int GetNumericZoneValue(DataRow dataRow,
                                                ArrayList aZoneValues,
                                                int nFieldId,
                                                int nPriceZone)
        {
            // if single plu
            if (aZoneValues == null || nPriceZone == 0 || !theApp.theSetup.IsZoneField(nFieldId))
                return GetNumericValue(dataRow, nFieldId);

            foreach (PriceZoneValue zoneValue in aZoneValues)
            {
                if (zoneValue.nZone == nPriceZone && zoneValue.nFieldId == nFieldId)
                    return zoneValue.nValue;
            }

            return GetNumericValue(dataRow, nFieldId);
        }

        /// <summary>
        /// Mirrors GetNumericZoneValue. In the base-value cases the row is written. For zone fields
        /// only the list changes: the loop stops at the first entry matching this zone and field
        /// and assigns its nValue, or a new entry is appended.
        /// </summary>
        public override void SetZoneValue(DataRow dataRow,
                                        ArrayList aZoneValues,
                                        int nFieldId,
                                        int nPriceZone,
                                        int nValue)
        {
            // if single plu
            if (aZoneValues == null || nPriceZone == 0 || !theApp.theSetup.IsZoneField(nFieldId))
            {
                SetValue(dataRow, nFieldId, nValue);
                return;
            }

            int     i;
            int     nLength = aZoneValues.Count;
            PriceZoneValue    zoneValue;
            bool    bFound = false;

            for (i = 0; i < nLength && !bFound; ++i)
            {
                zoneValue = (PriceZoneValue)aZoneValues[i];

                if (zoneValue.nZone == nPriceZone && zoneValue.nFieldId == nFieldId)
                {
                    zoneValue.nValue = nValue;
                    bFound = true;
                }
            }

            if (!bFound)
            {
                zoneValue = new PriceZoneValue();
                // A new entry is keyed by the value in the row's RecNo column, converted to Int64.
                zoneValue.nPluNo = Convert.ToInt64(dataRow[GetFieldColumnIdx((int)PluFieldId.RecNo)]);
                zoneValue.nZone = nPriceZone;
                zoneValue.nFieldId = nFieldId;
                zoneValue.nValue = nValue;

                aZoneValues.Add(zoneValue);
            }
        }

        public int GetIngredientsValue(int nPluNo)
        {
            // Yields the PLU number as the ingredient reference when the loaded table has a row
            // for it, and 0 when the loaded table has none. The number is returned unchanged when
            // the table object or its data is unavailable, so an absent table never suppresses the
            // reference.
            if (m_IngredTable == null)
                return nPluNo;

            DataTable dataTable = m_IngredTable.GetDataTable();

            if (dataTable != null)
            {
                DataRow rowIngred = m_IngredTable.FindRow(dataTable, nPluNo);

                if (rowIngred == null)
                    return 0;
            }
            return nPluNo;
        }

        public int GetNutrValue(DataRow row, ArrayList aZoneValues, int nZone)
        {
            int nVal, nVal2;
            
            // nVal is the PLU's NutrTable control value for the zone, and nVal2 is the nutrition
            // record number to print. The result is either nVal2 or 0.
            nVal = GetNumericZoneValue(row, aZoneValues, (int)PluFieldId.NutrTable, nZone);

            SlpField pluFieldDef = theApp.theSetup.m_aPluFields.GetSlpField((int)PluFieldId.NutrTable);

            long nRecNo = GetRecordNo(row);
            // For IsNzAust or IsArgentina the PLU's own record number is the nutrition id;
            // elsewhere the NzNutriOverrideId field can point at another record.
            if (SlpUtils.IsNzAust || SlpUtils.IsArgentina)
            {
                nVal2 = (int)nRecNo;
            }
            else
            {
                nVal2 = GetNumericZoneValue(row, aZoneValues, (int)PluFieldId.NzNutriOverrideId, nZone);
            }

            // Disabled if disabled either form printer setup screen.
            if (pluFieldDef == null || !pluFieldDef.m_bIsEnabled)
                nVal = (int)NutritionCtrlFlag.Free;

            // Overwrite with USA Nutrition ScaleDB
            SlpDbServerTable tableNutrTable = m_NutrTable;

            // The USA-format nutrition table replaces m_NutrTable when the 2018 USA setting is on
            // with USA comms, or when the 2019 setting is on for the Canada country version.
            if (SlpUtils.IsUSAComms() && SlpUtils.GetSetting(SlpSettingId.EnableNutritionUSAFor2018))
            tableNutrTable = m_NutrtionUSATable;

            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada && SlpUtils.GetSetting(SlpSettingId.EnableNutritionCANADAFor2019))
                tableNutrTable = m_NutrtionUSATable;

            // A reference is produced only with nutrition enabled and a control value of Free. If
            // the chosen table is loaded and has no row under the PLU's own record number, the
            // result is 0 even when an override id is set, and a zero id falls back to the record
            // number.
            if (theApp.theSetup.IsNutritionEnabled
                && nVal == (int)NutritionCtrlFlag.Free)
            {
                // Check to see if the nutrion is associated with this PLU
                if (tableNutrTable != null)
                {
                    DataTable dataTable = tableNutrTable.GetDataTable();

                    if (dataTable != null && tableNutrTable.FindRow(dataTable, nRecNo) == null)
                        return 0;
                }

                if (nVal2 == 0)
                    nVal2 = (int)nRecNo;
            }
            else
            {
                nVal2 = 0;    // nothing to print
            }

            // Ids above the Nutrition field width are dropped. For example, an override id larger
            // than (int)PluFieldWidth.Nutrition returns 0.
            if (nVal2 > (int)PluFieldWidth.Nutrition)
            {
                nVal2 = 0;
            }

            return nVal2;
        }

        public int GetNutrTextValue(DataRow row, ArrayList aZoneValues, int nZone)
        {
            // Nutrition text references exist only for EU comms or the Finland country version,
            // and every other setup gets 0.
            if(!SlpUtils.IsEUComms() && theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Finland)
                return 0;

            int nVal, nVal2;

            nVal = GetNumericZoneValue(row, aZoneValues, (int)PluFieldId.NutrTable, nZone);

            SlpField pluFieldDef = theApp.theSetup.m_aPluFields.GetSlpField((int)PluFieldId.NutrTable);

            long nRecNo = GetRecordNo(row);
            // Same structure as GetNutrValue, but the id comes from the NutritionText field and
            // presence is checked in m_CustomTextTable under the PLU's record number.
            nVal2 = GetNumericZoneValue(row, aZoneValues, (int)PluFieldId.NutritionText, nZone);

            // Disabled if disabled either form printer setup screen.
            if (pluFieldDef == null || !pluFieldDef.m_bIsEnabled)
                nVal = (int)NutritionCtrlFlag.Free;
            
            if (theApp.theSetup.IsNutritionEnabled
                && nVal == (int)NutritionCtrlFlag.Free)
            {
                // Check to see if the nutrition text is associated with this PLU
                if (m_CustomTextTable != null)
                {
                    DataTable dataTable = m_CustomTextTable.GetDataTable();

                    if (dataTable != null && m_CustomTextTable.FindRow(dataTable, nRecNo) == null)
                        return 0;
                }

                if (nVal2 == 0)
                    nVal2 = (int)nRecNo;
            }
            else
            {
                nVal2 = 0;    // nothing to print
            }

            // Values above the NutritionText field width yield 0, as in GetNutrValue.
            if (nVal2 > (int)PluFieldWidth.NutritionText)
            {
                nVal2 = 0;
            }

            return nVal2;

        }

        public int GetPreparationValue(int nPluNo)
        {
            // Same rule as GetIngredientsValue, applied to the preparation table.
            if (m_PreparationTable == null)
                return nPluNo;

            DataTable dataTable = m_PreparationTable.GetDataTable();

            if (dataTable != null)
            {
                DataRow rowPreparation = m_PreparationTable.FindRow(dataTable, nPluNo);

                if (rowPreparation == null)
                    return 0;
            }
            return nPluNo;
        }

        public int GetAllergenValue(int nPluNo)
        {
            // Same rule as GetIngredientsValue, applied to the allergen table.
            if (m_AllergenTable == null)
                return nPluNo;

            DataTable dataTable = m_AllergenTable.GetDataTable();

            if (dataTable != null)
            {
                DataRow rowAllergen = m_AllergenTable.FindRow(dataTable, nPluNo);

                if (rowAllergen == null)
                    return 0;
            }
            return nPluNo;
        }

        public SlpErrCode SaveDelDigi(long nRecNo, int nDeptNo, Encoding encoding, FileStream outStream)
        {
            SlpErrCode err = SlpErrCode.OK;
            try
            {
                // Department numbers above 999 do not fit the 3-character columns, so they are
                // reduced with a modulus by nMaxDescLengthAc3000 before formatting.
                if (nDeptNo > 999)
                    nDeptNo = nDeptNo % nMaxDescLengthAc3000;

                // Builds a delete record from DAA, the department twice in 3 columns, 000, the
                // record number in 6 columns and a fixed tail. Spaces become zeros, the text is
                // padded to 63 characters and CRLF is added. Example: department 5 and record 123
                // give "DAA00500500000012300010000" (26 characters), then 37 more zeros.
                string sData = string.Format("DAA{0,3}{1,3}000{2,6}00010000",
                            nDeptNo, nDeptNo, nRecNo);

                sData = sData.Replace(' ', '0');
                sData = sData.PadRight(63, '0');
                sData += "\r\n";
                
                // get the bytes to send to the scale
                Byte[] data = encoding.GetBytes(sData);

                outStream.Write(data, 0, data.Length);

            }
            catch (Exception e)
            {
                // Any failure, including a write error, is logged and reported as
                // InternalSoftError. The stream is left open for the caller.
                theApp.m_EventLog.LogException(e);
                err = SlpErrCode.InternalSoftError;
            }
            return err;
        }

        public string GetDigiPluString(DataRow row)
        {
            string sData;

            // WeighFlag 1 selects the fixed-price layout using FixPrice. Any other value selects
            // the by-weight layout, which writes six zeros where the price would be.
            int nItemId = GetNumericValue(row, (int)PluFieldId.WeighFlag);

            if (nItemId == 1)   // fixed price
            {
                // Example: barcode 1234, price 250 and country 0 yield "001234000250130000" plus a
                // fifth country digit once the final replace has zero-filled the spaces.
                sData = string.Format("{0,6}{1,6}13{2,5}",
                    GetNumericValue(row, (int)PluFieldId.BarCode),
                    GetNumericValue(row, (int)PluFieldId.FixPrice),
                    GetNumericValue(row, (int)PluFieldId.CountryId));
            }
            else    // by weight
            {
                sData = string.Format("{0,6}00000013{1,5}",
                    GetNumericValue(row, (int)PluFieldId.BarCode),
                    GetNumericValue(row, (int)PluFieldId.CountryId));
            }

            // Class (2), fixed tare (3) and key code (4) follow, then seven zeros. The widths are
            // minimums, so larger values lengthen the record and shift every later column.
            sData += string.Format("{0,2}{1,3}{2,4}0000000",
                    GetNumericValue(row, (int)PluFieldId.Class),
                    GetNumericValue(row, (int)PluFieldId.FixTare),
                    GetNumericValue(row, (int)PluFieldId.KeyCode));

            sData += string.Format("{0,3}04{1,2}",
                    GetNumericValue(row, (int)PluFieldId.ScaleDepartment),
                    GetNumericValue(row, (int)PluFieldId.Graphic));

            
            // The PLU number uses the edit width of the PluNo field definition, or
            // PluFieldWidth.PluNo when there is none. Longer strings keep their rightmost digits,
            // shorter ones are zero-padded on the left, and zeros on the right fill it to 10.
            // Example: width 6 and "12345678" give "345678", then "3456780000".
            string sPluNo = GetStringValue(row, (int)PluFieldId.PluNo);
            int nPluNoFieldLen;

            SlpField pluFieldDef = theApp.theSetup.m_aPluFields.GetSlpField((int)PluFieldId.PluNo);

            if (pluFieldDef != null)
                nPluNoFieldLen = pluFieldDef.m_nEditWidth;
            else
                nPluNoFieldLen = (int)PluFieldWidth.PluNo;

            // cut the number to size to be fit for output, from the right to the left
            if (sPluNo.Length > nPluNoFieldLen)
                sPluNo = sPluNo.Substring(sPluNo.Length - nPluNoFieldLen, nPluNoFieldLen);

            sPluNo = sPluNo.PadLeft(nPluNoFieldLen, '0'); // pad the left if necessary
            sPluNo = sPluNo.PadRight(10, '0');
            sData += sPluNo;

            // SellTypeId maps to one code digit: 0, 1 and unknown values give 0, 2 gives 1, 3
            // gives 4 and 4 gives 5.
            switch(GetNumericValue(row, (int)PluFieldId.SellTypeId))
            {
                case 0:
                case 1:
                    sData += "0";
                    break;

                case 2:
                    sData += "1";
                    break;

                case 3:
                    sData += "4";
                    break;

                case 4:
                    sData += "5";
                    break;

                default:
                    sData += "0";
                    break;
            }
            sData += "0000000000\r\n";
            // The final space-to-zero replacement turns every right-aligned number above into a
            // zero-padded one, and also catches spaces inside the PLU number string.
            sData = sData.Replace(' ', '0');

            return sData;
        }

        public int WriteDigiDescriptionText(string sStart,
                                string sDescription,
                                int nLineNo,
                                string sType,
                                Encoding encoding,
                                FileStream outStream)
        {
            // Each description line becomes one record: the prefix, a 2-character line number, the
            // type code, 000, then the line text, cut to 116 characters and ended with CRLF. The
            // loop depends on GetNextLineText advancing nIdx. An empty description writes nothing
            // and returns nLineNo unchanged.
            char[] chArray = sDescription.ToCharArray();

            int  nIdx = 0;
            while(nIdx < chArray.Length)
            {
                string sLine = sStart + string.Format("{0,2}{1}000",
                                            nLineNo++, sType);

                // Zero-filling happens before the text is appended, so only the numeric header
                // changes and spaces in the description itself are kept.
                sLine = sLine.Replace(' ', '0');

                sLine += SlpDescTextUtils.GetNextLineText(chArray, ref nIdx);
                if (sLine.Length > 116)
                    sLine = sLine.Substring(0, 116);
                sLine += "\r\n";

                Byte[] data = encoding.GetBytes(sLine);

                outStream.Write(data, 0, data.Length);
            }

            // The next unused line number is returned, so several texts in one record keep a
            // continuous numbering.
            return nLineNo;
        }

        public SlpErrCode SaveMsgDigi(SlpScaleCmd cmd, DataRow row, Encoding encoding, FileStream outStream)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                int nGr, nDeptNo;
                string sTemp, sData;
                // Writes an NAA header with the PLU data string, then NAB lines numbered in one
                // sequence from 1: the name as type 0, ingredient and date message texts as type
                // 2, and nutrition text as type 1.
                long nRecNo = GetRecordNo(row);

                nDeptNo = GetNumericValue(row, (int)PluFieldId.Department);
                if (nDeptNo > 999)
                    nDeptNo = nDeptNo % nMaxDescLengthAc3000;
                // The database lookup also outputs nGr, which is not used here. Without a
                // database, only the header, PLU data and name lines are written.
                SlpDb slpDb = theApp.GetDbById(cmd.m_nDbId, out nGr);

                sTemp = string.Format("NAA{0,3}{1,3}000{2,6}00010000",
                                nDeptNo, nDeptNo, nRecNo);
                sTemp = sTemp.Replace(' ', '0');

                sData = sTemp + GetDigiPluString(row);

                // get the bytes to send to the scale
                Byte[] data = encoding.GetBytes(sData);

                outStream.Write(data, 0, data.Length);

                // The NAB prefix reuses the NAA header's department and record columns, changing
                // only the first three characters.
                sTemp = "NAB" + sTemp.Substring(3);

                // Test for the description text
                string sDesc = GetStringValue(row, (int)PluFieldId.Name1);
                int nLineNo = 1;
                nLineNo = WriteDigiDescriptionText(sTemp, sDesc, nLineNo, "0", encoding, outStream);

                if (slpDb != null)
                {
                    SlpDbServerTable msgTable;
                    DataTable dataTable;

                    //INGREDIENT
                    msgTable = slpDb.GetServerTable((int)SlpDataTableId.SCALE_INGR);
                    dataTable = msgTable.GetDataTable();
                    // Ingredient text is found by the PLU's own record number. The library rows
                    // below are found by the numbers stored in UseByLibNo and ReplaceByLibNo, and
                    // each is written only when that number is positive and its row exists.
                    DataRow row1 = msgTable.FindRow(dataTable, nRecNo);

                    if (row1 != null)
                    {
                        sDesc = msgTable.m_clientTable.GetStringValue(row1, (int)MSG_FIELDS.DESCRIPTION);
                        nLineNo = WriteDigiDescriptionText(sTemp, sDesc, nLineNo, "2", encoding, outStream);
                    }

                    // SELL BY/USE BY
                    msgTable = slpDb.GetServerTable((int)SlpDataTableId.SCALE_LABEL_LIB);
                    dataTable = msgTable.GetDataTable();

                    int nUsebyLibNo = GetNumericValue(row, (int)PluFieldId.UseByLibNo);
                    if (nUsebyLibNo > 0)
                    {
                        row1 = msgTable.FindRow(dataTable, nUsebyLibNo);
                        if (row1 != null)
                        {
                            sDesc = msgTable.m_clientTable.GetStringValue(row1, (int)MSG_FIELDS.DESCRIPTION);
                            nLineNo = WriteDigiDescriptionText(sTemp, sDesc, nLineNo, "2", encoding, outStream);
                        }
                    }

                    int nReplaceByLibNo = GetNumericValue(row, (int)PluFieldId.ReplaceByLibNo);
                    if (nReplaceByLibNo > 0)
                    {
                        row1 = msgTable.FindRow(dataTable, nReplaceByLibNo);
                        if (row1 != null)
                        {
                            sDesc = msgTable.m_clientTable.GetStringValue(row1, (int)MSG_FIELDS.DESCRIPTION);
                            nLineNo = WriteDigiDescriptionText(sTemp, sDesc, nLineNo, "2", encoding, outStream);
                        }
                    }

                    //NUTRITIONS
                    DataRow rowNutr = null;
                    // Nutrition text is looked up only when the PLU's NutrTable value is positive.
                    // msgTable then points at the nutrition server table, whose client table is
                    // cast to NutritionTable to build the text.
                    if (GetNumericValue(row, (int)PluFieldId.NutrTable) > 0)
                    {
                        msgTable = slpDb.GetServerTable((int)SlpDataTableId.SCALE_NUTR);
                        dataTable = msgTable.GetDataTable();
                        rowNutr = msgTable.FindRow(dataTable, nRecNo);
                    }

                    if (rowNutr != null)
                    {
                        NutritionTable nutrTable = (NutritionTable)msgTable.m_clientTable;
                        sDesc = nutrTable.GetNzNutrText(rowNutr);
                        nLineNo = WriteDigiDescriptionText(sTemp, sDesc, nLineNo, "1", encoding, outStream);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and reported as InternalSoftError. Lines written before the
                // failure stay in the stream.
                theApp.m_EventLog.LogException(e);
                err = SlpErrCode.InternalSoftError;
            }
            return err;
        }

        #endregion
    }
}
