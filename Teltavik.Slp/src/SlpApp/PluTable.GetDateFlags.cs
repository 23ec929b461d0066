/*
 * Converts a PLU row's date and time print settings into the flag values used by several scale
 * models: SR3100, WM4000 and NET-4000, plus a delivery layout and a price layout for WPL5000. Each
 * method reads the raw flags and the shelf-life and best-before numbers from the row. The
 * zone-based methods read them per price zone through GetNumericZoneValue, and the WPL5000 methods
 * read them by field number through GetNumericValue. The two numbers then pass through
 * GetShelfLifeAndBestBefore, and every out parameter gets a default before switch statements
 * overwrite it for the raw values they recognize. The date flag mapping depends on the
 * MergeBBandDateFlag and UseDateFlagToUseSellByOrUseBy settings, tested in that order. Several
 * cases move the shelf-life days into nBestBefore or set either number to zero.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using LIB = Teltavik.Slp.Utils.SlpUtils;
using SYS = Teltavik.Slp.Setup;
using ZIP = ICSharpCode.SharpZipLib.Zip;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp {
  public partial class PluTable : SlpDbTable {
    #region 日付印字設定に基づいたフラグを取得する
    /// <summary>
    /// 日付印字設定に基づいたフラグを取得する(SR3100)
    /// </summary>
    /// <param name="nScaleId"></param>
    /// <param name="row"></param>
    /// <param name="aZoneValues"></param>
    /// <param name="nPriceZone"></param>
    /// <param name="nPackDateFlag"></param>
    /// <param name="nPackTimeFlag"></param>
    /// <param name="nTimeSourceFlag"></param>
    /// <param name="nBestBeforeFlag"></param>
    /// <param name="nExpiryTimeFlag"></param>
    /// <param name="nExpiryTimeSourceFlag"></param>
    /// <param name="nShelfLifeFlag"></param>
    /// <param name="nShelfLife"></param>
    /// <param name="nBestBefore"></param>
    void GetSrDateFlags(int nScaleId, DataRow row, 
      ArrayList aZoneValues, int nPriceZone, 
      out int nPackDateFlag, out int nPackTimeFlag, out int nTimeSourceFlag, 
      out int nBestBeforeFlag, out int nExpiryTimeFlag, out int nExpiryTimeSourceFlag, 
      out int nShelfLifeFlag, 
      out int nShelfLife, out int nBestBefore) {
      // Reads the four raw flags for the requested price zone from fields 4, 5, 18 and 8. Of
      // these, the best-before flag from field 18 is used only in the final branch, where both
      // settings are off.
      int wrkDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);   // 梱包日表示フラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkTimeFlag = GetNumericZoneValue(row, aZoneValues, 5, nPriceZone);   // 包装時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】
      int wrkBestBeforeFlag = GetNumericZoneValue(row, aZoneValues, 18, nPriceZone);  // 		消費期限用フラグフラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkExpiryTimeFlag = GetNumericZoneValue(row, aZoneValues, 8, nPriceZone);   // 		消費期限加工時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】

      // The day count comes from field 44 and the best-before value from field 56. Both are still
      // the raw values here, and the debug lines below record them that way.
      nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone); // 賞味期限日数
      nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone); // 賞味期限日付

      // nScaleId is used only in this debug line, next to the PLU number that GetRecordNo returns.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert SR DateFlag [PLU_NO={0}][SCALE_ID={1}]", GetRecordNo(row), nScaleId));
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  wrkDateFlag={0},  wrkBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}", wrkDateFlag, wrkBestBeforeFlag, nShelfLife, nBestBefore));

      // This call must come after the raw values are logged and before any switch. The mode cases
      // below copy nShelfLife into nBestBefore or set them to zero, and they work on whatever
      // values this call leaves behind.
      GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

      // 日付印字設定を色々変換
      nPackDateFlag = nShelfLifeFlag = 1;     // 梱包日表示フラグは「強制印字」にする
      // These lines give every out parameter a default, which satisfies C# definite assignment on
      // every path. Any raw value that no case matches keeps its default. For example, a time flag
      // of 9 leaves nPackTimeFlag and nTimeSourceFlag at 2, and the pack date and shelf-life flags
      // at 1.
      nPackTimeFlag = nTimeSourceFlag = nExpiryTimeFlag = nExpiryTimeSourceFlag = nBestBeforeFlag = 2;

      // Maps the raw pack time position to a position value and a time source value. Raw 1 gives 2
      // and 0, raw 2 gives 1 and 2, and raw 3 gives 1 and 1.
      switch (wrkTimeFlag) {
        case 0: // しない
          nPackTimeFlag = 0;
          nTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nPackTimeFlag = 2;
          nTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 2;
          break;
        case 3: // 日時欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 1;
          break;
      }

      // Same shape as the pack time mapping, but the source values for raw 2 and 3 are swapped.
      // Raw 2 gives expiry time source 1, and raw 3 gives source 2.
      switch (wrkExpiryTimeFlag) {
        case 0: // しない
          nExpiryTimeFlag = 0;
          nExpiryTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nExpiryTimeFlag = 2;
          nExpiryTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nExpiryTimeFlag = 1;
          nExpiryTimeSourceFlag = 1;
          break;
        case 3: // 日時欄下段
          nExpiryTimeFlag = 1;
          nExpiryTimeSourceFlag = 2;
          break;
      }

      // MergeBBandDateFlag is tested before UseDateFlagToUseSellByOrUseBy. When both settings are
      // on, the merge mapping applies and the SellBy/UseBy branch is never reached.
      if (LIB.GetSetting(SYS.SlpSettingId.MergeBBandDateFlag)) {
        // 消費期限は包装日付を使用する場合
        switch (wrkDateFlag) {
          // In merge mode one date flag drives both dates, and it accepts 0 to 7. Cases 0 to 2 set
          // both nBestBefore and nShelfLife to 0, whatever GetShelfLifeAndBestBefore returned.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 0;
            nBestBeforeFlag = 0;
            // For SR3100 the shelf-life flag becomes 2 here, while the pack date and best-before
            // flags become 0.
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：包装日付を使用）
            nPackDateFlag = 2; // 価格欄の中段右
            nBestBeforeFlag = nShelfLifeFlag = 2;
            nBestBefore = nShelfLife = 0;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = nShelfLifeFlag = 2;
            nBestBefore = nShelfLife = 0;
            break;
          // Cases 3 and 4 move the day count into nBestBefore and set nShelfLife to 0. For
          // example, 5 days give nBestBefore 5 and nShelfLife 0, which replaces any value read
          // from field 56.
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：消費期限）
            nShelfLifeFlag = 2;
            nPackDateFlag = 2;
            nBestBeforeFlag = 1;    // 価格欄中段左
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：消費期限）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          // Cases 5 and 6 keep the day count in nShelfLife with nShelfLifeFlag 1 and set only
          // nBestBefore to 0.
          case 5:     // 価格欄表示（梱包日：価格欄最上段右、消費期限：包装日付を使用）
            nPackDateFlag = 2;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          // Case 7 leaves both numbers as GetShelfLifeAndBestBefore returned them and sets all
          // three flags to 1.
          case 7:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }
      }
      else if (LIB.GetSetting(SYS.SlpSettingId.UseDateFlagToUseSellByOrUseBy)) {
        // SellByまたはUseBy印字モードの場合
        switch (wrkDateFlag) {
          // This branch accepts 0 to 6 and sets all three date flags together. Cases 0 to 2 leave
          // both numbers unchanged.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 0;
            nShelfLifeFlag = 0;
            nBestBeforeFlag = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：価格欄表示）
            nPackDateFlag = 2;      // 価格欄の中段右
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：商品名欄下段右）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          // Cases 3 and 4 set only nBestBefore to 0, so the day count survives in nShelfLife with
          // nShelfLifeFlag 1.
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：ゼロマーク無し）
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：ゼロマーク無し）
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          // Cases 5 and 6 move the days into nBestBefore, as merge cases 3 and 4 do. For example,
          // 7 days give nBestBefore 7 and nShelfLife 0.
          case 5:     // 価格欄表示（梱包日：価格欄右中段、消費期限：延長有効日付）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
        }
      }
      else {
        // 包装日付と消費期限は独立させる場合
        switch (wrkDateFlag) {
          // With both settings off, the date flag covers only the pack date and shelf-life flags
          // for raw values 0 to 4, and it never changes the two numbers. Raw 5 and above keep the
          // defaults of 1 and 1.
          case 0:     // 0：印字しない
            nPackDateFlag = 0;
            nShelfLifeFlag = 0;
            break;
          case 1:     // 1：印字する （価格欄短表示）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            break;
          case 2:     // 2：印字する （商品欄長表示）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            break;
          case 3:     // 3：印字する、消費期限が「0」日の場合は日付の後にゼロマークを印字
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            break;
          case 4:     // 4：印字する 及び This is best before{end} 文字列を印字
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }

        // Only this branch reads the separate best-before flag, and it swaps 1 and 2: raw 1 gives
        // 2 and raw 2 gives 1. Any other value keeps the default of 2.
        switch (wrkBestBeforeFlag) {
          case 0:
            nBestBeforeFlag = 0;
            break;
          case 1:
            nBestBeforeFlag = 2;
            break;
          case 2:
            nBestBeforeFlag = 1;
            break;
        }
      }
      // Records the converted date values so they can be compared with the raw ones logged before
      // the conversion. The time flags are not part of this line.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nPackDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}", 
        nPackDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore));
    }

    /// <summary>
    /// 日付印字設定に基づいたフラグを取得する(WM4000)
    /// </summary>
    /// <param name="nScaleId"></param>
    /// <param name="row"></param>
    /// <param name="aZoneValues"></param>
    /// <param name="nPriceZone"></param>
    /// <param name="nPackDateFlag"></param>
    /// <param name="nPackTimeFlag"></param>
    /// <param name="nTimeSourceFlag"></param>
    /// <param name="nBestBeforeFlag"></param>
    /// <param name="nExpiryTimeFlag"></param>
    /// <param name="nExpiryTimeSourceFlag"></param>
    /// <param name="nShelfLifeFlag"></param>
    /// <param name="nShelfLife"></param>
    /// <param name="nBestBefore"></param>
    void GetWm4000DateFlags(int nScaleId, DataRow row,
      ArrayList aZoneValues, int nPriceZone,
      out int nPackDateFlag, out int nPackTimeFlag, out int nTimeSourceFlag,
      out int nBestBeforeFlag, out int nExpiryTimeFlag, out int nExpiryTimeSourceFlag,
      out int nShelfLifeFlag,
      out int nShelfLife, out int nBestBefore) {
      // Reads the same zone fields as the SR3100 conversion. The differences between the two
      // methods are in the defaults and in a few mapped values below.
      int wrkDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);   // 梱包日表示フラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkTimeFlag = GetNumericZoneValue(row, aZoneValues, 5, nPriceZone);   // 包装時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】
      int wrkBestBeforeFlag = GetNumericZoneValue(row, aZoneValues, 18, nPriceZone);  // 		消費期限用フラグフラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkExpiryTimeFlag = GetNumericZoneValue(row, aZoneValues, 8, nPriceZone);   // 		消費期限加工時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】

      nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone); // 賞味期限日数
      nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone); // 賞味期限日付

      // nScaleId is used only here, for tracing, as in the SR3100 method.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert WM4000 DateFlag [PLU_NO={0}][SCALE_ID={1}]", GetRecordNo(row), nScaleId));
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  wrkDateFlag={0},  wrkBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}", wrkDateFlag, wrkBestBeforeFlag, nShelfLife, nBestBefore));

      // The same ordering rule applies as for SR3100: the mode cases below move or set to zero the
      // values this call returns, not the logged raw ones.
      GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

      // 日付印字設定を色々変換
      nPackDateFlag = nShelfLifeFlag = 1;     // 梱包日表示フラグは「強制印字」にする
      // These defaults differ from SR3100. Pack time, time source and expiry time start at 0, so
      // an unrecognized time flag yields 0 rather than 2. Expiry time source and best-before start
      // at 2.
      nPackTimeFlag = nTimeSourceFlag = nExpiryTimeFlag = 0;
      nExpiryTimeSourceFlag = nBestBeforeFlag = 2;

      // Same pack time mapping as SR3100: raw 1 gives 2 and 0, raw 2 gives 1 and 2, and raw 3
      // gives 1 and 1.
      switch (wrkTimeFlag) {
        case 0: // しない
          nPackTimeFlag = 0;
          nTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nPackTimeFlag = 2;
          nTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 2;
          break;
        case 3: // 日時欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 1;
          break;
      }

      // For raw 2 this differs from SR3100: it gives 0 and 0, the same as raw 0, rather than 1 and
      // 1.
      switch (wrkExpiryTimeFlag) {
        case 0: // しない
          nExpiryTimeFlag = 0;
          nExpiryTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nExpiryTimeFlag = 2;
          nExpiryTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nExpiryTimeFlag = 0;
          nExpiryTimeSourceFlag = 0;
          break;
        case 3: // 日時欄下段
          nExpiryTimeFlag = 1;
          nExpiryTimeSourceFlag = 2;
          break;
      }

      // The merge mapping matches SR3100 apart from case 0.
      if (LIB.GetSetting(SYS.SlpSettingId.MergeBBandDateFlag)) {
        // 消費期限は包装日付を使用する場合
        switch (wrkDateFlag) {
          // Case 0 also sets nShelfLifeFlag to 0 here, so all three flags and both numbers come
          // out as 0.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 0;
            nBestBeforeFlag = 0;
            nShelfLifeFlag = 0;
            nBestBefore = 0;
            nShelfLife = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：包装日付を使用）
            nPackDateFlag = 2; // 価格欄の中段右
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = 0;
            nShelfLife = 0;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = 0;
            nShelfLife = 0;
            break;
          // Cases 3 and 4 move the days into nBestBefore. For example, 10 days give nBestBefore 10
          // and nShelfLife 0.
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：消費期限）
            nPackDateFlag = 2;
            nBestBeforeFlag = 1;    // 価格欄中段左
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：消費期限）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          // Cases 5 and 6 set only nBestBefore to 0, and case 7 leaves both numbers as they were
          // returned.
          case 5:     // 価格欄表示（梱包日：価格欄最上段右、消費期限：包装日付を使用）
            nPackDateFlag = 2;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          case 7:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }
      }
      else if (LIB.GetSetting(SYS.SlpSettingId.UseDateFlagToUseSellByOrUseBy)) {
        // SellByまたはUseBy印字モードの場合
        switch (wrkDateFlag) {
          // The SellBy/UseBy mapping is the same as for SR3100. Raw 0 sets all three flags to 0,
          // and raw 7 and above keep the defaults.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 0;
            nShelfLifeFlag = 0;
            nBestBeforeFlag = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：価格欄表示）
            nPackDateFlag = 2;      // 価格欄の中段右
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：商品名欄下段右）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：ゼロマーク無し）
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：ゼロマーク無し）
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          case 5:     // 価格欄表示（梱包日：価格欄右中段、消費期限：延長有効日付）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
        }
      }
      else {
        // 包装日付と消費期限は独立させる場合
        switch (wrkDateFlag) {
          // The independent mapping is the same as for SR3100, and the two numbers are left
          // unchanged.
          case 0:     // 0：印字しない
            nPackDateFlag = 0;
            nShelfLifeFlag = 0;
            break;
          case 1:     // 1：印字する （価格欄短表示）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            break;
          case 2:     // 2：印字する （商品欄長表示）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            break;
          case 3:     // 3：印字する、消費期限が「0」日の場合は日付の後にゼロマークを印字
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            break;
          case 4:     // 4：印字する 及び This is best before{end} 文字列を印字
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }

        // Raw 1 and 2 are swapped, as in SR3100. Values outside 0 to 2 keep the default of 2.
        switch (wrkBestBeforeFlag) {
          case 0:
            nBestBeforeFlag = 0;
            break;
          case 1:
            nBestBeforeFlag = 2;
            break;
          case 2:
            nBestBeforeFlag = 1;
            break;
        }
      }
      // Logs the converted values after the mode mapping, in the same format as the SR3100 method.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nPackDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}",
        nPackDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore));
    }

    /// <summary>
    /// 日付印字設定に基づいたフラグを取得する(NET-4000)
    /// </summary>
    /// <param name="nScaleId"></param>
    /// <param name="row"></param>
    /// <param name="aZoneValues"></param>
    /// <param name="nPriceZone"></param>
    /// <param name="nPackDateFlag"></param>
    /// <param name="nPackDateSourceFlag"></param>
    /// <param name="nPackTimeFlag"></param>
    /// <param name="nPackTimeSourceFlag"></param>
    /// <param name="nExpiryTimeFlag"></param>
    /// <param name="nShelfLifeFlag"></param>
    /// <param name="nExpiryTimeSourceFlag"></param>
    /// <param name="nShelfLife"></param>
    /// <param name="nBestBefore"></param>
    /// <param name="nBestBeforeFlag"></param>
    /// <param name="nOpenPriceFlag"></param>
    /// <param name="nForcedTareFlag"></param>
    /// <param name="n2ndLabelFlag"></param>
    public void GetUni7DateFlag(int nScaleId, DataRow row, 
      ArrayList aZoneValues, int nPriceZone, // ゾーン５の情報。切り替わる場合はゾーン６の情報。６は６で、７の情報
      out int nPackDateFlag, out int nPackDateSourceFlag, out int nPackTimeFlag, out int nPackTimeSourceFlag, // 包装日
      out int nExpiryTimeFlag, out int nShelfLifeFlag, out int nExpiryTimeSourceFlag, out int nShelfLife, // 消費期限
      out int nBestBefore, out int nBestBeforeFlag,
      out int nOpenPriceFlag, out int nForcedTareFlag, out int n2ndLabelFlag) {
      // Reads the four date flags from the same zone fields as the other zone-based conversions.
      int wrkDateFlag = GetNumericZoneValue(row, aZoneValues, 4, nPriceZone);   // 梱包日表示フラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkTimeFlag = GetNumericZoneValue(row, aZoneValues, 5, nPriceZone);   // 包装時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】
      int wrkBestBeforeFlag = GetNumericZoneValue(row, aZoneValues, 18, nPriceZone);  // 		消費期限用フラグフラグ【0:しない　1:価格欄表示　2:商品名欄表示】
      int wrkExpiryTimeFlag = GetNumericZoneValue(row, aZoneValues, 8, nPriceZone);   // 		消費期限加工時刻用フラグ【0:しない　1:価格欄下段　2:商品名欄下段　3:日時欄下段】
      // Fields 7, 9 and 10 feed nOpenPriceFlag, nForcedTareFlag and n2ndLabelFlag. Only the last
      // of these is converted in every mode.
      int openPriceFlag = GetNumericZoneValue(row, aZoneValues, 7, nPriceZone); // NULLのため直さないと消えてしまうので
      int forcedTareFlag = GetNumericZoneValue(row, aZoneValues, 9, nPriceZone); // NULLのため直さないと消えてしまうので
      int forcedNoGirlingFlag = GetNumericZoneValue(row, aZoneValues, 10, nPriceZone); // NULLのため直さないと消えてしまうので

      nShelfLife = GetNumericZoneValue(row, aZoneValues, 44, nPriceZone); // 賞味期限日数
      nBestBefore = GetNumericZoneValue(row, aZoneValues, 56, nPriceZone); // 賞味期限日付
      // Saves the raw field 44 value before GetShelfLifeAndBestBefore can change nShelfLife. The
      // ChangeFlagWhenShelfLifeZero checks below test this raw count, not the adjusted one.
      int orgShelfLife = nShelfLife;

      // nScaleId is used only in this trace line.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert Net4 DateFlag [PLU_NO={0}][SCALE_ID={1}]", GetRecordNo(row), nScaleId));
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  wrkDateFlag={0},  wrkBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}", wrkDateFlag, wrkBestBeforeFlag, nShelfLife, nBestBefore));

      // Runs after the raw values are saved and logged, and before the mode cases move or set to
      // zero the returned numbers.
      GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

      // 日付印字設定を色々変換
      nPackDateFlag = nPackDateSourceFlag = nForcedTareFlag = n2ndLabelFlag = nShelfLifeFlag = 1;     // 梱包日表示フラグは「強制印字」にする
      // nPackTimeSourceFlag and nExpiryTimeSourceFlag are assigned only here, so they are always
      // returned as 2. nForcedTareFlag keeps 1 and nOpenPriceFlag keeps 0 unless the independent
      // branch changes them. n2ndLabelFlag is always overwritten at the end.
      nPackTimeFlag = nPackTimeSourceFlag = nExpiryTimeFlag = nExpiryTimeSourceFlag = nBestBeforeFlag = 2;
      nOpenPriceFlag = 0;

      // ここはそのまま
      switch (wrkTimeFlag) {
        // NET-4000 uses a different value set from the other models. Raw 0 and 2 give 2, raw 1
        // gives 0 and raw 3 gives 1, and no time source is set.
        case 0: // しない
          nPackTimeFlag = 2;
          break;
        case 1: // 価格欄下段
          nPackTimeFlag = 0;
          break;
        case 2: // 商品名欄下段
          nPackTimeFlag = 2;
          break;
        case 3: // 日時欄下段
          nPackTimeFlag = 1;
          break;
      }

      // ここはそのまま
      switch (wrkExpiryTimeFlag) {
        // Raw 0 and 3 give 2, raw 1 gives 0 and raw 2 gives 1. As with pack time, the source flag
        // keeps its default.
        case 0: // しない
          nExpiryTimeFlag = 2;
          break;
        case 1: // 価格欄下段
          nExpiryTimeFlag = 0;
          break;
        case 2: // 商品名欄下段
          nExpiryTimeFlag = 1;
          break;
        case 3: // 日時欄下段
          nExpiryTimeFlag = 2;
          break;
      }

      if (LIB.GetSetting(SYS.SlpSettingId.MergeBBandDateFlag)) {
        // 消費期限は包装日付を使用する場合
        switch (wrkDateFlag) {
          // Unlike the other models, case 0 here sets all three flags to 1 rather than 0. Every
          // merge case also stores its own raw number, 0 to 7, in nPackDateSourceFlag.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            nShelfLife = 0;
            nPackDateSourceFlag = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：包装日付を使用）
            nPackDateFlag = 2; // 価格欄の中段右
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = 0;
            nShelfLife = 0;
            nPackDateSourceFlag = 1;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = 0;
            nShelfLife = 0;
            nPackDateSourceFlag = 2;
            break;
          // Cases 3 and 4 move the days into nBestBefore and set nShelfLife to 0. For example, 4
          // days give nBestBefore 4 and nShelfLife 0.
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：消費期限）
            nShelfLifeFlag = 2;
            nPackDateFlag = 2;
            nBestBeforeFlag = 1;    // 価格欄中段左
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            nPackDateSourceFlag = 3;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：消費期限）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            nPackDateSourceFlag = 4;
            break;
          // Cases 5 and 6 set only nBestBefore to 0. Case 7 keeps both numbers and sets all three
          // flags to 1.
          case 5:     // 価格欄表示（梱包日：価格欄最上段右、消費期限：包装日付を使用）
            nPackDateFlag = 2;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            nPackDateSourceFlag = 5;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            nPackDateSourceFlag = 6;
            break;
          case 7:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 1;
            nPackDateSourceFlag = 7;
            break;
        }
      }
      else if (LIB.GetSetting(SYS.SlpSettingId.UseDateFlagToUseSellByOrUseBy)) {
        // SellByまたはUseBy印字モードの場合
        switch (wrkDateFlag) {
          // Raw 0 falls through to case 1, so in this mode 0 maps like the price area case instead
          // of switching the dates off. This branch never sets nPackDateSourceFlag, so it keeps
          // its default of 1.
          case 0:
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：価格欄表示）
            nPackDateFlag = 2;      // 価格欄の中段右
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：商品名欄下段右）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 2;
            break;
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：ゼロマーク無し）
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：ゼロマーク無し）
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            nBestBeforeFlag = 2;
            nBestBefore = 0;
            break;
          case 5:     // 価格欄表示（梱包日：価格欄右中段、消費期限：延長有効日付）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nBestBeforeFlag = 1;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
        }
      }
      else {
        // 包装日付と消費期限は独立させる場合
        switch (wrkDateFlag) {
          // Case 0 keeps the pack date flag at 1. The shelf-life flag becomes 2 only when
          // ChangeFlagWhenShelfLifeZero is on and the raw days were 0. For example, raw 0 days
          // with the setting on give 2, and raw 3 days give 1.
          case 0:     // 0：印字しない
            nPackDateFlag = 1;
            if (LIB.GetSetting(SYS.SlpSettingId.ChangeFlagWhenShelfLifeZero) && (orgShelfLife == 0))
              nShelfLifeFlag = 2;
            else
              nShelfLifeFlag = 1;
            nPackDateSourceFlag = 0;
            break;
          // Cases 1 and 2 always set the shelf-life flag to 2, and each stores its raw number in
          // nPackDateSourceFlag.
          case 1:     // 1：印字する （価格欄短表示）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            nPackDateSourceFlag = 1;
            break;
          case 2:     // 2：印字する （商品欄長表示）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            nPackDateSourceFlag = 2;
            break;
          // Applies the same zero-day rule as case 0, and it again tests the saved raw count
          // rather than the adjusted nShelfLife.
          case 3:     // 3：印字する、消費期限が「0」日の場合は日付の後にゼロマークを印字
            nPackDateFlag = 2;
            if (LIB.GetSetting(SYS.SlpSettingId.ChangeFlagWhenShelfLifeZero) && (orgShelfLife == 0))
              nShelfLifeFlag = 2;
            else
              nShelfLifeFlag = 1;
            nPackDateSourceFlag = 3;
            break;
          // Case 4 applies the same zero-day rule and stores 4 as the pack date source.
          case 4:     // 4：印字する 及び This is best before{end} 文字列を印字
            nPackDateFlag = 1;
            if (LIB.GetSetting(SYS.SlpSettingId.ChangeFlagWhenShelfLifeZero) && (orgShelfLife == 0))
              nShelfLifeFlag = 2;
            else
              nShelfLifeFlag = 1;
            nPackDateSourceFlag = 4;
            break;
        }

        // Raw 0 and 1 both give 2, and raw 2 gives 1. Unlike SR3100 and WM4000, raw 0 does not set
        // the best-before flag to 0.
        switch (wrkBestBeforeFlag) {
          case 0:
            nBestBeforeFlag = 2;
            break;
          case 1:
            nBestBeforeFlag = 2;
            break;
          case 2:
            nBestBeforeFlag = 1;
            break;
        }

        // The open price flag becomes 1 only for raw 1, and raw 0 and 2 give 0. This mapping and
        // the forced tare mapping run only in the independent branch.
        switch (openPriceFlag) {
          case 0:
              nOpenPriceFlag = 0;
              break;
          case 1:
              nOpenPriceFlag = 1;
              break;
          case 2:
              nOpenPriceFlag = 0;
              break;
        }

        // The forced tare flag becomes 1 only for raw 1. Raw 0 and 2 give 2, and any other value
        // keeps the default of 1.
        switch (forcedTareFlag) {
          case 0:
            nForcedTareFlag = 2;
            break;
          case 1:
            nForcedTareFlag = 1;
            break;
          case 2:
             nForcedTareFlag = 2;
            break;
        }
      }

      // Runs in every mode. Raw 0 becomes 2, and any other value passes through unchanged: 1 stays
      // 1 and 5 stays 5.
      if (forcedNoGirlingFlag == 0) {  // 未編集の場合
        n2ndLabelFlag = 2;
      } else {  // 編集済みの場合
        n2ndLabelFlag = forcedNoGirlingFlag;
      }

      // Logs only the date-related results. The open price, forced tare and second label flags are
      // not included.
      theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nPackDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}", 
        nPackDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore));
    }

    /// <summary>
    /// 日付印字設定を色々変換 WPL5000用
    /// </summary>
    /// <param name="drow"></param>
    /// <param name="bFirst"></param>
    /// <param name="nPackDateFlag"></param>
    /// <param name="nPackTimeFlag"></param>
    /// <param name="nTimeSourceFlag"></param>
    /// <param name="nBestBeforeFlag"></param>
    /// <param name="nExpiryTimeFlag"></param>
    /// <param name="nExpiryTimeSourceFlag"></param>
    /// <param name="nShelfLifeFlag"></param>
    /// <param name="nShelfLife"></param>
    /// <param name="nBestBefore"></param>
    void GetWPL5000DeliveryDateFlags(DataRow drow, bool bFirst,
       out int nPackDateFlag,        // 包装日表示标志【0:不显示　1:强制显示　2:不设定】
       out int nPackTimeFlag,        // 包装日期时刻用标志【0:不设定　1:不显示　2:商品名栏表示　3:生产时刻用位置】
       out int nTimeSourceFlag,      // 包装日期时刻组合标志【0:不设定　1:时刻（时分）　2:时刻（时分+１２小时制）】
       out int nBestBeforeFlag,      // 消费期限用旗帜【0:不设定　1:不显示　2:最美味记号用　3:销售截至日记号用　４:时刻用］単項目のみ
       out int nExpiryTimeFlag,      // 消費期限加工時刻用フラグ【0:不設定 1:しない　2:価格欄表示　3:商品名欄表示　4:日時欄表示】
       out int nExpiryTimeSourceFlag,// 消費期限加工時刻組合せフラグ【0:不設定　1:時刻（時分）　2:時刻（時分＋１２時間制）】
       out int nShelfLifeFlag,       // 消費期限表示フラグ【0:不設定　1:石除しない　2:１行目に表示する１週日数形式　3:２行目に表示する１週日数形式　4:１行目に表示する１週間表示形式　5:２行目に表示する１週間形式】
       out int nShelfLife,           // 賞味期限日数
       out int nBestBefore) {        // 賞味期限年月日

      // bFirst selects which field numbers hold the values. The first layout reads fields 4, 5, 8,
      // 44 and 56, the other reads 1, 2, 3, 5 and 8, both directly from the row without a price
      // zone.
      int wrkDateFlag, wrkTimeFlag, wrkBestBeforeFlag, wrkExpiryTimeFlag;
      if (bFirst) {
        wrkDateFlag = GetNumericValue(drow, 4);             // 包装日表示标志
        wrkTimeFlag = GetNumericValue(drow, 5);             // 包装日期时刻组合标志
        wrkBestBeforeFlag = GetNumericValue(drow, 8);       // 销售截至日标志
        nShelfLife = GetNumericValue(drow, 44);             // 消费期限日数
        nBestBefore = GetNumericValue(drow, 56);            // 消费期限年月日
      } else {
        wrkDateFlag = GetNumericValue(drow, 1);             // 包装日表示标志
        wrkTimeFlag = GetNumericValue(drow, 2);             // 包装日期时刻组合标志
        wrkBestBeforeFlag = GetNumericValue(drow, 3);       // 销售截至日标志
        nShelfLife = GetNumericValue(drow, 5);              // 消费期限日数
        nBestBefore = GetNumericValue(drow, 8);             // 消费期限年月日
      }
      // No separate expiry time field is read. The best-before flag value drives the expiry time
      // mapping, and wrkBestBeforeFlag has no other use in this method.
      wrkExpiryTimeFlag = wrkBestBeforeFlag;                // 消费期限加工时刻组合标志

      // Runs before the flag mapping. Unlike the other methods, nothing below changes the two
      // numbers it returns.
      GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

      // 日付印字設定を色々変換
      nPackTimeFlag = nTimeSourceFlag = nExpiryTimeFlag = 0;
      // nExpiryTimeSourceFlag and nBestBeforeFlag are assigned only here, so this method always
      // returns them as 0.
      nPackDateFlag = nShelfLifeFlag = 1;     // 梱包日表示フラグは「強制印字」にする
      nExpiryTimeSourceFlag = nBestBeforeFlag = 0;

      // Same pack time mapping as SR3100: raw 1 gives 2 and 0, raw 2 gives 1 and 2, and raw 3
      // gives 1 and 1.
      switch (wrkTimeFlag) {
        case 0: // しない
          nPackTimeFlag = 0;
          nTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nPackTimeFlag = 2;
          nTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 2;
          break;
        case 3: // 日時欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 1;
          break;
      }

      // Raw 1 gives 2 and raw 3 gives 1. Raw 0, raw 2 and any other value leave the expiry time
      // flag at 0.
      switch (wrkExpiryTimeFlag) {
        case 0: // しない
          nExpiryTimeFlag = 0;
          break;
        case 1: // 価格欄下段
          nExpiryTimeFlag = 2;
          break;
        case 2: // 商品名欄下段
          nExpiryTimeFlag = 0;
          break;
        case 3: // 日時欄下段
          nExpiryTimeFlag = 1;
          break;
      }

      // No settings are consulted here: the date flag alone sets the pack date and shelf-life
      // flags. The default case makes any value outside 0 to 4 behave like 0, so raw 7 gives 0 and
      // 0.
      switch (wrkDateFlag) {
        case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
          nPackDateFlag = 0;
          nShelfLifeFlag = 0;
          break;
        case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：価格欄表示）
          nPackDateFlag = 2;      // 価格欄の中段右
          nShelfLifeFlag = 2;
          break;
        case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：商品名欄下段右）
          nPackDateFlag = 1;
          nShelfLifeFlag = 2;
          break;
        case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：ゼロマーク無し）
          nPackDateFlag = 2;
          nShelfLifeFlag = 1;
          break;
        case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：ゼロマーク無し）
          nPackDateFlag = 1;
          nShelfLifeFlag = 1;
          break;
        default:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
          nPackDateFlag = 0;
          nShelfLifeFlag = 0;
          break;
      }
      return;
    }

    /// <summary>
    /// 賞味期限関連フラグ設定 WPL5000用
    /// </summary>
    /// <param name="drow"></param>
    /// <param name="nPackDateFlag"></param>
    /// <param name="nPackTimeFlag"></param>
    /// <param name="nTimeSourceFlag"></param>
    /// <param name="nBestBeforeFlag"></param>
    /// <param name="nExpiryTimeFlag"></param>
    /// <param name="nExpiryTimeSourceFlag"></param>
    /// <param name="nShelfLifeFlag"></param>
    /// <param name="nShelfLife"></param>
    /// <param name="nBestBefore"></param>
    void GetWPL5000PriceDateFlags(DataRow drow,
       out int nPackDateFlag,        // 包装日表示标志【0:不显示　1:强制显示　2:不设定】
       out int nPackTimeFlag,        // 包装日期时刻用标志【0:不设定　1:不显示　2:商品名栏表示　3:生产时刻用位置】
       out int nTimeSourceFlag,      // 包装日期时刻组合标志【0:不设定　1:时刻（时分）　2:时刻（时分+１２小时制）】
       out int nBestBeforeFlag,      // 消费期限用旗帜【0:不设定　1:不显示　2:最美味记号用　3:销售截至日记号用　４:时刻用］単項目のみ
       out int nExpiryTimeFlag,      // 消費期限加工時刻用フラグ【0:不設定 1:しない　2:価格欄表示　3:商品名欄表示　4:日時欄表示】
       out int nExpiryTimeSourceFlag,// 消費期限加工時刻組合せフラグ【0:不設定　1:時刻（時分）　2:時刻（時分＋１２時間制）】
       out int nShelfLifeFlag,       // 消費期限表示フラグ【0:不設定　1:石除しない　2:１行目に表示する１週日数形式　3:２行目に表示する１週日数形式　4:１行目に表示する１週間表示形式　5:２行目に表示する１週間形式】
       out int nShelfLife,           // 賞味期限日数
       out int nBestBefore) {        // 賞味期限年月日

      // Reads fields 3, 40, 8 and 5 for the date, time, best-before and expiry time flags. Fields
      // 12 and 17 supply the two numbers, all read directly from the row.
      int wrkDateFlag = GetNumericValue(drow, 3);   // 包装日表示标志
      int wrkTimeFlag = GetNumericValue(drow, 40);  // 包装日期时刻组合标志
      int wrkBestBeforeFlag = GetNumericValue(drow, 8); // 销售截至日标志
      int wrkExpiryTimeFlag = GetNumericValue(drow, 5);     // 消费期限加工时刻组合标志

      nShelfLife = GetNumericValue(drow, 12);       // 消费期限日数
      nBestBefore = GetNumericValue(drow, 17);      // 消费期限年月日

      // Runs before the mode cases, which move or set to zero the numbers this call returns.
      GetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

      // 日付印字設定を色々変換
      nPackTimeFlag = nTimeSourceFlag = nExpiryTimeFlag = 0;
      // Same defaults as WM4000. Unrecognized time values yield 0, and unrecognized best-before
      // values yield 2.
      nPackDateFlag = nShelfLifeFlag = 1;     // 梱包日表示フラグは「強制印字」にする
      nExpiryTimeSourceFlag = nBestBeforeFlag = 2;

      // Matches the other models except for raw 2, which gives nPackTimeFlag 0 with time source 2.
      switch (wrkTimeFlag) {
        case 0: // しない
          nPackTimeFlag = 0;
          nTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nPackTimeFlag = 2;
          nTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nPackTimeFlag = 0;
          nTimeSourceFlag = 2;
          break;
        case 3: // 日時欄下段
          nPackTimeFlag = 1;
          nTimeSourceFlag = 1;
          break;
      }

      // Same expiry mapping as WM4000: raw 2 gives 0 and 0, the same as raw 0.
      switch (wrkExpiryTimeFlag) {
        case 0: // しない
          nExpiryTimeFlag = 0;
          nExpiryTimeSourceFlag = 0;
          break;
        case 1: // 価格欄下段
          nExpiryTimeFlag = 2;
          nExpiryTimeSourceFlag = 0;
          break;
        case 2: // 商品名欄下段
          nExpiryTimeFlag = 0;
          nExpiryTimeSourceFlag = 0;
          break;
        case 3: // 日時欄下段
          nExpiryTimeFlag = 1;
          nExpiryTimeSourceFlag = 2;
          break;
      }

      // This method has only two modes. UseDateFlagToUseSellByOrUseBy is not consulted, so
      // whenever merge is off the independent mapping applies.
      if (LIB.GetSetting(SYS.SlpSettingId.MergeBBandDateFlag)) {
        // 消費期限は包装日付を使用する場合
        switch (wrkDateFlag) {
          // Case 0 sets all three flags and both numbers to 0, as in WM4000.
          case 0:     // 印字しない（梱包日：印字しない、消費期限：消費期限）
            nPackDateFlag = 0;
            nBestBeforeFlag = 0;
            nShelfLifeFlag = 0;
            nBestBefore = nShelfLife = 0;
            break;
          case 1:     // 価格欄表示（梱包日：価格欄表示、消費期限：包装日付を使用）
            nPackDateFlag = 2; // 価格欄の中段右
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife = 0;
            break;
          case 2:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife = 0;
            break;
          // Cases 3 and 4 move the days into nBestBefore. For example, 3 days give nBestBefore 3
          // and nShelfLife 0.
          case 3:     // 価格欄表示（梱包日：価格欄右中段、消費期限：消費期限）
            nPackDateFlag = 2;
            nBestBeforeFlag = 1;    // 価格欄中段左
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          case 4:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：消費期限）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 2;
            nBestBefore = nShelfLife;
            nShelfLife = 0;
            break;
          // Cases 5 and 6 set only nBestBefore to 0, and case 7 keeps both numbers.
          case 5:     // 価格欄表示（梱包日：価格欄最上段右、消費期限：包装日付を使用）
            nPackDateFlag = 2;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          case 6:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：包装日付を使用）
            nPackDateFlag = 1;
            nBestBeforeFlag = 2;
            nShelfLifeFlag = 1;
            nBestBefore = 0;
            break;
          case 7:     // 商品名欄表示（梱包日：商品名欄下段右、消費期限：延長有効日付）
            nPackDateFlag = 1;
            nBestBeforeFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }
      }
      else {
        // 包装日付と消費期限は独立させる場合
        switch (wrkDateFlag) {
          // Date flag values 0 to 4 set only the pack date and shelf-life flags and leave both
          // numbers unchanged.
          case 0:     // 0：印字しない
            nPackDateFlag = 0;
            nShelfLifeFlag = 0;
            break;
          case 1:     // 1：印字する （価格欄短表示）
            nPackDateFlag = 2;
            nShelfLifeFlag = 2;
            break;
          case 2:     // 2：印字する （商品欄長表示）
            nPackDateFlag = 1;
            nShelfLifeFlag = 2;
            break;
          case 3:     // 3：印字する、消費期限が「0」日の場合は日付の後にゼロマークを印字
            nPackDateFlag = 2;
            nShelfLifeFlag = 1;
            break;
          case 4:     // 4：印字する 及び This is best before{end} 文字列を印字
            nPackDateFlag = 1;
            nShelfLifeFlag = 1;
            break;
        }

        // Raw 1 and 2 are swapped, as in SR3100 and WM4000. Values outside 0 to 2 keep the default
        // of 2.
        switch (wrkBestBeforeFlag) {
          case 0:
            nBestBeforeFlag = 0;
            break;
          case 1:
            nBestBeforeFlag = 2;
            break;
          case 2:
            nBestBeforeFlag = 1;
            break;
        }
      }
      return;
    }
    #endregion
  }
}
