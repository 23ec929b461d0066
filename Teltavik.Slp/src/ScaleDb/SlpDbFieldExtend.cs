/*
 * Field definition that extends SlpDbField with the id of the data table it belongs to, and is
 * marked serializable.
 */
using System;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpDbFieldExtend : SlpDbField
    {
        public SlpDataTableId m_nDataTableId;

        public SlpDbFieldExtend(string sName, dbType nType, int nFieldId, int nSize)
            : base(sName, nType, nFieldId, nSize)
        {
        }

        /// <summary>
        /// Takes the name, type, id and size from an existing field and tags them with a table id;
        /// m_nColumnIdx is not carried over.
        /// </summary>
        public SlpDbFieldExtend(SlpDataTableId nTableId, SlpDbField field)
            : base(field.m_sName, field.m_nType, field.m_nFieldId, field.m_nSize)
        {
            this.m_nDataTableId = nTableId;
        }

        /// <summary>
        /// Overwrites all five base members, including m_nColumnIdx, but leaves m_nDataTableId
        /// unchanged.
        /// </summary>
        public void Copy(SlpDbField srcField)
        {
            this.m_nColumnIdx = srcField.m_nColumnIdx;
            this.m_nFieldId = srcField.m_nFieldId;
            this.m_nSize = srcField.m_nSize;
            this.m_nType = srcField.m_nType;
            this.m_sName = srcField.m_sName;
        }
    }
}
