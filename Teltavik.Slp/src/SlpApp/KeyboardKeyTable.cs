/*
 * Defines the 19-column keyboard key record and builds rows for it. SetDefaults seeds a row with
 * its keyboard and key numbers, blank values and white-on-black colours. GetDefaultKeyDataRows
 * lays a default keyboard's positional key lists over those defaults, and CopyRowToArray produces
 * such a list from a row in the same field order. GetStringAlignment turns the stored
 * justification into a drawing alignment.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable()]
    public class KeyboardKeyTable : SlpDbTable
    {
        public override int FieldCnt { get { return 19; } }
        public override long MaxRecNo { get { return 241L; } }

        /// <summary>
        /// The third argument is the field id that the numeric SetValue and GetNumericValue calls
        /// in this class rely on, so ids 0 to 18 must keep this order.
        /// </summary>
        public override void AddTableFields()
        {
           AddField("Keyboard_No",		dbType.dbInteger, 0);
           AddField("KeyNo",			dbType.dbShortInt,  1);
           AddField("KeyType",		    dbType.dbShortInt,  2);
           AddField("KeyData",		    dbType.dbInteger, 3);
           AddField("UseDefault",		dbType.dbByte,    4);
           AddField("SplitKey",			dbType.dbByte,  5);
           AddField("DrawSplit",		dbType.dbByte,  6);
           AddField("IsStrikeOut",		dbType.dbByte,  7);
           AddField("IsUnderline",		dbType.dbByte,  8);
           AddField("IsItalic",		    dbType.dbByte,  9);
           AddField("CharSet",			dbType.dbByte, 10);
           AddField("Justification",	dbType.dbShortInt,11);
           AddField("FontSize",		    dbType.dbShortInt,12);
           AddField("FontWeight",		dbType.dbShortInt,13);
           AddField("FaceName",		    dbType.dbText  ,14, 40);
           AddField("LinkKey",			dbType.dbByte,15);
           AddField("KeyText",		    dbType.dbText, 16, 40);
           AddField("BkgColor",		    dbType.dbInteger, 17);
           AddField("CharColor",		dbType.dbInteger, 18);
        }

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetDefaults(dataRow, 0, (int)nRecNo);
        }

        public void SetDefaults(DataRow dataRow, int nKeyboardNo, int nKeyNo)
        {
            // Apart from the two key fields, each value follows from the field type alone: an
            // empty string for text and long binary, the current time for dates, and 0 otherwise.
            foreach (SlpDbField dbField in m_aFields)
            {
                if (dbField.m_nFieldId == 0) // Keyboard_No
                    SetValue(dataRow, dbField.m_nFieldId, nKeyboardNo);
                else if (dbField.m_nFieldId == 1) // KeyNo
                    SetValue(dataRow, dbField.m_nFieldId, nKeyNo);
                else if (dbField.m_nType == dbType.dbLongBinary || dbField.m_nType == dbType.dbText)
                    SetValue(dataRow, dbField.m_nFieldId, "");
                else if (dbField.m_nType == dbType.dbDate)
                    SetValue(dataRow, dbField.m_nFieldId, DateTime.Now);
                else
                    SetValue(dataRow, dbField.m_nFieldId, 0);
            }

            // Comes after the loop so it replaces the 0 written there; stored as ints, white is
            // -1.
            SetValue(dataRow, 17, Color.White.ToArgb()); // BkgColor
            SetValue(dataRow, 18, Color.Black.ToArgb()); // CharColor
        }

        public StringAlignment GetStringAlignment(DataRow row)
        {
            KeyTextJustification just = (KeyTextJustification)
                        GetNumericValue(row, 11); // Justification
            // Any value other than Centered or Right gives Near.
            switch (just)
            {
                case KeyTextJustification.Centered:
                    return StringAlignment.Center;
                case KeyTextJustification.Right:
                    return StringAlignment.Far;
                case KeyTextJustification.Left:
                default:
                    return StringAlignment.Near;
            }
        }

        /// <summary>
        /// The list is cleared first, so an exception leaves it partly filled; the exception is
        /// logged and InternalSoftError is returned.
        /// </summary>
        public SlpErrCode CopyRowToArray(SlpArrayList aArray, DataRow dataRow)
        {
            try
            {
                aArray.Clear();
                foreach (SlpDbField dbField in m_aFields)
                {
                    if (dataRow[dbField.m_nColumnIdx] is System.DBNull)
                        aArray.Add(null);
                    else if (dataRow[dbField.m_nColumnIdx] is string)
                    {
                        aArray.Add((string)dataRow[dbField.m_nColumnIdx]);
                    }
                    else
                        aArray.Add(dataRow[dbField.m_nColumnIdx]);
                }
            }
            catch (Exception exc)
            {
                theApp.m_EventLog.LogException(exc);
                return SlpErrCode.InternalSoftError;
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Each row is made with NewRow but not added to the table. It is stored in aKeyRows at its
        /// KeyNo, so that index must already exist, and a later key with the same number replaces
        /// an earlier one.
        /// </summary>
        public void GetDefaultKeyDataRows(DataTable tableKbdKey,
            ArrayList aKeyRows, DefaultKbd kbd, int nKbdNo)
        {
            foreach (SlpArrayList aKey in kbd.m_aKbdKeys)
            {
                if (aKey == null)
                    continue;
                DataRow row = tableKbdKey.NewRow();
                SetDefaults(row, nKbdNo, 0);
                int nIndex = 0;
                foreach (SlpDbField dbField in m_aFields)
                {
                    // Values map to fields by position, in the layout CopyRowToArray produces; a
                    // short list or a null entry keeps the default, so a 4-item list sets only the
                    // first four fields.
                    if (nIndex < aKey.Count && aKey[nIndex] != null)
                    {
                        row[dbField.m_nColumnIdx] = aKey[nIndex];
                    }
                    nIndex++;
                }
                // Reapplied because the copy may have overwritten Keyboard_No; a list without a
                // KeyNo keeps the default 0 and lands in slot 0.
                SetValue(row, 0, nKbdNo); // Keyboard_No
                int nKeyNo = GetNumericValue(row, 1); // KeyNo
                aKeyRows[nKeyNo] = row;
            }
        }
    }
}
