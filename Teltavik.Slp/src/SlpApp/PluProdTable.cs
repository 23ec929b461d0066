using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// PLU production totals of the production database, one row per read date, scale and PLU.
    /// Columns follow PLUPROD_FIELDS. A client fills the values through the setters and hands the
    /// table to the server, which adds a row (prodDateDeal) or updates the existing one
    /// (ProdDateExistDeal).
    /// </summary>
    [Serializable()]
    public class PluProdTable : SlpDbTable
    {
        private int nRecNo;
        private DateTime datetime;
        private int nPluNo;
        private int nScaleId;
        private int nPrice;
        private int nWeight;
        private int nQty;

        public PluProdTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)PLUPROD_FIELDS.PLUPROD_END; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)PLUPROD_FIELDS.RECORD_NO);
            AddField("ReadDate", dbType.dbDate, (int)PLUPROD_FIELDS.DATE);
            AddField("ScaleId", dbType.dbInteger, (int)PLUPROD_FIELDS.SCALE_ID);
            AddField("Plu_No", dbType.dbInteger, (int)PLUPROD_FIELDS.PLUNO);
            AddField("Quantity", dbType.dbInteger, (int)PLUPROD_FIELDS.QUANTITY);
            AddField("Weight", dbType.dbInteger, (int)PLUPROD_FIELDS.WEIGHT);
            AddField("Price", dbType.dbInteger, (int)PLUPROD_FIELDS.PRICE);
            AddField("TargetWeight", dbType.dbInteger, (int)PLUPROD_FIELDS.TARGETWEIGHT);
            AddField("UpperWeight", dbType.dbInteger, (int)PLUPROD_FIELDS.UPPERWEIGHT);
            AddField("T1Weight", dbType.dbInteger, (int)PLUPROD_FIELDS.T1WEIGHT);
            AddField("T2Weight", dbType.dbInteger, (int)PLUPROD_FIELDS.T2WEIGHT);
            AddField("WarningWeight", dbType.dbInteger, (int)PLUPROD_FIELDS.WARNINGWEIGHT);
            AddField("QuantityBet", dbType.dbInteger, (int)PLUPROD_FIELDS.QUANTITYBETT1ANDT2);
            AddField("RatioBet", dbType.dbInteger, (int)PLUPROD_FIELDS.RATIOBETT1ANDT2);
            AddField("AverageWeight", dbType.dbInteger, (int)PLUPROD_FIELDS.AVERAGEWEIGHT);
            AddField("StandardDeviation", dbType.dbInteger, (int)PLUPROD_FIELDS.STANDARDDEVIATION);
            AddField("Quantity_Sales", dbType.dbInteger, (int)PLUPROD_FIELDS.QUANTITY_SALES);
            AddField("Weight_Sales", dbType.dbInteger, (int)PLUPROD_FIELDS.WEIGHT_SALES);
            AddField("Price_Sales", dbType.dbInteger, (int)PLUPROD_FIELDS.PRICE_SALES);
        }

        public int RECNO
        {
            set { this.nRecNo = value; }
        }

        public DateTime DATETIME
        {
            set { this.datetime = value; }
        }

        public int PLUNO
        {
            set { this.nPluNo = value; }
        }

        public int SCALEID
        {
            set { this.nScaleId = value; }
        }

        public int PRICE
        {
            set { this.nPrice = value; }
        }

        public int WEIGHT
        {
            set { this.nWeight = value; }
        }

        public int QUANTITY
        {
            set { this.nQty = value; }
        }

        /// <summary>
        /// Updates the totals of the first row for this PLU, read date and scale.
        /// </summary>
        public void ProdDateExistDeal(ref DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;

                if ((Convert.ToInt32(row[(int)PLUPROD_FIELDS.PLUNO]) == nPluNo)
                    && (Convert.ToDateTime(row[(int)PLUPROD_FIELDS.DATE]) == datetime)
                    && (Convert.ToInt32(row[(int)PLUPROD_FIELDS.SCALE_ID]) == nScaleId))
                {
                    row[(int)PLUPROD_FIELDS.QUANTITY] = this.nQty;
                    row[(int)PLUPROD_FIELDS.WEIGHT] = this.nWeight;
                    row[(int)PLUPROD_FIELDS.PRICE] = this.nPrice;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds a row with the values set on this table; the other columns get their defaults.
        /// </summary>
        public void prodDateDeal(ref DataTable dt)
        {
            DataRow row = dt.NewRow();
            SetDefaults(row, (long)this.nRecNo);

            row[(int)PLUPROD_FIELDS.RECORD_NO] = this.nRecNo;
            row[(int)PLUPROD_FIELDS.DATE] = this.datetime;
            row[(int)PLUPROD_FIELDS.SCALE_ID] = this.nScaleId;
            row[(int)PLUPROD_FIELDS.PLUNO] = this.nPluNo;
            row[(int)PLUPROD_FIELDS.QUANTITY] = this.nQty;
            row[(int)PLUPROD_FIELDS.WEIGHT] = this.nWeight;
            row[(int)PLUPROD_FIELDS.PRICE] = this.nPrice;
            dt.Rows.Add(row);
        }
    }
}
