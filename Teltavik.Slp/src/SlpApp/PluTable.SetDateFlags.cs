/*
 * Converts a PLU row's date and time settings into the flag fields each scale model expects, and
 * moves one price-master record to or from a scale link in a fixed slot order. Each model routine
 * takes the same raw inputs: pack date, pack time, clock source, best-before, expiry time,
 * shelf-life flags, plus the shelf-life and best-before day counts. It writes its results for one
 * price zone through the zone table, or, on the WPL5000 update path, straight onto the row. In the
 * SR and WM4000 routines, the settings MergeBBandDateFlag and then UseDateFlagToUseSellByOrUseBy
 * choose which combination table builds the pack-date flag and whether the best-before flag is
 * swapped; EMX checks only the first. The two serializers run the same call sequence for reading
 * and writing, so every field keeps its slot, and fields that are not carried are skipped with
 * SkipEmzValue to keep later slots aligned.
 */
using System;
using System.Collections;
using System.Data;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// 商品情報テーブル
	/// </summary>
	public partial class PluTable : SlpDbTable
	{
        #region 転送
        #region WPL5000
        /// <summary>
        /// WPL5000 個体識別番号・期限フラグ設定
        /// </summary>
        /// <param name="row">該当行</param>
        /// <param name="aZoneValues">ゾーン対応表</param>
        /// <param name="nPriceZone">価格ゾーン</param>
        /// <param name="nPackDateFlag">包装日フラグ</param>
        /// <param name="nPackTimeFlag">包装時フラグ</param>
        /// <param name="nTimeSourceFlag">時計ソース</param>
        /// <param name="nBestBeforeFlag">賞味期限フラグ</param>
        /// <param name="nExpiryTimeFlag">品質期限時分入力不可</param>
        /// <param name="nExpiryTimeSourceFlag">消費期限時刻優先/日付優先</param>
        /// <param name="nShelfLifeFlag">日付フラグ</param>
        /// <param name="nShelfLife">日付（消費期限）</param>
        /// <param name="nBestBefore">日付（賞味期限）</param>
        /// <param name="bFirst">初期化/更新</param>
        private void SetWPL5000DateFlags(DataRow row, ArrayList aZoneValues, int nPriceZone, int nPackDateFlag, int nPackTimeFlag, int nTimeSourceFlag, int nBestBeforeFlag,
                                       int nExpiryTimeFlag, int nExpiryTimeSourceFlag, int nShelfLifeFlag, int nShelfLife, int nBestBefore, bool bFirst)
        {
            // --- 包装時刻フラグ ---
            switch (nPackTimeFlag)
            {
                // 無し
                case (int)SlpService.DATE_FLAG.NONE:
                    // When bFirst is true, the value goes through the zone table for nPriceZone;
                    // on an update it is set directly on the row field. Every flag in this method
                    // follows the same split, so both paths must be changed together.
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.NONE);
                    else
                        SetValue(row, (int)FieldId.pack_time_flag, (int)FieldValue.PACK_TIME_FLAG.NONE);
                    break;

                // 時分
                case (int)SlpService.DATE_FLAG.HOUR_MINUTE:
                    // HOUR_MINUTE is split by clock source. If nTimeSourceFlag equals
                    // TIME_SOURCE_FLAG.PLU, the field gets PC_INPUT; any other source gives
                    // CURRENT.
                    if (nTimeSourceFlag == (int)TIME_SOURCE_FLAG.PLU)
                    {
                        if (bFirst)
                            SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.PC_INPUT);
                        else
                            SetValue(row, (int)FieldId.pack_time_flag, (int)FieldValue.PACK_TIME_FLAG.PC_INPUT);
                    }
                    else
                    {
                        if (bFirst)
                            SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.CURRENT);
                        else
                            SetValue(row, (int)FieldId.pack_time_flag, (int)FieldValue.PACK_TIME_FLAG.CURRENT);
                    }
                    break;

                // 時分秒
                case (int)SlpService.DATE_FLAG.SECOND:
                    // SECOND maps to INPUT. A pack-time value that matches none of the three cases
                    // writes nothing, so pack_time_flag keeps whatever it held before.
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.INPUT);
                    else
                        SetValue(row, (int)FieldId.pack_time_flag, (int)FieldValue.PACK_TIME_FLAG.INPUT);
                    break;
            }

            //WPL5000 時刻修正
            // --- 消費期限時分 ---
            switch (nExpiryTimeFlag)
            {
                // 無し
                case 0:
                    // This switch compares nExpiryTimeFlag with the literals 0, 2 and 1, not
                    // DATE_FLAG members. 0 gives NONE, 2 gives NO_ENTRY and 1 gives HOUR_MINUTE;
                    // any other value leaves expiry_time_flag untouched.
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.NONE);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.NONE);
                    break;
                // 入力不可
                case 2:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.NO_ENTRY);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.NO_ENTRY);
                    break;
                // 時分
                case 1:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.HOUR_MINUTE);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.HOUR_MINUTE);
                    // After this switch, useby_time_prior_flag is set to USEBY_TIME whatever
                    // nExpiryTimeSourceFlag holds. pack_date_flag is then chosen in order: both
                    // NONE gives NONE, both YEAR_MONTH_DATE gives BOTH, shelf life alone gives
                    // SHELF_LIFE and pack date alone gives PACK_DATE. Anything else, such as pack
                    // NONE with shelf HOUR_MINUTE, gives LABEL_VALUE.DATE_FLG_DATE.
                    break;
            }

            //WPL5000 消費期限時刻優先
            if (bFirst)
                SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_prior_flag, nPriceZone, (int)FieldValue.USEBY_TIME_PRIOR_FLAG.USEBY_TIME);
            else
                SetValue(row, (int)FieldId.useby_time_prior_flag, (int)FieldValue.USEBY_TIME_PRIOR_FLAG.USEBY_TIME);

            // --- 包装日付フラグ ---
            if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.NONE)
            {
                // 消費期限、包装日ともに無し→ 包装日付フラグ=無し
                if (bFirst)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.NONE);
                else
                    SetValue(row, (int)FieldId.pack_date_flag, (int)FieldValue.PACK_DATE_FLAG.NONE);
            }
            else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
            {
                // 消費期限、包装日ともに有り→ 包装日付フラグ= 「包装日付」
                if (bFirst)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.BOTH);
                else
                    SetValue(row, (int)FieldId.pack_date_flag, (int)FieldValue.PACK_DATE_FLAG.BOTH);
            }
            else if (nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
            {
                // 消費期限のみ、有り→ 包装日付フラグ= 「消費期限」
                if (bFirst)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.SHELF_LIFE);
                else
                    SetValue(row, (int)FieldId.pack_date_flag, (int)FieldValue.PACK_DATE_FLAG.SHELF_LIFE);
            }
            else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
            {
                // 包装日のみ、有り→ 包装日付フラグ= 「包装日付」
                if (bFirst)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.PACK_DATE);
                else
                    SetValue(row, (int)FieldId.pack_date_flag, (int)FieldValue.PACK_DATE_FLAG.PACK_DATE);
            }
            else
            {
                // その他（消費期限Only）→ 包装日付フラグ=「消費期限」
                if (bFirst)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)LABEL_VALUE.DATE_FLG_DATE);
                else
                    SetValue(row, (int)FieldId.pack_date_flag, (int)LABEL_VALUE.DATE_FLG_DATE);
            }

            // --- 日付設定 ---
            SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);// 試食品対応
            // SetShelfLifeAndBestBefore takes both day counts by ref and may rewrite them. The
            // stored numbers are therefore its output, not the raw arguments.
            if (bFirst)
            {
                // Shelf life is stored before best-before; both use the same price zone as the
                // flags above.
                SetZoneValue(row, aZoneValues, (int)FieldId.shelf_life, nPriceZone, nShelfLife);
                SetZoneValue(row, aZoneValues, (int)FieldId.best_before, nPriceZone, nBestBefore);
            }
            else
            {
                // The update path writes the same two fields as the initial path, only without the
                // zone table.
                SetValue(row, (int)FieldId.shelf_life, nShelfLife);
                SetValue(row, (int)FieldId.best_before, nBestBefore);
            }
        }

        /// <summary>
        /// WPL5000 消費期日設定あり
        /// </summary>
        /// <param name="row">該当行</param>
        /// <param name="aZoneValues">ゾーン対応表</param>
        /// <param name="nPriceZone">価格ゾーン</param>
        /// <param name="nPackDateFlag">包装日フラグ</param>
        /// <param name="nPackTimeFlag">包装時フラグ</param>
        /// <param name="nTimeSourceFlag">時計ソース</param>
        /// <param name="nBestBeforeFlag">賞味期限フラグ</param>
        /// <param name="nExpiryTimeFlag">品質期限時分入力不可</param>
        /// <param name="nExpiryTimeSourceFlag">消費期限時刻優先/日付優先</param>
        /// <param name="nShelfLifeFlag">日付フラグ</param>
        /// <param name="nShelfLife">日付（消費期限）</param>
        /// <param name="nBestBefore">日付（賞味期限）</param>
        /// <param name="bFirst">初期化/更新</param>
        private void SetWPL5000PriceDateFlags(DataRow row, ArrayList aZoneValues, int nPriceZone, int nPackDateFlag, int nPackTimeFlag, int nTimeSourceFlag, int nBestBeforeFlag,
                        int nExpiryTimeFlag, int nExpiryTimeSourceFlag, int nShelfLifeFlag, int nShelfLife, int nBestBefore, bool bFirst)
        {
            //WPL5000 品質期限時分入力不可
            switch (nShelfLifeFlag)
            {
                // 無し
                case 0:
                    // Here nShelfLifeFlag, not nExpiryTimeFlag, selects expiry_time_flag. 0 gives
                    // NONE, 1 gives HOUR_MINUTE and 2 gives NO_ENTRY; other values leave the field
                    // untouched.
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.NONE);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.NONE);
                    break;
                //WPL5000 入力可
                case 1:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.HOUR_MINUTE);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.HOUR_MINUTE);
                    break;
                //WPL5000 入力不可
                case 2:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.expiry_time_flag, nPriceZone, (int)FieldValue.EXPIRY_TIME_FLAG.NO_ENTRY);
                    else
                        SetValue(row, (int)FieldId.expiry_time_flag, (int)FieldValue.EXPIRY_TIME_FLAG.NO_ENTRY);
                    break;
            }

            //WPL5000 消費期限時分
            switch (nExpiryTimeFlag)
            {
                // 無し
                case 0:
                    // useby_time_flag follows nExpiryTimeFlag. Unlike the switch above, the
                    // default arm catches everything except 0 and 2, so 1, 3 or a negative value
                    // all become HOUR_MINUTE.
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.NONE);
                    else
                        SetValue(row, (int)FieldId.useby_time_flag, (int)FieldValue.USEBY_TIME_FLAG.NONE);
                    break;
                // 不可
                case 2:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.NO_ENTRY);
                    else
                        SetValue(row, (int)FieldId.useby_time_flag, (int)FieldValue.USEBY_TIME_FLAG.NO_ENTRY);
                    break;
                // 可
                default:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.HOUR_MINUTE);
                    else
                        SetValue(row, (int)FieldId.useby_time_flag, (int)FieldValue.USEBY_TIME_FLAG.HOUR_MINUTE);
                    break;
            }

            // --- 日付設定 ---
            if (SlpUtils.GetSetting(Setup.SlpSettingId.MergeBBandDateFlag))
            {
                // With the merge setting on, the shelf-life count is replaced by the best-before
                // count before either is stored. For example, nShelfLife 3 and nBestBefore 7 both
                // end up as 7. SetShelfLifeAndBestBefore is not called in this method, so these
                // are the stored values.
                nShelfLife = nBestBefore;
            }

            // The initial path stores into shelf_life and best_before through the zone table. The
            // update path writes the row fields shelf_life_ex and best_before_ex instead.
            if (bFirst)
            {
                SetZoneValue(row, aZoneValues, (int)FieldId.shelf_life, nPriceZone, nShelfLife);
                SetZoneValue(row, aZoneValues, (int)FieldId.best_before, nPriceZone, nBestBefore);
            }
            else
            {
                // On update, the two day counts go to the _ex fields; shelf_life and best_before
                // are not touched on this path.
                SetValue(row, (int)FieldId.shelf_life_ex, nShelfLife);
                SetValue(row, (int)FieldId.best_before_ex, nBestBefore);
            }

            // WPL5000 賞味期限フラグ（賞味期限のみではない場合）
            switch (nBestBeforeFlag)
            {
                // Best-before flag 0 maps to NONE, 1 to USE_BY and 2 to SELL_BY. This method does
                // not swap USE_BY and SELL_BY the way the SR and WM4000 routines do, and any other
                // value writes nothing.
                case 0:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.NONE);
                    else
                        SetValue(row, (int)FieldId.best_before_flag, (int)FieldValue.BEST_BEFORE_FLAG.NONE);
                    break;
                case 1:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.USE_BY);
                    else
                        SetValue(row, (int)FieldId.best_before_flag, (int)FieldValue.BEST_BEFORE_FLAG.USE_BY);
                    break;
                case 2:
                    if (bFirst)
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.SELL_BY);
                    else
                        SetValue(row, (int)FieldId.best_before_flag, (int)FieldValue.BEST_BEFORE_FLAG.SELL_BY);
                    break;
            }

        }
        #endregion WPL5000

        #region SR
        /// <summary>
        /// SR 個体識別番号・期日フラグ設定 
        /// </summary>
        /// <param name="nScaleId">機器ID</param>
        /// <param name="row">該当行</param>
        /// <param name="aZoneValues">ゾーン対応表</param>
        /// <param name="nPriceZone">価格ゾーン</param>
        /// <param name="nPackDateFlag">包装日フラグ</param>
        /// <param name="nPackTimeFlag">包装時フラグ</param>
        /// <param name="nTimeSourceFlag">時計ソース</param>
        /// <param name="nBestBeforeFlag">賞味期限フラグ</param>
        /// <param name="nExpiryTimeFlag">品質期限時分入力不可</param>
        /// <param name="nExpiryTimeSourceFlag">消費期限時刻優先/日付優先</param>
        /// <param name="nShelfLifeFlag">日付フラグ</param>
        /// <param name="nShelfLife">日付（消費期限）</param>
        /// <param name="nBestBefore">日付（賞味期限）</param>
        private void SetSrDateFlags(int nScaleId, DataRow row, ArrayList aZoneValues, int nPriceZone, int nPackDateFlag, int nPackTimeFlag, int nTimeSourceFlag, int nBestBeforeFlag,
                                    int nExpiryTimeFlag, int nExpiryTimeSourceFlag, int nShelfLifeFlag, int nShelfLife, int nBestBefore)
        {
            // nScaleId is used only in this log line, next to the PLU record number, to trace
            // which scale the conversion was for.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert SR DateFlag [PLU_NO={0}][SCALE_ID={1}]", GetRecordNo(row), nScaleId));
            // The inputs are logged before any conversion so they can be compared with the result
            // line written at the end of the method.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  nPackDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2}",
                                                                        nPackDateFlag, nBestBeforeFlag, nShelfLife));
            // --- 包装時記フラグ ---
            switch (nPackTimeFlag)
            {
                // 無し
                case (int)SlpService.DATE_FLAG.NONE:
                    // Unlike the WPL5000 routine, SR has no bFirst flag, so every write here goes
                    // through the zone table for nPriceZone.
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.NONE);
                    break;

                // 時分
               case (int)SlpService.DATE_FLAG.HOUR_MINUTE:
                    // The clock-source split is the same as in WPL5000: PLU source gives PC_INPUT,
                    // any other source gives CURRENT. An unmatched pack-time value writes nothing.
                    if (nTimeSourceFlag == (int)TIME_SOURCE_FLAG.PLU)
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.PC_INPUT);
                    else
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.CURRENT);
                   break;

                // 時分秒
                case (int)SlpService.DATE_FLAG.SECOND:
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.INPUT);
                    break;
            }


            // --- 消費期限時分-
            switch (nExpiryTimeFlag)
            {
                // 無し
                case (int)SlpService.DATE_FLAG.NONE:
                    // NONE gives USEBY_TIME_FLAG.NONE and SECOND gives NO_ENTRY. These two are
                    // handled before the default arm.
                    SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.NONE);
                    break;
                // 入力不可
                case (int)SlpService.DATE_FLAG.SECOND:
                    SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.NO_ENTRY);
                    break;
                // The default arm covers HOUR_MINUTE, YEAR_MONTH_DATE and any unexpected value.
                // The source flag then picks PC_INPUT when it equals LAST_DATE_FLAG.EXPIRY_TIME,
                // otherwise HOUR_MINUTE.
                default:
                    if (nExpiryTimeSourceFlag == (int)LAST_DATE_FLAG.EXPIRY_TIME) 
                        SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.PC_INPUT);
                    else
                        SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.USEBY_TIME_FLAG.HOUR_MINUTE);
                    break;
            }

            // --- 日付フラグ設定 ---

            //「賞味期限のみ」のフラグ値を「消費期限のみ」のフラグに変換
            int nDateFlagForVersion = 1;//デフォルトは変換対象の値を設定

            //日付併記フラグONの場合
            if (SlpUtils.GetSetting(Setup.SlpSettingId.MergeBBandDateFlag)) 
			{
                //If the package date and the best-before date are both unset on the PLU,
                //the time stamp shall be set to default status in the system.
                //And it will be the same with the case only package date is set.
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE && nBestBeforeFlag == (int)BEST_BEFORE_FLAG.NONE)
                {
                    // This branch is tested first, so it wins whenever pack date is NONE and the
                    // best-before flag equals BEST_BEFORE_FLAG.NONE, whatever the shelf-life flag
                    // holds. For example, pack NONE, shelf YEAR_MONTH_DATE and best-before NONE
                    // yields DATE_FLG_NONE, never DATE_FLG_USE_BY.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
                }
                //If both of the date, the shelf life and the best-before date are unset on the PLU,
                //the time stamp shall be set to default status in the system.
                //And it will be the same with the case package date and best-before date are set
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // None of the three flags is YEAR_MONTH_DATE, and the first branch did not
                    // match. The shelf-life count is kept unchanged.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
                }
                //If the package date are set and both of shelf date and the best-before date are unset on the PLU,
                //the time stamp shall be set as default status in the system.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Only the pack date is a full date; the shelf-life count stays as passed in.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
                }
                //If both of the package date and the best-before date are set on the PLU,
                //the displayed date is the same with the best-before date.
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // When only best-before is a full date, its count takes the shelf-life slot.
                    // For example, nShelfLife 4 and nBestBefore 9 become 9 and 9 before they are
                    // stored.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                    nShelfLife = nBestBefore;
                }
                //If only the package date is set on the PLU, the displayed date is the same with the best-before date.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Pack date plus best-before also copies the best-before count into shelf
                    // life, as in the row above.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                    nShelfLife = nBestBefore;
                }
                //If both of the shelf life and the best-befoer date are set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Shelf life alone keeps its own count. A shelf-life and best-before pair
                    // without pack date matches no branch in this table and keeps the initial
                    // value 1.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_USE_BY;
                }
                //If the package date, the shelf life and the best-before date are all set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Pack date and shelf life, without best-before, keep the shelf-life count.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_USE_BY;
                }
                //If all of the package date, the shelf life and the best-before date are set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // All three flags are YEAR_MONTH_DATE. The shelf-life count is kept, and
                    // best-before is stored separately.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_ALL;
                }

                //併記/別記フラグと表示欄フラグ両/表示欄フラグに合わせて入れ替え
                if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // After the date flag is chosen, the best-before flag is swapped between
                    // USE_BY and SELL_BY; NONE and any other value pass through unchanged. The
                    // swapped value is what is stored at the end of the method.
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.SELL_BY;
                }
                else if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.USE_BY;
                }

            } //賞味期限フラグ上書き有効設定に構わず実施
			else if (SlpUtils.GetSetting(Setup.SlpSettingId.UseDateFlagToUseSellByOrUseBy))
            {
                // 全ての日付フラグは不適用
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.NONE &&
                    nBestBeforeFlag == (int)SlpService.DATE_FLAG.NONE)
                {
                    // This table keys the pack and shelf flags on SECOND as well as
                    // YEAR_MONTH_DATE, and the best-before flag on BEST_BEFORE_FLAG members. For
                    // example, pack YEAR_MONTH_DATE, shelf SECOND and best-before USE_BY gives
                    // DATE_FLG_PACK.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
                }
                //全ての項目はuse by固定
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // Pack SECOND, shelf SECOND and best-before USE_BY give DATE_FLG_DATE. The
                    // shelf-life count is untouched in every USE_BY row of this table.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
                }
                //包装日付がsell by、消費期限と賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
                }
                //消費期限がsell by、包装日付と賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // Pack SECOND with shelf YEAR_MONTH_DATE and USE_BY gives
                    // DATE_FLG_BEST_BEFORE.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                }
                //包装日付と消費期限がsell by、賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // Pack and shelf both YEAR_MONTH_DATE with USE_BY give
                    // DATE_FLG_PACK_BEST_BEFORE.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                }
                //包装日付と消費期限はuse by固定、賞味期限はsell byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    // In the two SELL_BY rows, the best-before count replaces the shelf-life
                    // count, as in the merge table. For example, 2 and 6 become 6 and 6.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_USE_BY;
                    nShelfLife = nBestBefore;
                }
                //包装日付はsell by、消費期限はuse by固定、賞味期限はsell byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    // Any combination outside the seven listed rows keeps the initial value 1.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_USE_BY;
                    nShelfLife = nBestBefore;
                }
                //併記/別記フラグと表示欄フラグ両/表示欄フラグに合わせて入れ替え
                if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // The swap runs after the lookup, so the table above matched on the unswapped
                    // best-before flag.
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.SELL_BY;
                }
                else if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.USE_BY;
                }

            }
            else
            {
                //使用する賞味期限フラグを上書きしない場合は、SELL BYフラグの情報があっても上書きをせず、
                //ここでは“使い方”の変換だけ行う。
                switch (nBestBeforeFlag) {
                    // With neither setting on, the literals 1 and 2 are exchanged and 0 is kept.
                    // Any other value passes through untouched, and the day counts are never
                    // replaced in this branch.
                    case 1:
                        nBestBeforeFlag = 2;
                        break;
                    case 2:
                        nBestBeforeFlag = 1;
                        break;
                    // 0 is left as is. In the chain below, both flags NONE gives DATE_FLG_NONE,
                    // both YEAR_MONTH_DATE gives DATE_FLG_PACK_BEST_BEFORE, shelf alone gives
                    // DATE_FLG_BEST_BEFORE, pack alone gives DATE_FLG_PACK, and any other mix
                    // gives DATE_FLG_DATE.
                    case 0:
                        break;
                }

                // 日付フラグ 設定
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.NONE)
                {
                    // 消費期限、包装日ともに無し→ 包装日付フラグ=無し
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
                }
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // 消費期限、包装日ともに有り→ 包装日付フラグ=「包装日付」
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                }
                else if (nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // 消費期限のみ、有り→ 包装日付フラグ=「消費期限」
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                }
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // 包装日のみ、有り→ 包装日付フラグ=「包装日付」
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
                }
                else
                {
                    // その他（消費期限Only）→ 包装日付フラグ=「消費期限」
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
                }
            }

            //日付フラグ変更
            SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, nDateFlagForVersion);

            // --- 賞味期限フラグ 設定 ---
            SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, nBestBeforeFlag);

            // --- 日付設定 ---
			SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);// 試食品対応

			// Stored after SetShelfLifeAndBestBefore, so any copy of best-before into shelf life
			// made above also passes through that adjustment.
			SetZoneValue(row, aZoneValues, (int)FieldId.shelf_life, nPriceZone, nShelfLife);
            SetZoneValue(row, aZoneValues, (int)FieldId.best_before, nPriceZone, nBestBefore);
            // The result line shows the converted date flag, the possibly swapped best-before flag
            // and the final day counts, to pair with the input lines logged at the start.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}",
                                                                        nDateFlagForVersion, nBestBeforeFlag, nShelfLife, nBestBefore));
        }
        #endregion SR

        #region WM4000
        /// <summary>
        /// WM4000 個体識別番号・期限フラグ設定
        /// </summary>
        /// <param name="nScaleId">機器ID</param>
        /// <param name="row">該当行</param>
        /// <param name="aZoneValues">ゾーン対応表</param>
        /// <param name="nPriceZone">価格ゾーン</param>
        /// <param name="nPackDateFlag">包装日フラグ</param>
        /// <param name="nPackTimeFlag">包装時フラグ</param>
        /// <param name="nTimeSourceFlag">時計ソース</param>
        /// <param name="nBestBeforeFlag">賞味期限フラグ</param>
        /// <param name="nExpiryTimeFlag">品質期限時分入力不可</param>
        /// <param name="nExpiryTimeSourceFlag">消費期限時刻優先/日付優先</param>
        /// <param name="nShelfLifeFlag">日付フラグ</param>
        /// <param name="nShelfLife">日付（消費期限）</param>
        /// <param name="nBestBefore">日付（賞味期限）</param>
        private void SetWm4000DateFlags(int nScaleId, DataRow row, ArrayList aZoneValues, int nPriceZone, int nPackDateFlag, int nPackTimeFlag, int nTimeSourceFlag, int nBestBeforeFlag,
                                    int nExpiryTimeFlag, int nExpiryTimeSourceFlag, int nShelfLifeFlag, int nShelfLife, int nBestBefore)
        {
            // As in SR, nScaleId appears only in this trace line.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert WM4000 DateFlag [PLU_NO={0}][SCALE_ID={1}]", GetRecordNo(row), nScaleId));
            // This log also records nShelfLifeFlag, which the SR input log leaves out.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  nPackDateFlag={0},  nShelfLifeFlag={1},  nBestBeforeFlag={2},  nShelfLife={3}",
                                                                        nPackDateFlag, nShelfLifeFlag, nBestBeforeFlag, nShelfLife));
            // --- 包装時記フラグ ---
            switch (nPackTimeFlag)
            {
                // 無し
                case (int)SlpService.DATE_FLAG.NONE:
                    // Every WM4000 write goes through the zone table; there is no separate update
                    // path.
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.NONE);
                    break;

                // 時分
                case (int)SlpService.DATE_FLAG.HOUR_MINUTE:
                    // PLU clock source gives PC_INPUT; any other source gives CURRENT.
                    if (nTimeSourceFlag == (int)TIME_SOURCE_FLAG.PLU)
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.PC_INPUT);
                    else
                        SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.CURRENT);
                    break;

                // 時分秒
                case (int)SlpService.DATE_FLAG.SECOND:
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.INPUT);
                    break;
            }


            // --- 消費期限時分-
            switch (nExpiryTimeFlag)
            {
                // 無し
                case (int)SlpService.DATE_FLAG.NONE:
                    // This switch uses ITEM_USEBY_TIME_FLAG members and handles only NONE,
                    // HOUR_MINUTE and SECOND. YEAR_MONTH_DATE or any other value leaves
                    // useby_time_flag unchanged, whereas SR's default arm always picks a value.
                    SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.NONE);
                    break;
                // 可
                case (int)SlpService.DATE_FLAG.HOUR_MINUTE:
                    SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.HOUR_MINUTE);
                    break;
                // 入力不可
                case (int)SlpService.DATE_FLAG.SECOND:
                    SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.NO_ENTRY);
                    break;
            }

            // --- 日付フラグ設定 ---
            int nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;//都合、初期値設定

            //日付併記フラグONの場合
            if (SlpUtils.GetSetting(Setup.SlpSettingId.MergeBBandDateFlag)) 
			{
                //If the package date and the best-before date are both unset on the PLU,
                //the time stamp shall be set to default status in the system.
                //And it will be the same with the case only package date is set.
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE && nBestBeforeFlag == (int)BEST_BEFORE_FLAG.NONE)
                {
                    // The merge table matches SR's branch for branch. The difference is the
                    // starting value DATE_FLG_DATE, which an unmatched combination keeps; for
                    // example, shelf life and best-before both YEAR_MONTH_DATE without pack date.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
                }
                //If both of the date, the shelf life and the best-before date are unset on the PLU,
                //the time stamp shall be set to default status in the system.
                //And it will be the same with the case package date and best-before date are set
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // No flag is YEAR_MONTH_DATE; this gives the same value as the starting one.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
                }
                //If the package date are set and both of shelf date and the best-before date are unset on the PLU,
                //the time stamp shall be set as default status in the system.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
                }
                //If both of the package date and the best-before date are set on the PLU,
                //the displayed date is the same with the best-before date.
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Best-before alone moves its count into shelf life. For example, 1 and 5
                    // become 5 and 5.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                    nShelfLife = nBestBefore;
                }
                //If only the package date is set on the PLU, the displayed date is the same with the best-before date.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Pack date with best-before also moves the best-before count into shelf life.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                    nShelfLife = nBestBefore;
                }
                //If both of the shelf life and the best-befoer date are set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Shelf life alone keeps its count.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_USE_BY;
                }
                //If the package date, the shelf life and the best-before date are all set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // Pack date plus shelf life, without best-before.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_USE_BY;
                }
                //If all of the package date, the shelf life and the best-before date are set on the PLU,
                //the displayed date is the same with the shelf life.
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && 
                         nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                {
                    // All three flags are full dates.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_ALL;
                }

                //併記/別記フラグと表示欄フラグ両/表示欄フラグに合わせて入れ替え
                if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // USE_BY and SELL_BY are swapped after the lookup; NONE and any other value
                    // are unchanged.
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.SELL_BY;
                }
                else if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.USE_BY;
                }

            } //賞味期限フラグ上書き有効設定に構わず実施
			else if (SlpUtils.GetSetting(Setup.SlpSettingId.UseDateFlagToUseSellByOrUseBy))
            {
                // 全ての日付フラグは不適用
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.NONE &&
                    nBestBeforeFlag == (int)SlpService.DATE_FLAG.NONE)
                {
                    // This is the same seven-row table as SR, keyed on SECOND, YEAR_MONTH_DATE and
                    // BEST_BEFORE_FLAG members. Unmatched combinations keep DATE_FLG_DATE here
                    // rather than 1.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
                }
                //全ての項目はuse by固定
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // All SECOND with USE_BY.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
                }
                //包装日付がsell by、消費期限と賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
                }
                //消費期限がsell by、包装日付と賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                }
                //包装日付と消費期限がsell by、賞味期限はuse byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // Pack and shelf both YEAR_MONTH_DATE with USE_BY.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                }
                //包装日付と消費期限はuse by固定、賞味期限はsell byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    // With SELL_BY, the best-before count replaces shelf life before storage.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_USE_BY;
                    nShelfLife = nBestBefore;
                }
                //包装日付はsell by、消費期限はuse by固定、賞味期限はsell byの場合
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE &&
                    nShelfLifeFlag == (int)SlpService.DATE_FLAG.SECOND &&
                    nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    // Pack YEAR_MONTH_DATE, shelf SECOND and SELL_BY also copy best-before into
                    // shelf life.
                    nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_USE_BY;
                    nShelfLife = nBestBefore;
                }
                //併記/別記フラグと表示欄フラグ両/表示欄フラグに合わせて入れ替え
                if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY)
                {
                    // The swap applies to the stored best-before flag; the table above saw the
                    // value before the swap.
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.SELL_BY;
                }
                else if (nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY)
                {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.USE_BY;
                }

            }
			else
			{
				//使用する賞味期限フラグを上書きしない場合は、SELL BYフラグの情報があっても上書きをせず、
				//ここでは“使い方”の変換だけ行う。
				switch ( nBestBeforeFlag ) {
					// Literal 1 and 2 are exchanged and 0 is kept. Values outside 0 to 2 are
					// stored as given.
					case 1:
						nBestBeforeFlag = 2;
						break;
					case 2:
						nBestBeforeFlag = 1;
						break;
					case 0:
						// The date-flag chain below matches the SR fallback chain value for value.
						break;
				}

				// --- 日付フラグ 設定 ---
				if (nPackDateFlag == (int)SlpService.DATE_FLAG.NONE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.NONE)
				{
					// 消費期限、包装日ともに無し→ 包装日付フラグ=無し
					nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_NONE;
				}
				else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
				{
					// 消費期限、包装日ともに有り→ 包装日付フラグ=「包装日付」
					nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
				}
				else if (nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
				{
					// 消費期限のみ、有り→ 包装日付フラグ=「消費期限」
					nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
				}
				else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
				{
					// 包装日のみ、有り→ 包装日付フラグ=「包装日付」
					nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_PACK;
				}
				else
				{
					// その他（消費期限Only）→ 包装日付フラグ=「消費期限」
					nDateFlagForVersion = (int)LABEL_VALUE.DATE_FLG_DATE;
				}
			}
			//日付フラグ変更
			SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, nDateFlagForVersion);

            // --- 賞味期限フラグ 設定 ---
            SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, nBestBeforeFlag);

            // 日付設定
			SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);
			// The day counts are written after SetShelfLifeAndBestBefore, so the merge-branch copy
			// of best-before into shelf life is adjusted as well.
			SetZoneValue(row, aZoneValues, (int)FieldId.shelf_life, nPriceZone, nShelfLife);
            SetZoneValue(row, aZoneValues, (int)FieldId.best_before, nPriceZone, nBestBefore);

            // The result line logs the converted values for comparison with the inputs logged at
            // the start.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}",
                                                                        nDateFlagForVersion, nBestBeforeFlag, nShelfLife, nBestBefore));
        }
        #endregion WM4000

        #region EMX
        /// <summary>
        /// EMX 個体識別番号・期限フラグ設定
        /// </summary>
        /// <param name="row">該当行</param>
        /// <param name="aZoneValues">ゾーン対応表</param>
        /// <param name="nPriceZone">価格ゾーン</param>
        /// <param name="nPackDateFlag">包装日フラグ</param>
        /// <param name="nPackTimeFlag">包装時フラグ</param>
        /// <param name="nTimeSourceFlag">時計ソース</param>
        /// <param name="nBestBeforeFlag">賞味期限フラグ</param>
        /// <param name="nExpiryTimeFlag">品質期限時分入力不可</param>
        /// <param name="nExpiryTimeSourceFlag">消費期限時刻優先/日付優先</param>
        /// <param name="nShelfLifeFlag">日付フラグ</param>
        /// <param name="nShelfLife">日付（消費期限）</param>
        /// <param name="nBestBefore">日付（賞味期限）</param>
        private void SetEmzDateFlags(DataRow row, ArrayList aZoneValues, int nPriceZone, int nPackDateFlag, int nPackTimeFlag, int nTimeSourceFlag, int nBestBeforeFlag,
                                     int nExpiryTimeFlag, int nExpiryTimeSourceFlag, int nShelfLifeFlag, int nShelfLife, int nBestBefore)
        {
            // --- 包装時刻フラグ ---
            if (nPackTimeFlag != (int)SlpService.DATE_FLAG.HOUR_MINUTE)
                SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.INPUT);
            else
                if (nTimeSourceFlag == (int)TIME_SOURCE_FLAG.PLU)
                SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.PC_INPUT);
            else
                SetZoneValue(row, aZoneValues, (int)FieldId.pack_time_flag, nPriceZone, (int)FieldValue.PACK_TIME_FLAG.CURRENT);

            // --- 消費期限時分 ---
            if (nExpiryTimeFlag != (int)SlpService.DATE_FLAG.HOUR_MINUTE)
                SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.NO_ENTRY);
            else
                if (nExpiryTimeSourceFlag == (int)LAST_DATE_FLAG.EXPIRY_TIME)
                SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.PC_INPUT);
            else
                SetZoneValue(row, aZoneValues, (int)FieldId.useby_time_flag, nPriceZone, (int)FieldValue.ITEM_USEBY_TIME_FLAG.HOUR_MINUTE);
			
			//賞味日付併記あり
			SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);// 試食品対応
            // Above, pack time and expiry time are two-way: any value other than HOUR_MINUTE, NONE
            // included, becomes INPUT or NO_ENTRY. The merge setting decides both how
            // pack_date_flag is built and whether best_before_flag is swapped.
            Boolean bMergeBB = SlpUtils.GetSetting(Setup.SlpSettingId.MergeBBandDateFlag);
            if (bMergeBB)
            {
                // Starts at 1, and this table has no NONE row. With no flag at YEAR_MONTH_DATE it
                // yields DATE_FLG_DATE, and shelf life plus best-before without pack date keeps 1.
                int nDateFlag = 1;
                if (nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                    && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                    && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE) {
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_DATE;
                }else if( nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_PACK;
                }else if( nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    // Best-before alone moves its count into shelf life. For example, 3 and 8
                    // become 8 and 8.
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_BEST_BEFORE;
                    nShelfLife = nBestBefore;
                }else if( nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    // Pack date plus best-before also copies the best-before count.
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_PACK_BEST_BEFORE;
                    nShelfLife = nBestBefore;

                }else if( nPackDateFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    // Shelf life alone keeps its own count.
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_USE_BY;
                }else if( nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag != (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_PACK_USE_BY;

                }else if( nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE
                     && nBestBeforeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE){
                    nDateFlag = (int)LABEL_VALUE.DATE_FLG_ALL;
                }

                // USE_BY and SELL_BY are swapped after the lookup, as in SR and WM4000.
                if ( nBestBeforeFlag == (int)BEST_BEFORE_FLAG.USE_BY ) {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.SELL_BY;
                }
                else if ( nBestBeforeFlag == (int)BEST_BEFORE_FLAG.SELL_BY ) {
                    nBestBeforeFlag = (int)BEST_BEFORE_FLAG.USE_BY;
                }

                // Both flags are written inside this branch, not after it as in SR and WM4000.
                SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, nBestBeforeFlag);

            }else{

                // Without merging, 0, 1 and 2 map straight to NONE, USE_BY and SELL_BY with no
                // swap; other values write nothing. The pack-date chain after it has no NONE row:
                // both full dates give BOTH, shelf alone SHELF_LIFE, pack alone PACK_DATE,
                // anything else DATE_FLG_DATE.
                switch (nBestBeforeFlag)
                {
                    // 無し
                    case 0:
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.NONE);
                        break;
                    // ユースバイ
                    case 1:
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.USE_BY);
                        break;
                    // セルバイ
                    case 2:
                        SetZoneValue(row, aZoneValues, (int)FieldId.best_before_flag, nPriceZone, (int)FieldValue.BEST_BEFORE_FLAG.SELL_BY);
                        break;
                }

                // 包装日 or 消費期限
                if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE && nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.BOTH);
                else if (nShelfLifeFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.SHELF_LIFE);
                else if (nPackDateFlag == (int)SlpService.DATE_FLAG.YEAR_MONTH_DATE)
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)FieldValue.PACK_DATE_FLAG.PACK_DATE);
                else
                    SetZoneValue(row, aZoneValues, (int)FieldId.pack_date_flag, nPriceZone, (int)LABEL_VALUE.DATE_FLG_DATE);
            }

			SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);// 試食品対応
            // In the merge branch, nShelfLife may already hold the best-before count here. For
            // example, with best-before alone, both fields receive nBestBefore.
            SetZoneValue(row, aZoneValues, (int)FieldId.shelf_life, nPriceZone, nShelfLife);
            SetZoneValue(row, aZoneValues, (int)FieldId.best_before, nPriceZone, nBestBefore);
        }
        #endregion EMX

        #region SVAB

        /// <summary>
        /// 価格情報テーブル
        /// </summary>
        private void SerializePriceMaster(SlpCommsSerialize ar, SlpDbServerTable priceTable, DataRow row, ArrayList aZoneValues, int nZone)
        {
            // 価格「なし」or「入力禁止」
            SlpDbTable pTable = priceTable.m_clientTable;
            // The price attribute goes first because, when reading, its value decides which of the
            // next two slots holds the tare.
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.price_attribute, nZone);
            if (ar.IsReading)
            {
                // Read back from the row straight after deserializing, so it reflects the incoming
                // value for this zone.
                int nPriceAttribute = GetNumericZoneValue(row, aZoneValues, (int)FieldId.price_attribute, nZone);
                // NONE or NO_ENTRY means the tare sits in the first slot and the second is
                // skipped. Any other attribute skips the first slot and reads the tare from the
                // second.
                if (nPriceAttribute == (int)FieldValue.PRICE_ATTRIBUTE.NONE ||
                    nPriceAttribute == (int)FieldValue.PRICE_ATTRIBUTE.NO_ENTRY)
                {
                    pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.tare, nZone);
                    SkipEmzValue(ar, 1);
                }
                else
                {
                    SkipEmzValue(ar, 1);
                    pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.tare, nZone);
                }
            }
            else
            {
                // Writing puts the tare in both slots, so whichever slot a reader picks by price
                // attribute holds it.
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.tare, nZone);

                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.tare, nZone);
            }

            // 重量風袋(ラベル印字用)有無
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.label_tare_attribute, nZone);
            // If the label-tare attribute is NONE, the label-tare slot carries the constant 0
            // instead of the row's label_tare value. The attribute was serialized just before, so
            // on read it already reflects the incoming record.
            if (pTable.GetNumericZoneValue(row, aZoneValues, (int)FieldId.label_tare_attribute, nZone) == (int)FieldValue.LABEL_TARE_ATTRIBUTE.NONE)
                pTable.SerializeEmzValueDirect(ar, 0); // 内部値 0(重量風袋(ラベル印字用)無し)
            else
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.label_tare, nZone);

            // over_price is first taken as a string from the row so it can go through the direct
            // string call. On read, the returned string replaces it.
            string str = pTable.GetStringValue(row, (int)FieldId.over_price);
            // When IsSkipScaleSend reports the field as not exchanged, one slot is skipped and str
            // keeps the row's own value.
            if (IsSkipScaleSend(ar, (int)FieldId.over_price)) 
                pTable.SkipEmzValue(ar, 1);
            else
                str = pTable.SerializeEmzStringValueDirect(ar, str, 3);
            // On read, the string result is stored twice: parsed into over_price and raw into
            // over_price_ex.
            if (ar.IsReading)
            {
                try
                {
                    // A string Convert.ToInt32 cannot parse, whether non-numeric or outside int
                    // range, throws. The empty catch then leaves over_price as it was.
                    pTable.SetZoneValue(row, aZoneValues, (int)FieldId.over_price, nZone, Convert.ToInt32(str));
                }
                catch { }
                // over_price_ex receives the raw string even when parsing failed.
                pTable.SetZoneValue(row, aZoneValues, (int)FieldId.over_price_ex, nZone, str);
            }

            // over_price is then serialized again from the zone table into a further slot, after
            // the string form.
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.over_price, nZone); // 金額上限                                 
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.disc_balance, nZone); // 値引残り額印字有無                                 
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.price_per_kg, nZone); // 100g/kg/100kg/個/本/枚/箱/袋                               
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.price_calc, nZone); // 576(分離)/550(加算)
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.price_conv, nZone); // 入目

            //////////////////////////////////////////////////////////////
            // 単位価格単位1/単位価格単位2/単位数量単位1/単位数量単位2  //
            // 初期値取得                                               //
            //////////////////////////////////////////////////////////////
            // 単位価格単位1
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.unit_price_unit, nZone);
            // 単位価格単位2
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.unit_price_unit2, nZone);
            // 単位数量単位1
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.unit_quantity_unit, nZone);
            // 単位数量単位2
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.unit_quantity_unit2, nZone);

            // From here on, each call takes one slot in a fixed order. Moving or removing a call
            // shifts every field after it.
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.unit_quantity, nZone); // 単位数量(g)
            // The raw field ids 6, 16, 32 and 47 are passed as plain numbers. This method fixes
            // only their position in the sequence.
            pTable.SerializeEmzValue(ar, row, aZoneValues, 6, nZone);
            pTable.SerializeEmzValue(ar, row, aZoneValues, 16, nZone);
            pTable.SerializeEmzValue(ar, row, aZoneValues, 32, nZone);
            pTable.SerializeEmzValue(ar, row, aZoneValues, 47, nZone);
            // package_form is serialized as a numeric string taken directly from the row, with no
            // zone lookup.
            pTable.SerializeEmzNumStringValue(ar, row, (int)FieldId.package_form);           // 包装容器形態                                     
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.pack_Kind_name, nZone);// 包装形態                                  
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.print_use_by, nZone);  // 使用期限文言有無                                     
            // Raw field id 89 takes the slot after print_use_by.
            pTable.SerializeEmzValue(ar, row, aZoneValues, 89, nZone);

            // If GetEMZFieldIndex returns a positive index for packing_material, that index is
            // serialized in its place. Zero or a negative result falls back to the FieldId itself.
            int nMaterialStatus = GetEMZFieldIndex((int)FieldId.packing_material); // 容器重量
            if (nMaterialStatus > 0)
                pTable.SerializeEmzValue(ar, row, aZoneValues, nMaterialStatus, nZone);
            else
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.packing_material, nZone);     // 伝票発行容器重量

            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.treatment, nZone); // 取り扱い
            // In the next slots, ageing is skipped when writing with the NoSendTrayNo setting on.
            // origin_flag, keep_date_flag and use_code are skipped on write when their zone value
            // is not above the NONE member; reading always takes the slot, so each takes exactly
            // one slot either way.
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.distribution, nZone); // 店着日名    

            // 品目年齢確認処理有無                                     
            if (ar.IsWriting && SlpUtils.GetSetting(Setup.SlpSettingId.NoSendTrayNo))
                pTable.SkipEmzValue(ar, 1);
            else
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.ageing, nZone);

            // 原産地
            if (ar.IsReading || pTable.GetNumericZoneValue(row, aZoneValues, (int)FieldId.origin_flag, nZone) > (int)FieldValue.ORIGIN_FLAG.NONE)
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.origin_flag, nZone);
            else
                pTable.SkipEmzValue(ar, 1);

            // ２品目保管処理有無
            if (ar.IsReading || pTable.GetNumericZoneValue(row, aZoneValues, (int)FieldId.keep_date_flag, nZone) > (int)FieldValue.KEEP_DATE_FLAG.NONE)
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.keep_date_flag, nZone);
            else
                pTable.SkipEmzValue(ar, 1);

            // 道する
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.michiyuki_flag, nZone);
            // Raw field id 14 follows michiyuki_flag; use_code and plant_flag come after it.
            pTable.SerializeEmzValue(ar, row, aZoneValues, 14, nZone);

            // 任意商品コード
            if (ar.IsReading || pTable.GetNumericZoneValue(row, aZoneValues, (int)FieldId.use_code, nZone) > (int)FieldValue.USE_CODE.NONE)
                pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.use_code, nZone);
            else
                pTable.SkipEmzValue(ar, 1);

            // 植物防疫法
            pTable.SerializeEmzValue(ar, row, aZoneValues, (int)FieldId.plant_flag, nZone);
        }

        /// <summary>
        /// 価格情報テーブル
        /// </summary>
        private void SerializeCTPriceMaster(SlpCommsSerialize ar, SlpDbServerTable priceTable, DataRow row)
        {
            // 価格「なし」or「入力禁止」
            SlpDbTable pTable = priceTable.m_clientTable;
            // This follows the same slot layout as SerializePriceMaster, but fields are read and
            // written directly on the row without a price zone, and several slots are skipped
            // instead of carried.
            pTable.SerializeEmzValue(ar, row, (int)FieldId.price_attribute);
            if (ar.IsReading)
            {
                // Uses this table's GetNumericValue on the attribute just read, to pick the tare
                // slot.
                int nPriceAttribute = GetNumericValue(row, (int)FieldId.price_attribute);
                // NONE or NO_ENTRY puts the tare in the first slot; other attributes put it in the
                // second.
                if (nPriceAttribute == (int)FieldValue.PRICE_ATTRIBUTE.NONE ||
                    nPriceAttribute == (int)FieldValue.PRICE_ATTRIBUTE.NO_ENTRY)
                {
                    pTable.SerializeEmzValue(ar, row, (int)FieldId.tare);
                    SkipEmzValue(ar, 1);
                }
                else
                {
                    SkipEmzValue(ar, 1);
                    pTable.SerializeEmzValue(ar, row, (int)FieldId.tare);
                }
            }
            else
            {
                // On write, both tare slots carry the same value.
                pTable.SerializeEmzValue(ar, row, (int)FieldId.tare);
                pTable.SerializeEmzValue(ar, row, (int)FieldId.tare);
            }

            // 重量風袋(ラベル印字用)有無
            pTable.SerializeEmzValue(ar, row, (int)FieldId.label_tare_attribute);
            // label_tare is serialized in every case here, with no NONE check on its attribute as
            // in the zone version.
            pTable.SerializeEmzValue(ar, row, (int)FieldId.label_tare);

            string str = pTable.GetStringValue(row, (int)FieldId.over_price);
            // A field that is not exchanged costs one skipped slot, keeping the following fields
            // aligned.
            if (IsSkipScaleSend(ar, (int)FieldId.over_price))
                pTable.SkipEmzValue(ar, 1);
            else
                str = pTable.SerializeEmzStringValueDirect(ar, str, 3);
            if (ar.IsReading)
            {
                try
                {
                    // A parse failure is swallowed, leaving over_price unchanged; over_price_ex
                    // below still gets the raw string.
                    pTable.SetValue(row, (int)FieldId.over_price, Convert.ToInt32(str));
                }
                catch { }
                pTable.SetValue(row, (int)FieldId.over_price_ex, str);
            }
            // over_price then takes its own numeric slot after the string form, as in the zone
            // version.
            pTable.SerializeEmzValue(ar, row, (int)FieldId.over_price); // 金額上限

            pTable.SerializeEmzValue(ar, row, (int)FieldId.disc_balance); // 値引残り額印字有無

            pTable.SerializeEmzValue(ar, row, (int)FieldId.price_per_kg); // 100g/kg/100kg/個/本/枚/箱/袋
            // Skips seven slots: price_calc, price_conv, the four unit fields and unit_quantity,
            // matching the seven fields the zone version sends at this point.
            SkipEmzValue(ar, 7); // 576(分離)/550(加算)、入目、単位価格単位1/2、単位数量単位1/2、単位数量(g)

            pTable.SerializeEmzValue(ar, row, 6);
            // Skips the slot that carries raw field 16 in the zone version.
            SkipEmzValue(ar, 1);
            pTable.SerializeEmzValue(ar, row, 32);
            pTable.SerializeEmzValue(ar, row, 47);
            pTable.SerializeEmzNumStringValue(ar, row, (int)FieldId.package_form);           // 包装容器形態
            pTable.SerializeEmzValue(ar, row, (int)FieldId.pack_Kind_name);// 包装形態
            // One slot, where the zone version sends print_use_by.
            SkipEmzValue(ar, 1); // 使用期限文言有無
            pTable.SerializeEmzValue(ar, row, 89);

            // packing_material is sent directly, without the GetEMZFieldIndex lookup the zone
            // version does.
            pTable.SerializeEmzValue(ar, row, (int)FieldId.packing_material);     // 伝票発行容器重量

            pTable.SerializeEmzValue(ar, row, (int)FieldId.treatment); // 取り扱い
            // Skips seven slots: distribution, ageing, origin_flag, keep_date_flag,
            // michiyuki_flag, raw field 14 and use_code. This puts plant_flag in the same slot as
            // in the zone version.
            SkipEmzValue(ar, 7); // 店着日名～任意商品コード

            // 植物防疫法
            pTable.SerializeEmzValue(ar, row, (int)FieldId.plant_flag);
        }
        #endregion SVAB

        #endregion 転送
    }
}
