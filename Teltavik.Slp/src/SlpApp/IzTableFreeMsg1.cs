/*
 * Adapts IzTableFreeMsg to the free message table whose call number column is named Free1No, the
 * same text as the Free1No column of the IZ blend table. Its header line is built from
 * Free1MsgFIELDSNAMELIST. The IZ delete and send overrides pass their arguments straight to the
 * base class and return its result.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class IzTableFreeMsg1 : IzTableFreeMsg //IZ_FREE_MSG_1
    {
        public IzTableFreeMsg1() : base()
        {
        }

        public override void AddTableFields()
        {
            // Assigned before base.AddTableFields runs, so the base call sees Free1No as the call
            // number column name.
            m_sCallNoColName = "Free1No";
            
            base.AddTableFields();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec)
        {
           
            // Names are joined with commas and closed by Environment.NewLine. Neither spec nor cmd
            // is checked, so true is returned for every specification.
            for(int i = 0; i < Free1MsgFIELDSNAMELIST.Length; i++)
            {
                if(i != 0)
                {
                    ar.WriteValue(",");
                }
                ar.WriteValue(Free1MsgFIELDSNAMELIST[i]);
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
