using System;

namespace Teltavik.Slp.Setup
{
    [Serializable]
    public class SlpRecordRange : ISlpSetupItem
    {
        public const int PluDeptFilter = -1;

        public int m_nFilterType;            // 0:全PLU / -1:PLU部門 / 上記以外:指定カテゴリで絞込み
        public long m_nStartRecNo;          // 開始RecNo
        public long m_nEndRecNo;            // 終了RecNo

        /// <summary>
        /// All fields stay zero, so the filter type is 0 and both record numbers are 0.
        /// </summary>
        public SlpRecordRange(
            )
        {
        }

        public SlpRecordRange(
            int nFilterType, 
            long nStartRecNo, 
            long nEndRecNo
            )
        {
            m_nFilterType = nFilterType;
            m_nStartRecNo = nStartRecNo;
            m_nEndRecNo = nEndRecNo;
        }

        /// <summary>
        /// Delegates to Copy, so a null source throws NullReferenceException.
        /// </summary>
        public SlpRecordRange(
            SlpRecordRange src
            )
        {
            Copy(src);
        }

        public void SlpSerialize(
            SlpArchive ar
            )
        {
            // The version check runs before any field, so it comes first in the archive.
            ar.CheckVersion(100);

            // The archive layout is this order: a 32-bit filter type, then two 64-bit record
            // numbers. Reordering or resizing these calls breaks existing data.
            ar.SerializeInt32(ref m_nFilterType);
            ar.SerializeInt64(ref m_nStartRecNo);
            ar.SerializeInt64(ref m_nEndRecNo);
        }

        public void Copy(
            SlpRecordRange src
            )
        {      
            // Copies all three fields, making this instance identical to the source.
            m_nFilterType = src.m_nFilterType;
            m_nStartRecNo = src.m_nStartRecNo;
            m_nEndRecNo = src.m_nEndRecNo;
        }
    }
}
