// Written for the build: the operator table of the IZ indicators, which the indicator screens of SlpMain and
// the IZ text import use but the first commit does not hold. Laid out like its neighbours (IzTableFreeMsg).
using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// IZ operator table, keyed by its number. Columns follow IZ_OPERATOR_FIELDS; the names are the IZ7000 header
    /// names that the transaction table uses.
    /// </summary>
    [Serializable]
    public class IzTableOperator : SlpDbTable
    {
        public const int nMaxNameLength = 99;

        public override int FieldCnt
        {
            get { return (int)IZ_OPERATOR_FIELDS.FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 99999999; }
        }

        public override void AddTableFields()
        {
            AddField("OperatorNo", dbType.dbInteger, (int)IZ_OPERATOR_FIELDS.NO);
            AddField("OperatorName", dbType.dbText, (int)IZ_OPERATOR_FIELDS.DESC, nMaxNameLength);
        }
    }
}
