// Written for the build: the tare table of the IZ indicators, which the indicator screens of SlpMain and
// the IZ text import use but the first commit does not hold. Laid out like its neighbours (IzTableFreeMsg).
using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// IZ tare table, keyed by its number. Columns follow IZ_TARE_FIELDS; the names are the IZ7000 header
    /// names that the transaction table uses.
    /// </summary>
    [Serializable]
    public class IzTableTare : SlpDbTable
    {
        public const int nMaxNameLength = 99;

        public override int FieldCnt
        {
            get { return (int)IZ_TARE_FIELDS.FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 99999999; }
        }

        public override void AddTableFields()
        {
            AddField("TareNo", dbType.dbInteger, (int)IZ_TARE_FIELDS.NO);
            AddField("Tare", dbType.dbDecimal, (int)IZ_TARE_FIELDS.WEIGHT);
            AddField("TareSymbol", dbType.dbText, (int)IZ_TARE_FIELDS.WEIGHTSYMBOL, 1);
            AddField("TareName", dbType.dbText, (int)IZ_TARE_FIELDS.DESC, nMaxNameLength);
        }
    }
}
