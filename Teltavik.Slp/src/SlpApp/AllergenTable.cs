/*
 * AllergenTable defines a table of 27 fields, an integer ID followed by one-byte flags for
 * allergen text decoration, messages and nutrition display, and reads only its first row.
 * IsDecorationDB looks up a master table ID in AllergenStatusConvert.m_UseMasterData and reports
 * whether the flag mapped to that ID equals 1. GetAllergenDecorationStr walks
 * AllergenStatusConvert.m_DecorationConv, skips attributes the scale's font settings do not
 * permit, and turns each set flag into a scale font attribute string, reporting the capital flag
 * on its own. Both methods read the row through Get, and SetDefaults gives a new row its starting
 * values.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System.Collections.Generic;
using SlpDb = Teltavik.Slp.ScaleDb;


namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    ///  アレルギーDBクラス
    /// </summary>
    [Serializable]
    public class AllergenTable : SlpDbTable
    {
        public AllergenTable() { }

        /// <summary>
        /// DBフィールド数
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                // This count matches the 27 AddField calls below (indexes 0 to 26) and the loop
                // bound in SetDefaults, so a field added there must be counted here too.
                return 27;
            }
        }
        public override long MaxRecNo
        {
            get
            {
                return 999;
            }
        }

        /// <summary>
        /// テーブルのフィールドを追加
        /// </summary>
        public override void AddTableFields()
        {
            // The methods below index the row by casting ALLERGENSTATUS_FIELDS values to int, so
            // these positions must stay in step with that enum.
            AddField("Table_Id", SlpDb.dbType.dbInteger, 0);		//テーブルID
            AddField("Bold", SlpDb.dbType.dbByte, 1);           //太字
            AddField("Italic", SlpDb.dbType.dbByte, 2);         //斜体
            AddField("Underline", SlpDb.dbType.dbByte, 3);      //下線
            AddField("Reverse", SlpDb.dbType.dbByte, 4);        //反転
            AddField("Box", SlpDb.dbType.dbByte, 5);            //BOX反転
            AddField("Capital", SlpDb.dbType.dbByte, 6);        //大文字
            AddField("Plu", SlpDb.dbType.dbByte, 7);            //PLU
            AddField("ExMsg1", SlpDb.dbType.dbByte, 8);          //拡張メッセージ１
            AddField("ExMsg2", SlpDb.dbType.dbByte, 9);          //拡張メッセージ２
            AddField("ExMsg3", SlpDb.dbType.dbByte, 10);           //拡張メッセージ３
            AddField("FreeMsg1", SlpDb.dbType.dbByte, 11);           //フリーメッセージ１
            AddField("FreeMsg2", SlpDb.dbType.dbByte, 12);           //フリーメッセージ２
            AddField("FreeMsg3", SlpDb.dbType.dbByte, 13);           //フリーメッセージ３
            AddField("FreeMsg4", SlpDb.dbType.dbByte, 14);           //フリーメッセージ４
            AddField("FreeMsg5", SlpDb.dbType.dbByte, 15);           //フリーメッセージ５
            AddField("FreeMsg6", SlpDb.dbType.dbByte, 16);           //フリーメッセージ６
            AddField("FreeMsg7", SlpDb.dbType.dbByte, 17);          //フリーメッセージ７
            AddField("FreeMsg8", SlpDb.dbType.dbByte, 18);          //フリーメッセージ８
            AddField("FreeMsg9", SlpDb.dbType.dbByte, 19);         //フリーメッセージ９
            AddField("FreeMsg10", SlpDb.dbType.dbByte, 20);          //フリーメッセージ１０
            AddField("FreeMsg11", SlpDb.dbType.dbByte, 21);          //フリーメッセージ１１
            AddField("FreeMsg12", SlpDb.dbType.dbByte, 22);          //フリーメッセージ１２
            AddField("FreeMsg13", SlpDb.dbType.dbByte, 23);          //フリーメッセージ１３
            AddField("FreeMsg14", SlpDb.dbType.dbByte, 24);          //フリーメッセージ１４
            AddField("FreeMsg15", SlpDb.dbType.dbByte, 25);          //フリーメッセージ１５
            AddField("Nutrition", SlpDb.dbType.dbByte, 26);          //栄養成分項目表示
        }


        /// <summary>
        /// DBの各フィールドの初期値
        /// </summary>
        /// <param name="row"></param>
        public void  SetDefaults(DataRow row)
        {
            // Table_Id starts at 1 and every flag from index 1 to 26 starts at 0, so a fresh row
            // has no decoration, message or nutrition display turned on.
            SetValue(row, 0, 1);
            for (int Idx = 1; Idx < 27; Idx++)
            {
                SetValue(row, Idx, 0);
            }
        }

        /// <summary>
        /// テーブルが装飾用のものか対象のMasterDBから判定する
        /// </summary>
        /// <param name="nCheckTableId"></param>
        /// <param name="bIsDecoDB"></param>
        /// <returns></returns>
        public SlpErrCode IsDecorationDB(SlpDataTableId nCheckTableId, out  bool bIsDecoDB)
        {
            // 初期化
            SlpErrCode retSts = SlpErrCode.OK;
            // A table ID not listed in m_UseMasterData returns OK with false, without reading this
            // table at all.
            bIsDecoDB = false;

            // マスターDBの判定
            if (!AllergenStatusConvert.m_UseMasterData.ContainsKey(nCheckTableId))
            {
                // 装飾記録は持たないテーブル
                return retSts;
            }

            DataTable dataTable;
            // The status from Get is passed back even when the table then turns out missing or
            // empty, so a caller can receive a failure code together with false.
            retSts = Get(out dataTable);

            // データ不正チェック
            if ((dataTable == null) || (dataTable.Rows.Count <= 0))
            {
                bIsDecoDB = false;
                return retSts;
            }

            //フィールド情報の取得
            DataRow dataRow = dataTable.Rows[0];

            ALLERGENSTATUS_FIELDS eField = AllergenStatusConvert.m_UseMasterData[nCheckTableId];
            // Only a stored byte of exactly 1 gives true; 0 or any other value gives false.
            bIsDecoDB = Convert.ToByte(dataTable.Rows[0][(int)eField]) == 1 ? true : false;

            return retSts;
        }


        /// <summary>
        /// 装飾記録をONになっているスケール独自の文字列に変換する
        ///  有効になっているフィールド名の配列を取得する
        /// </summary>
        /// <param name="sDecorations">装飾記録の文字列の配列</param>
        ///  <param name="bCapital">Capital(大文字)は他の装飾記録と分けるため、専用の引数で処理する</param>
        /// <returns></returns>
        public SlpErrCode GetAllergenDecorationStr(out string[] sDecorations, out bool bCapital)
        {
            // 初期化
            SlpErrCode retSts = SlpErrCode.OK;
            bCapital = false;

            DataTable dataTable;
            retSts = Get(out dataTable);

            // Only the first row is read, so the table holds one settings record; a missing or
            // empty table yields no decorations, as in IsDecorationDB.
            if ((dataTable == null) || (dataTable.Rows.Count <= 0))
            {
                sDecorations = new string[0];
                return retSts;
            }
            DataRow dataRow = dataTable.Rows[0];

            List<string> strList = new List<string>();

            // The order of the returned strings follows the enumeration order of
            // m_DecorationConv's keys, and each key's mapped attribute is used both for the
            // permission check and for the conversion.
            foreach (ALLERGENSTATUS_FIELDS eField in AllergenStatusConvert.m_DecorationConv.Keys)
            {
                // 装飾記録が対象のスケールがサポートしていない記録はスキップする
                if (!theApp.theSetup.m_ScaleFontSettings.IsFontAttributePermitted(AllergenStatusConvert.m_DecorationConv[eField]))
                {
                    continue;
                }

                // Capital never reaches the string list: when set it only raises bCapital, and
                // when clear it falls to the else branch, where a 0 flag yields an empty string
                // that is then dropped.
                if ((eField == ALLERGENSTATUS_FIELDS.CAPITAL) && (Convert.ToByte(dataRow[(int)eField]) == 1))
                {
                    bCapital = true;
                }
                else
                {
                    string sDecoration = Convert.ToByte(dataRow[(int)eField]) == 1 ?
                        SlpDescTextUtils.GetScaleFontAttributeString(AllergenStatusConvert.m_DecorationConv[eField]) : string.Empty;

                    // Empty strings, whether from a cleared flag or from the attribute converter,
                    // are skipped so the array holds only active decorations.
                    if (sDecoration != string.Empty)
                    {
                        strList.Add(sDecoration);
                    }
                }
            }

            // Example: with Bold and Underline set and permitted and Capital set and permitted,
            // the array holds two strings and bCapital is true.
            sDecorations = strList.ToArray();

            return retSts;
        }
    }
}
