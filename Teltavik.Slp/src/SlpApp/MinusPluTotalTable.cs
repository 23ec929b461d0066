using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Minus PLU totals of the production database, one row per read date, scale and PLU.
    /// Columns follow MINUSPLUTOTAL_FIELD.
    /// </summary>
    [Serializable()]
    public class MinusPluTotalTable : SlpDbTable
    {
        public MinusPluTotalTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)MINUSPLUTOTAL_FIELD.MINUSPLUTOTAL_END; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.RECORD_NO);
            AddField("ReadDate", dbType.dbDate, (int)MINUSPLUTOTAL_FIELD.DATE);
            AddField("ScaleId", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.SCALE_ID);
            AddField("Plu_No", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.PLUNO);
            AddField("Quantity", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.QUANTITY);
            AddField("Weight", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.WEIGHT);
            AddField("Price", dbType.dbInteger, (int)MINUSPLUTOTAL_FIELD.PRICE);
        }
    }
}
