/*
 * Holds a numbered title text for a scale model, which one routine both writes to and reads from
 * an SlpArchive, and which Copy and Clone duplicate field by field.
 */
using System;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    public class SlpFieldTitle : ISlpSetupItem
    {
        public int m_nTitleNo;
        public string m_strTitleText;
        public SlpScaleModel m_nModel;


        public SlpFieldTitle()
        {
        }

        public SlpFieldTitle(SlpFieldTitle slpValue)
        {
            Copy(slpValue);
        }

        /// <summary>
        /// Serialize a SlpFieldTitle.
        /// </summary>
        /// <param name="ar">SlpArchive</param>
        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);
            // The number, text and model must stay in this order because the same calls run in
            // both directions.
            ar.SerializeInt32(ref m_nTitleNo);
            ar.SerializeString(ref m_strTitleText);
            // The enum goes through an Int32 local because it cannot be passed as a ref Int32, and
            // the cast back applies any value read.
            Int32 nValue = (Int32)m_nModel;
            ar.SerializeInt32(ref nValue);
            m_nModel = (SlpScaleModel)nValue;
        }

        public void Copy(SlpFieldTitle fieldTitle)
        {
            this.m_nTitleNo = fieldTitle.m_nTitleNo;
            this.m_strTitleText = fieldTitle.m_strTitleText;
            this.m_nModel = fieldTitle.m_nModel;
        }

        public SlpFieldTitle Clone()
        {
            SlpFieldTitle cloneObj = new SlpFieldTitle();
            cloneObj.Copy(this);
            return cloneObj;
        }
    }
}
