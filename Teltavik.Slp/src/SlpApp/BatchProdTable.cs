using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Batch production totals of the production database, one row per read date, scale and
    /// batch. Columns follow BATCHPROD_FIELDS.
    /// </summary>
    [Serializable()]
    public class BatchProdTable : SlpDbTable
    {
        public BatchProdTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)BATCHPROD_FIELDS.BATCHPROD_END; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)BATCHPROD_FIELDS.RECORD_NO);
            AddField("ReadDate", dbType.dbDate, (int)BATCHPROD_FIELDS.DATE);
            AddField("ScaleId", dbType.dbInteger, (int)BATCHPROD_FIELDS.SCALE_ID);
            AddField("Batch_No", dbType.dbInteger, (int)BATCHPROD_FIELDS.BATCHNO);
            AddField("Quantity", dbType.dbInteger, (int)BATCHPROD_FIELDS.QUANTITY);
            AddField("Weight", dbType.dbInteger, (int)BATCHPROD_FIELDS.WEIGHT);
            AddField("Price", dbType.dbInteger, (int)BATCHPROD_FIELDS.PRICE);
        }
    }
}
