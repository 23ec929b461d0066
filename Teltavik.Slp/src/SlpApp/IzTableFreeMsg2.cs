/*
 * Adapts IzTableFreeMsg to the free message table whose call number column is named Free2No,
 * matching the Free2No column text in the IZ blend table. Its header line comes from
 * Free2MsgFIELDSNAMELIST. The IZ delete and send overrides forward every argument to the base
 * class unchanged and return whatever it returns.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class IzTableFreeMsg2 : IzTableFreeMsg //IZ_FREE_MSG_2
    {
        public IzTableFreeMsg2() : base()
        {
        }

        public override void AddTableFields()
        {
            // Set before base.AddTableFields is called, so the base call runs with Free2No as the
            // call number column name.
            m_sCallNoColName = "Free2No";
            
            base.AddTableFields();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec)
        {
           
            // Writes the names comma-separated, then Environment.NewLine. No check on spec or cmd
            // is made, so every call returns true.
            for(int i = 0; i < Free2MsgFIELDSNAMELIST.Length; i++)
            {
                if(i != 0)
                {
                    ar.WriteValue(",");
                }
                ar.WriteValue(Free2MsgFIELDSNAMELIST[i]);
            }

            ar.WriteValue( System.Environment.NewLine ); 
            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        #region IZ scales
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            return base.GetScaleDeleteDataIz(ar, nSendRecNo, spec);
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, long nRecNo, ScaleSpecification spec)
        {
            return base.GetScaleSendDataIz(ar, row, nRecNo, spec);
        }
        #endregion IZ scales
    }
}
