using System;

using Teltavik.Slp.ScaleDb;
using SlpDb = Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// アレルギーExelItemsファイルで読み込んだソースをこのクラスのtableにデータを作る
    /// レコード番号１からのExelItemの列ごとのデータをフィールドに格納していく
    /// 例
    /// アレルギーType
    /// レコード                         　フィールド
    /// レコード番号1から                   ATYPE    受入 |s|4
    /// 　　　　　　                         ATYPE    学校給食 |s|8
    /// 　　　　　　　　　　　　　　　　　    ATYPE  家庭抵コレステロール |s|16
    /// </summary>
    [Serializable]
    public class AllergenItemsTable : SlpDbTable
    {
        public AllergenItemsTable() { }

        /// <summary>
        /// DBフィールド数
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                // Must equal the two AddField calls below: RecordNo at index 0 and Description at
                // index 1.
                return 2;
            }
        }
        public override long MaxRecNo
        {
            get
            {
                // Record numbers start at 1, so this allows up to 999 item lines.
                return 999;
            }
        }

        /// <summary>
        /// テーブルのフィールドを追加
        /// (レコード性)
        /// </summary>
        public override void AddTableFields()
        {
            AddField("RecordNo", SlpDb.dbType.dbInteger, 0);		//レコード番号
            // Each record holds one description line as binary data of up to 8000 bytes; text in
            // the form shown above, such as a label followed by "|s|" and a number, is kept as is.
            AddField("Description", SlpDb.dbType.dbLongBinary, 1, 8000);    //明細行文字列
        }
    }
}
