/*
 * Describes the column layout of a serializable scheme text table that derives from SlpDbTable:
 * AddTableFields registers each column by name, type and position, FieldCnt reports how many there
 * are, and MaxRecNo caps record numbers at nMaxUnitNo.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
    [Serializable()]
    public class SchemeTextTable:SlpDbTable
    {
        //---------------------------------------------------------------------
        //Ｆｉｅｌｄ定義  

        public const int nMaxUnitNo = 99999;   

        //---------------------------------------------------------------------
        //プロパティ定義


        public override Int32 FieldCnt
        {
            // Must equal the number of AddField calls, whose positions run 0 through 16, so adding
            // a column means raising this count too.
            get { return 17; }
        }

        public override long MaxRecNo
        {
            get { return SchemeTextTable.nMaxUnitNo; }
        }

        //---------------------------------------------------------------------
        //生成      
        public SchemeTextTable()
        {
        }

        /// <summary>
        /// Each column gets a consecutive position starting at 0, and the positions must stay
        /// unique and gap-free to match FieldCnt.
        /// </summary>
        public override void AddTableFields()
        {
            this.AddField("Scheme_No", dbType.dbInteger, 0);	//合成方法№
            this.AddField("TextNo", dbType.dbInteger, 1);		//テキスト欄番
            // Text columns also take a length: 40 here and for ExtraDataText, 32 for AICode.
            this.AddField("TitleText", dbType.dbText, 2, 40);	//タイトル
            this.AddField("StartPos", dbType.dbInteger, 3);		//開始位置
            this.AddField("StopPos", dbType.dbInteger, 4);		//終了位置
            this.AddField("AICode", dbType.dbText, 5, 32);		//ＡＩ
            // The flag columns at positions 6, 13, 14 and 15 are stored as bytes.
            this.AddField("VariableFlag", dbType.dbByte, 6);	//固定／可変フラグ
            this.AddField("MaxDigit", dbType.dbInteger, 7);		//最大桁数
            this.AddField("DataType", dbType.dbInteger, 8);		//項目
            this.AddField("RefDigit", dbType.dbInteger, 9);		//参照桁数
            this.AddField("MaxNum", dbType.dbInteger, 10);		//最大値
            this.AddField("AttributeID", dbType.dbInteger, 11);	//属性ＩＤ
            this.AddField("ExtraDataText", dbType.dbText, 12, 40);	//追加データ１
            this.AddField("MandatoryFlag", dbType.dbByte, 13);	//必須／任意フラグ
            this.AddField("ConditionalFlag", dbType.dbByte, 14);	//条件付／未条件付フラグ
            this.AddField("CRFlag", dbType.dbByte, 15);			//アプリケーション規格／プリンタメーカ規格フラグ
            this.AddField("CharaCount", dbType.dbInteger, 16);	//基数
        }
    }
}
