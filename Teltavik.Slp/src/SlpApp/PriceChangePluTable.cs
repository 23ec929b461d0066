/*
 * Declares the nine columns, ids 0 to 8, of the per-PLU line rows of a price-change batch.
 * PriceChangeTable.DoPriceChange reads PluNo, PriceZone, Price and SalesMode from each line.
 * Before a temporary change it stores the PLU's prior price and sales mode in OldPrice and
 * OldSalesMode, and it uses those values later to revert.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;

namespace Teltavik.Slp.SlpApp {
    [Serializable]
    public class PriceChangePluTable : SlpDbTable {
        public PriceChangePluTable() : base() { }

        #region Override

        public override int FieldCnt {
            get {
                return 9;
            }
        }

        public override Int64 MaxRecNo {
            get {
                return 99999999;
            }
        }

        public override void AddTableFields() {
            AddField("PriceChangeNo", dbType.dbInteger, 0);
            AddField("PluNo", dbType.dbInteger, 1);
            AddField("PriceZone", dbType.dbInteger, 2);
            AddField("Price", dbType.dbInteger, 3);
            AddField("SalesMode", dbType.dbShortInt, 4);
            AddField("OldPrice", dbType.dbInteger, 5);
            AddField("OldSalesMode", dbType.dbInteger, 6);
            AddField("MrkdownFlag", dbType.dbInteger, 7);
            AddField("MrkdownAmount", dbType.dbInteger, 8);
        }
        #endregion
    }
}
