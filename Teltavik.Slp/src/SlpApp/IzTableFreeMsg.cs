using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Base of the five IZ free message tables. Each row is a message number and its text; the
    /// number column carries the name of the blend column that calls it (Free1No .. Free5No), which
    /// the derived class sets in m_sCallNoColName before AddTableFields runs here.
    /// </summary>
    [Serializable]
    public class IzTableFreeMsg : SlpDbTable
    {
        public const int nMaxDescLength = 99;

        /// <summary>
        /// Header names of the IZ CSV file, one list per free message table, in column order.
        /// </summary>
        public static string[] Free1MsgFIELDSNAMELIST = new string[] { "Free1No", "Free1Desc" };
        public static string[] Free2MsgFIELDSNAMELIST = new string[] { "Free2No", "Free2Desc" };
        public static string[] Free3MsgFIELDSNAMELIST = new string[] { "Free3No", "Free3Desc" };
        public static string[] Free4MsgFIELDSNAMELIST = new string[] { "Free4No", "Free4Desc" };
        public static string[] Free5MsgFIELDSNAMELIST = new string[] { "Free5No", "Free5Desc" };

        /// <summary>
        /// Name of the number column; it is also the key name the table is registered with.
        /// </summary>
        public string m_sCallNoColName = "FreeNo";

        public IzTableFreeMsg() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                return (int)IZ_FREEMSG_FIELDS.FIELDS_END;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                return 99999999;
            }
        }

        public override void AddTableFields()
        {
            AddField(m_sCallNoColName, dbType.dbInteger, (int)IZ_FREEMSG_FIELDS.NO);
            AddField(m_sCallNoColName.Replace("No", "Desc"), dbType.dbText, (int)IZ_FREEMSG_FIELDS.DESC, nMaxDescLength);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        #region IZ scales
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            // Record numbers are written as a comma-separated list; 0 (delete all) ends it.
            ar.WriteValue(nSendRecNo.ToString());
            if (nSendRecNo != 0)
            {
                ar.WriteValue(",");
            }
            return true;
        }

        public override bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec)
        {
            // One CSV line per message, in the order of the header names.
            try
            {
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_FREEMSG_FIELDS.NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_FREEMSG_FIELDS.DESC));
                ar.WriteValue(System.Environment.NewLine);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                return false;
            }
            return true;
        }
        #endregion IZ scales
    }
}
