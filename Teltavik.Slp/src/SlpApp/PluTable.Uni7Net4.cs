/*
 * Maps one PLU record between the table's columns and a scale record in the UNI7 layout, and
 * converts scale date, time and flag codes into the table's own codes. SerializeScaleDataUni7
 * makes a single pass in which every Serialize or Skip call takes the next slot of the record, so
 * their order fixes the layout for both reading and writing. Values go to and from the row, or to
 * per-price-zone entries in aZoneValues through SetZoneValue and GetNumericZoneValue. On a read,
 * the date values collected during the pass go to SetUni7DateFlags, and the open price, forced
 * tare and second label flags go to SetChangeFieldValue; both store translated codes.
 * SetNet4DateFlags applies the same three setting-selected date rule sets to Sr2000 flag codes and
 * also sets the second print and open price flags.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
namespace Teltavik.Slp.SlpApp
{
	public partial class PluTable : ScaleDb.SlpDbTable
	{
        #region Date Flag

        /// <summary>
        /// Translates the date, time, shelf-life and best-before values read from a UNI7 scale into
        /// the table's codes and stores them for the given price zone. Pack time and expiry time
        /// are mapped first. SetShelfLifeAndBestBefore may then adjust the two day counts. After
        /// that, one of three rule sets picks the date flag: MergeBBandDateFlag is checked first,
        /// UseDateFlagToUseSellByOrUseBy second, and the plain rules apply when neither is on.
        /// nScaleId appears only in the debug log.
        /// </summary>
        private void SetUni7DateFlags(int nScaleId, DataRow row, ArrayList aZoneValues, int nPriceZone,
            int nPackDateFlag, int nPackDateSourceFlag,
            int nPackTimeFlag, int nPackTimeSourceFlag, int nExpiryTimeFlag, int nShelfLifeFlag, int nExpiryTimeSourceFlag,
            int nShelfLife, int nBestBefore, int nBestBeforeFlag)
        {
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert UNI7 DateFlag [PLU_NO={0}][SCALE_ID={1}]",
                GetRecordNo(row), nScaleId));

            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  nPackDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2}",
                nPackDateFlag, nBestBeforeFlag, nShelfLife));

            // Set Pack Time
            switch (nPackTimeFlag)
            {
                // Time flag 0 splits on the source flag: source 0 stores PackTimeNoPrint, and any
                // other source stores PackTimePluTableType_A. Flag values outside 0 to 2 match no
                // case, so TFLAG is left as it was.
                case 0:     // 0:No Print
                    if (nPackTimeSourceFlag == 0)
                        SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone, (int)SlpTimeFlag.PackTimeNoPrint);
                    else
                        SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone, (int)SlpTimeFlag.PackTimePluTableType_A);
                    break;
                case 1:     // 1:Run Time
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone, (int)SlpTimeFlag.PackTimeClockTime);
                    break;
                case 2:     // 2:PackTimeClockTimeRun
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone, (int)SlpTimeFlag.PackTimePluTableType_C);
                    break;
            }

            // Set Expiry Time
            switch (nExpiryTimeFlag)
            {
                // Same split as for pack time: source 0 gives ExpiryTimeNoPrint and any other
                // source gives ExpiryTimePluTableType_A. An expiry flag outside 0 to 2 leaves
                // EXPTIMEFLAG unchanged.
                case 0:     // 0:No Print
                    if (nExpiryTimeSourceFlag == 0)
                        SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimeNoPrint);
                    else
                        SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimePluTableType_A);
                    break;
                case 1:     // 1:Run Time
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimePluTableType_B);
                    break;
                case 2:     // 2:PackTimeClockTimeRun
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimeClockTime);
                    break;
            }

            // Set ShelfLife & Best Before
            SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

            // Starting value of the date flag; in the first two rule sets, any flag combination
            // that no branch lists keeps PackDateDefault. The day counts used below are the ones
            // after SetShelfLifeAndBestBefore has had its chance to change them through ref.
            int nDateFlag = (int)SlpPluDateFlag.PackDateDefault;

			// Mere Display
			if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
			{
                // Decision table over whether each of pack date, shelf life and best before is at
                // Print. All three at None gives NoPrint. Otherwise the set of flags at Print
                // picks the result, and pack date at Print turns a Default result into its
                // Constant form. For example, pack date Print, shelf life PrintName and best
                // before Print picks BestBeforeConstant.
                if (nPackDateFlag == (int)UniPluDateFlag.PackDate_None &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_None &&
                    nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_None)
                {
                    // Don't Print All
                    nDateFlag = (int)SlpPluDateFlag.NoPrint;
                }
                else if (nPackDateFlag != (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)UniPluDateFlag.BestBefore_Print)
                {
                    // Reached when no flag is at Print but not all three are None, for example
                    // pack date PrintName with shelf life and best before at None.
                    nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
                }
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)UniPluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
                }
                else if (nPackDateFlag != (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
                    // When best before prints and shelf life does not, the stored shelf life takes
                    // the best-before days, because this rule set writes SHELFLIFE but not
                    // BESTBEFORE; with nBestBefore 5, SHELFLIFE is stored as 5.
                    nShelfLife = nBestBefore;
                }
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
                    nShelfLife = nBestBefore;
                }
                else if (nPackDateFlag != (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)UniPluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeDefault;
                }
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)UniPluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeConstant;
                }
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
                {
                    // Shelf life and best before at Print with pack date not at Print matches none
                    // of these branches and keeps PackDateDefault.
                    nDateFlag = (int)SlpPluDateFlag.Constant;
                }

                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                if (nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
                else if (nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;

                // This rule set writes the date flag, the translated best-before flag and the
                // shelf life; the BESTBEFORE field keeps whatever it already held.
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
			}
            // Use Date Flag to use Sell By or Use By
			else if (SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy))
			{
                // Here every branch needs an exact match of Print or PrintName on all three flags.
                // A None on any flag, or any combination not listed, therefore leaves
                // PackDateDefault. The shelf life copies the best-before days only where best
                // before is at Print.
                if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
                    nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
				{
                    nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
                }
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
                    nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
                }
				else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
					nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print &&
					nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
				{
					nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
				}
				else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
					nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print &&
					nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
				{
					nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
				}
				else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
					nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
					nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
				{
					nDateFlag = (int)SlpPluDateFlag.ShelfLifeDefault;
					// Example: best before at Print with 7 days and the other two at PrintName
					// stores ShelfLifeDefault with SHELFLIFE 7, and BESTBEFORE is also written as
					// 7 below.
					nShelfLife = nBestBefore;
				}
				else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
					nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
					nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
				{
					nDateFlag = (int)SlpPluDateFlag.ShelfLifeConstant;
					nShelfLife = nBestBefore;
				}

                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                if (nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_Print)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
                else if (nBestBeforeFlag == (int)UniPluDateFlag.BestBefore_PrintName)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;

                // Unlike the merge rule set, this one writes BESTBEFORE as well as the date flag,
                // best-before flag and shelf life.
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFORE, nPriceZone, nBestBefore);
				SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
			}
			else
				// Original Operation for UNI.
			{
                // The plain rule set ignores the best-before flag when choosing the date flag.
                // Instead, it reads the pack date source flag for the case where pack date and
                // shelf life are both at PrintName.
                if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
                    nPackDateSourceFlag == (int)UniPluDateSourceFlag.Type_A)
				{
					nDateFlag = (int)SlpPluDateFlag.NoPrint;
				}
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName &&
                    nPackDateSourceFlag == (int)UniPluDateSourceFlag.PLU_Table)
				{
					nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
				}
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_Print &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_PrintName)
				{
					nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
				}
                else if (nPackDateFlag == (int)UniPluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)UniPluDateFlag.ShelfLife_Print)
				{
					nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
				}
				else
				{
					// Catches everything not matched above. This includes both flags at Print, any
					// None value, and both at PrintName with a source flag that is neither Type_A
					// nor PLU_Table.
					nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
				}
				
                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                switch (nBestBeforeFlag)
				{
                    // Only the two listed best-before codes are translated; any other value is
                    // stored as it came from the scale.
                    case (int)UniPluDateFlag.BestBefore_Print:
                        nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
						break;
                    case (int)UniPluDateFlag.BestBefore_PrintName:
                        nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;
						break;
				}				

                // original setting is used.
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
				SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFORE, nPriceZone, nBestBefore);
				SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
			}
            // Logs the final values, including shelf life and best before after any change made
            // above or by SetShelfLifeAndBestBefore.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}",
                nDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore));
        }
        /// <summary>
        /// Net4 counterpart of SetUni7DateFlags, using Sr2000 flag codes and the same three rule
        /// sets chosen by the same settings. It takes no source flags, so its time mapping has no
        /// split on the source, and its plain rule set always treats two PrintName flags as
        /// PackDateDefault. It also stores the second print and open price flags, which
        /// SetChangeFieldValue handles on the UNI7 path.
        /// </summary>
        private void SetNet4DateFlags(int nScaleId, DataRow row, ArrayList aZoneValues, int nPriceZone,
            int nPackDateFlag, int nPackTimeFlag, int nExpiryTimeFlag, int nShelfLifeFlag, int nShelfLife, 
            int nBestBefore, int nBestBeforeFlag, int n2ndPrintFlag, int nOpenPriceFlag)
        {
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("Convert Net4 DateFlag [PLU_NO={0}][SCALE_ID={1}]",
                GetRecordNo(row), nScaleId));

            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("  nPackDateFlag={0},  nShelfLifeFlag={1},  nBestBeforeFlag={2},  nShelfLife={3}",
                nPackDateFlag, nShelfLifeFlag, nBestBeforeFlag, nShelfLife));

            // Set Pack Time
            switch (nPackTimeFlag)
            {
                // Pack time values outside 0 to 2 match no case and leave TFLAG unchanged; there
                // is no source flag to consult for 0.
                case 0:         // 0:No Print
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone,
                        (int)SlpTimeFlag.PackTimeRunTime);
                    break;
                case 1:         // 1:ClockTime
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone, 
                        (int)SlpTimeFlag.PackTimeClockTime);
                    break;
                case 2:         // 2:RunTime
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TFLAG, nPriceZone,
                        (int)SlpTimeFlag.PackTimePluTableType_C);
                    break;
            }

            // Set Expiry Time
            switch (nExpiryTimeFlag)
            {
                // Here flag 0 maps to ExpiryTimeRunTime with no source flag to consult; values
                // outside 0 to 2 leave EXPTIMEFLAG unchanged.
                case 0:         // 0:No Print
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimeRunTime);
                    break;
                case 1:         // 1:ClockTime
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimePluTableType_B);
                    break;
                case 2:         // 2:RunTime
                    SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone, (int)SlpTimeFlag.ExpiryTimeClockTime);
                    break;
            }

            // Set ShelfLife & Best Before
            SetShelfLifeAndBestBefore(ref nShelfLife, ref nBestBefore);

            // Same starting value as in the UNI7 method; combinations that the first two rule sets
            // do not list keep it.
            int nDateFlag = (int)SlpPluDateFlag.PackDateDefault;

            // Mere Display
            if (SlpUtils.GetSetting(SlpSettingId.MergeBBandDateFlag))
            {
                // Same decision table as the UNI7 merge rules. None on all three gives NoPrint,
                // the set of flags at Print picks the family, and pack date at Print selects the
                // Constant form. Shelf life plus best before at Print, without pack date, keeps
                // the default.
                if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_None &&
                    nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_None &&
                    nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_None)
                {
                    // Don't Print All
                    nDateFlag = (int)SlpPluDateFlag.NoPrint;
                }
                else if (nPackDateFlag != (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
                }
                else if (nPackDateFlag != (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
                    // Best-before days replace the shelf life because this rule set stores
                    // SHELFLIFE only, never BESTBEFORE.
                    nShelfLife = nBestBefore;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag != (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
                    nShelfLife = nBestBefore;
                }
                else if (nPackDateFlag != (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeDefault;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag != (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeConstant;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.Constant;
                }

                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                if (nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
                else if (nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;

                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
            }
            // Use Date Flag to use Sell By or Use By
            else if (SlpUtils.GetSetting(SlpSettingId.UseDateFlagToUseSellByOrUseBy))
            {
                // Exact matches on Print and PrintName only; a None on any of the three flags
                // keeps PackDateDefault.
                if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName &&
                    nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_PrintName &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print &&
                        nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_PrintName &&
                         nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName &&
                         nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeDefault;
                    // Example: best before at Print with 3 days and the other two at PrintName
                    // gives SHELFLIFE 3, and BESTBEFORE is written as 3 as well.
                    nShelfLife = nBestBefore;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                        nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName &&
                        nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.ShelfLifeConstant;
                    nShelfLife = nBestBefore;
                }

                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                if (nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_Print)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
                else if (nBestBeforeFlag == (int)Sr2000PluDateFlag.BestBefore_PrintName)
                    nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;

                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFORE, nPriceZone, nBestBefore);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
            }
            else    // Original
            {
                // Without a source flag, pack date and shelf life both at PrintName always give
                // PackDateDefault, whereas the UNI7 plain rules can give NoPrint for that pair.
                if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_PrintName &&
                    nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateDefault;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_Print &&
                        nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_PrintName)
                {
                    nDateFlag = (int)SlpPluDateFlag.PackDateConstant;
                }
                else if (nPackDateFlag == (int)Sr2000PluDateFlag.PackDate_PrintName &&
                        nShelfLifeFlag == (int)Sr2000PluDateFlag.ShelfLife_Print)
                {
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeDefault;
                }
                else
                {
                    // Any other pair, including both at Print or any None value, ends here.
                    nDateFlag = (int)SlpPluDateFlag.BestBeforeConstant;
                }

                // The Scase does not write change these Flag values, because the scase interpretation of flag values is different.
                switch (nBestBeforeFlag)
                {
                    // Best-before codes other than these two are stored unchanged.
                    case (int)Sr2000PluDateFlag.BestBefore_Print:
                        nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintDate;
                        break;
                    case (int)Sr2000PluDateFlag.BestBefore_PrintName:
                        nBestBeforeFlag = (int)SlpBestBeforeDateFlag.PrintName;
                        break;
                }

                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.DATEFLG, nPriceZone, nDateFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFOREFLAG, nPriceZone, nBestBeforeFlag);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.BESTBEFORE, nPriceZone, nBestBefore);
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SHELFLIFE, nPriceZone, nShelfLife);
            }

            // Set Cancel & GSI Print
			if (n2ndPrintFlag == (int)SlpPluSecondPrintFlag.AlwaysPrint)
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SECONDPRINTFLAG, nPriceZone, (int)SlpPluSecondPrintFlag.NeverPrint);
            else
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SECONDPRINTFLAG, nPriceZone, n2ndPrintFlag);
            // Follows the second print flag mapping above, where AlwaysPrint is stored as
            // NeverPrint and every other value passes through. The open price flag arrives as an
            // Sr2000 remark code: only CanNotEntryOpenFixed gives UsePluData, and every other
            // value, zero included, gives Enable.
            if (nOpenPriceFlag == (int)Sr2000PluRemarkFlag.CanNotEntryOpenFixed)
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.OPENPRICE, nPriceZone, (int)SlpPluOpenPriceFlag.UsePluData);
            else
                SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.OPENPRICE, nPriceZone, (int)SlpPluOpenPriceFlag.Enable);

            // Logs the values after the rule set and SetShelfLifeAndBestBefore have applied.
            theApp.m_EventLog.LogDebug(GetType().Name, string.Format("    -> nDateFlag={0},  nBestBeforeFlag={1},  nShelfLife={2},  nBestBefore={3}",
                nDateFlag, nBestBeforeFlag, nShelfLife, nBestBefore));
        }

        /// <summary>
        /// Translates the open price, forced tare and second label flags read from a UNI7 record
        /// and stores them for the price zone. Each switch replaces only the codes it lists; a
        /// value that matches no case is stored unchanged.
        /// </summary>
        private void SetChangeFieldValue(DataRow row, ArrayList aZoneValues, int nPriceZone, int nOpenPriceFlag, int nForcedTareFlag, int n2ndLabelFlag)
        {
            // Open Price Flag
            switch (nOpenPriceFlag)
            {
                // ZeroPriceInvalid from the scale is stored as UsePluData.
                case (int)SlpPluOpenPriceFlag.ZeroPriceInvalid:
                    nOpenPriceFlag = (int)SlpPluOpenPriceFlag.UsePluData;
                    break;
                case (int)SlpPluOpenPriceFlag.Enable:
                    nOpenPriceFlag = (int)SlpPluOpenPriceFlag.Enable;
                    break;
                case (int)SlpPluOpenPriceFlag.UsePluData:

                    // Only for the Thailand country version with EnableSupportOpenPriceRefer on is
                    // UsePluData stored as ZeroPriceInvalid. In that setup the two codes swap
                    // places between scale and table; elsewhere UsePluData stays as read.
                    if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Thailand)
                    {
                        if (SlpUtils.GetSetting(SlpSettingId.EnableSupportOpenPriceRefer))
                        {
                            // Change "UsePluData" to "ZeroPriceInvalid" in this version.
                            nOpenPriceFlag = (int)SlpPluOpenPriceFlag.ZeroPriceInvalid;
                        }
                    }
                    break;
            }
            SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.OPENPRICE, nPriceZone, nOpenPriceFlag);

            // Forced Tare
            switch (nForcedTareFlag)
            {
				// Both listed tare codes map to themselves, so every forced tare value is stored
				// exactly as read.
				case (int)SlpPluTareFlag.Ignore:
					nForcedTareFlag = (int)SlpPluTareFlag.Ignore;
					break;
				case (int)SlpPluTareFlag.UsePluData:
					nForcedTareFlag = (int)SlpPluTareFlag.UsePluData;
					break;
            }
            SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.FORCEDTARE, nPriceZone, nForcedTareFlag);

            // Cancel & GSI Print
            switch (n2ndLabelFlag)
            {
                case (int)SlpPluSecondPrintFlag.Print:
                    n2ndLabelFlag = (int)SlpPluSecondPrintFlag.Print;
                    break;
                // AlwaysPrint from the scale is stored as NeverPrint; Print and any other value
                // pass through.
                case (int)SlpPluSecondPrintFlag.AlwaysPrint:
                    n2ndLabelFlag = (int)SlpPluSecondPrintFlag.NeverPrint;
                    break;
            }
            SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SECONDPRINTFLAG, nPriceZone, n2ndLabelFlag);

        }
        #endregion
    
    #region Serialize
		/// <summary>serialize for UNI7 plu table.
		/// </summary>
		/// <param name="ar">arguments.</param>
		/// <param name="row">plu table row.</param>
		/// <param name="aZoneValues">array list to hold zone values.</param>
		public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues)
		{
			// Defaults to OK and changes only when an exception is caught below.
			SlpErrCode eSlpErrCode = SlpErrCode.OK;
			
			// Reads or writes one PLU record, depending on ar.IsReading or ar.IsWriting. Each
			// SerializeEmzValue, SerializeEmzValueDirect or SkipEmzValue call takes the next slot,
			// and SkipEmzValue with a count takes that many slots. Every branch below must
			// therefore take the same number of slots as its alternative, or every later field
			// shifts.
			try
			{
                int nDateFlagValue, nBestBeforeFlagValue, nPackTimeFlagValue;
                int nPackDateSourceFlagValue, nPackTimeSourceFlagValue;
                int nExpiryTimeFlagValue, nShelfLifeFlagValue, nExpiryTimeSourceFlagValue;
                int nShelfLife, nBestBefore;
                int nOpenPriceFlag;
                int nForcedTareFlag;
                int n2ndLabelFlag;

                // Price zone of the target scale, passed to every zoned read or write below.
                int nPriceZone = ar.m_Scale.m_nPriceZone;
                int nReadTmpValue = 0;
                // Taken from the PLUNO column before that column is serialized, so it holds the
                // row's value on entry; on a write, that is the record number of the PLU being
                // sent. It is passed to the preparation, allergen, ingredients and extra message
                // steps further down.
                int nCategoryNo = GetNumericValue(row, (int)PLU_FIELDS.PLUNO);

                // No. (3)
                SerializeEmzValue(ar, row, (int)PLU_FIELDS.PLUNO);

                // Category No. Link (67)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.ITEM, nPriceZone);

                // Date Flag (4), Best Before Flag (18), Short Date (44)
                GetUni7DateFlag(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone,
                    out nDateFlagValue, out nPackDateSourceFlagValue, out nPackTimeFlagValue, out nPackTimeSourceFlagValue, out nExpiryTimeFlagValue, out nShelfLifeFlagValue,
                    out nExpiryTimeSourceFlagValue, out nShelfLife, out nBestBefore, out nBestBeforeFlagValue,
                    out nOpenPriceFlag, out nForcedTareFlag, out n2ndLabelFlag);

                // GetUni7DateFlag fills these locals through out parameters in both directions.
                // Keeping each SerializeEmzValueDirect return value lets a read overwrite the
                // local with the value from the scale, while a write sends the local. The three
                // source flags are never serialized, so on a read they still hold what
                // GetUni7DateFlag produced.
                nDateFlagValue = SerializeEmzValueDirect(ar, nDateFlagValue);
                nPackTimeFlagValue = SerializeEmzValueDirect(ar, nPackTimeFlagValue);

                // Tray Tare Weight (46)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PACKTIME, nPriceZone);

                // Shelf Life Flag
                nShelfLifeFlagValue = SerializeEmzValueDirect(ar, nShelfLifeFlagValue);

                // Expiry Time Flag, Shelf Life
                nExpiryTimeFlagValue = SerializeEmzValueDirect(ar, nExpiryTimeFlagValue);
                // Slot order here is shelf-life flag, expiry time flag, then shelf life;
                // SetUni7DateFlags receives them by meaning, not by slot order.
                nShelfLife = SerializeEmzValueDirect(ar, nShelfLife);

                // Use By Time (45)
                if (ar.IsWriting && GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.EXPTIMEFLAG, nPriceZone) < (int)SlpTimeFlag.ExpiryTimePluTableType_B)
                {
                    // Don't write, if Time Flag is Disabled or NoPrint
                    nReadTmpValue = (int)SlpCommonOnOffFlag.Off;
                    // On a write, an EXPTIMEFLAG below ExpiryTimePluTableType_B in SlpTimeFlag
                    // order sends Off in the use-by time slot instead of EXPTIME. The test reads
                    // the row's stored zone flag, not nExpiryTimeFlagValue.
                    SerializeEmzValueDirect(ar, nReadTmpValue);
                }
                else
                {
                    // Every read, and any write whose stored expiry flag is
                    // ExpiryTimePluTableType_B or higher, transfers EXPTIME.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXPTIME, nPriceZone);
                }

                // Best Before Flag, Best Before
                nBestBeforeFlagValue = SerializeEmzValueDirect(ar, nBestBeforeFlagValue);
                nBestBefore = SerializeEmzValueDirect(ar, nBestBefore);

                // Only on a read, and only after the best-before days have been read, are all the
                // date values present, so SetUni7DateFlags runs here to store the translated
                // flags.
                if (ar.IsReading)
                {
                    // Set Date Flags
                    SetUni7DateFlags(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone,
                        nDateFlagValue, nPackDateSourceFlagValue, nPackTimeFlagValue, nPackTimeSourceFlagValue, nExpiryTimeFlagValue,
                        nShelfLifeFlagValue, nExpiryTimeSourceFlagValue, nShelfLife, nBestBefore, nBestBeforeFlagValue);
                }                

                // Pre-Pack_Bit.No (24)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRINTFLAG, nPriceZone);

                // Freezing Flag (28) - nouse
                SkipEmzValue(ar, 3);

                // Round Value1 (59), 2 (60), 3 (158)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LABFMT1, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LABFMT2, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LABELFMTNOPREP, nPriceZone);

                // Compulsory Flag, Compulsory Step (127), (128)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LINKPLUNO, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.DEPOSITFLAG, nPriceZone);
                // One slot after the deposit flag is skipped in both directions.
                SkipEmzValue(ar, 1);

                // use barcode to pass the ingredient info
                if (SlpUtils.IsAusAlreza && ar.IsWriting)
                {
                    // On a write with IsAusAlreza, the preparation and allergen slots carry values
                    // derived from nCategoryNo instead of FREEMSG1 and FREEMSG2. A read always
                    // stores those two slots into FREEMSG1 and FREEMSG2.
                    SerializeEmzValueDirect(ar, GetPreparationValue(nCategoryNo));
                    SerializeEmzValueDirect(ar, GetAllergenValue(nCategoryNo));
                }
                else
                {
                    // Preparation (84)
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FREEMSG1, nPriceZone);

                    // Allergen (85)
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FREEMSG2, nPriceZone);
                }
                // CountryOriginCode (86)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FREEMSG3, nPriceZone);

                // ProductTypeCode (87)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FREEMSG4, nPriceZone);

                // Size (88)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FREEMSG5, nPriceZone);

                // Fat Rank, Yield Rank, Portion Grade, Portion Weight, Portion Weight Max,
                // Portion Weight Min, Portion Tolerance, Portion Count - no PLUS column
                SkipEmzValue(ar, 8);

                // Ingredient Ayyay #1 #2 #3 (So2)
                if (SlpUtils.IsNzAust)
                {
                    // Ingredient Ayyay #1, #2
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXTRAMSG2, nPriceZone);
                    // In IsNzAust mode, the two ingredient array slots carry EXTRAMSG2 and
                    // EXTRAMSG3; other modes skip them here and transfer those fields later in the
                    // record.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXTRAMSG3, nPriceZone);
                }
                else
                {
                    // SR2000 ingredient arrays - no PLUS column
                    SkipEmzValue(ar, 2);
                }

                // Two more slots after the ingredient arrays are skipped in every mode.
                SkipEmzValue(ar, 2);

                // Ingredient (65)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.COST, nPriceZone);

                // Allergen Text (48)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TAX, nPriceZone);
                SkipEmzValue(ar, 1);

                // Nutr Text No. (178)
                if (ar.IsWriting)
                    SerializeEmzValueDirect(ar, GetNutrTextValue(row, aZoneValues, nPriceZone));
                else
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.CUSTOMTEXT, nPriceZone);

                // First Display (72)
                SkipEmzValue(ar, 3);

                // 2nd Label Flag
                n2ndLabelFlag = SerializeEmzValueDirect(ar, n2ndLabelFlag);

                // 2 (75), 3 (76) - nouse
                SkipEmzValue(ar, 2);

                // Open Price Flag
                nOpenPriceFlag = SerializeEmzValueDirect(ar, nOpenPriceFlag);

                // Intal Label Link. (78)
                if (theApp.theSetup.IsNutritionEnabled && !SlpUtils.IsNzAust)
                {
                    // When nutrition is enabled outside IsNzAust, this slot carries the nutrition
                    // link. GetNutrValue computes it on a write, and a read stores it in
                    // NUTRITION. IsNzAust sends the nutrition link later, beside the ingredients
                    // link.
                    if (ar.IsWriting)
                        SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, nPriceZone));
                    else
                        SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.NUTRITION, nPriceZone);
                }
                else
                {
                    // Outside that case the slot is skipped in both directions.
                    SkipEmzValue(ar, 1);
                }

                // Forced Tare Flag
                nForcedTareFlag = SerializeEmzValueDirect(ar, nForcedTareFlag);

                if (ar.IsReading)
                {
                    // Runs only on a read, once the second label, open price and forced tare flags
                    // have all been read, because SetChangeFieldValue needs all three.
                    SetChangeFieldValue(row, aZoneValues, ar.m_Scale.m_nPriceZone, nOpenPriceFlag, nForcedTareFlag, n2ndLabelFlag);
                }

                // Print Label Number, at least one on write; no PLUS column holds the count,
                // so it is 0 and goes out as 1, the scale prints at least one label.
                if (ar.IsWriting)
                    SerializeEmzValueDirect(ar, 1);
                else
                    SkipEmzValue(ar, 1);
                // 2nd Print Label Number - no PLUS column
                SkipEmzValue(ar, 1);

                // 2 Label 2nd Category Link (71), First Display (72)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.DEPT, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.GROUP, nPriceZone);

                // Round Time Difference Flag, Time Diff (124), (125)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POINTFLAG, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POINTTYPE, nPriceZone);

                // Compulsory Flag Ext (126)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POINTS, nPriceZone);

                // Top Balance(Tray) Disp (99)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TARGETFLAG, nPriceZone);

            	// reserve (100)
            	SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TARGETLMT, nPriceZone);
                
            	// Round Value1 (101), 2 (102), Output Set (103)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FEEFLAG, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FEE, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.COOKINGNO, nPriceZone);

                // Minimum Selling Weight (104)
                if (ar.IsReading)
                {
                    // On a read, a trace flag of Off from the scale is stored as On; any other
                    // value is kept.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TRACEFLAG, nPriceZone);
                    if (GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.TRACEFLAG, nPriceZone) == (int)SlpCommonOnOffFlag.Off)
                        SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.TRACEFLAG, nPriceZone, (int)SlpCommonOnOffFlag.On);
                }
                else
                {
                    // On a write, a row whose TRACEFLAG column is On sends Off, the reverse of the
                    // read mapping, so a value read as Off and stored as On goes back as Off. This
                    // test uses the column value, not the zone value.
                    if (GetNumericValue(row, (int)PLU_FIELDS.TRACEFLAG) == (int)SlpCommonOnOffFlag.On)
                        SerializeEmzValueDirect(ar, (int)SlpCommonOnOffFlag.Off);
                    else
                        SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TRACEFLAG, nPriceZone);
                }

                // Discount Mode Bit.No (105)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SCHEMENO, nPriceZone);

                // Reserved? No.138 - nouse
                SkipEmzValue(ar, 1);

                // Bmp ID No
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.IMAGE_NO, nPriceZone);

                // PLU Image
                if (SlpUtils.GetSetting(SlpSettingId.PluImageLinkUni7))
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PHOTONO, nPriceZone);
                else
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PHOTONO, nPriceZone);
                
                // Description (94)
                if (DescBitmapUtil.IsCreateBitmap())
				{
					// In bitmap description mode only one text line goes to the scale, and a read
					// skips the slot, so the row's description is not replaced.
					if (ar.IsWriting)
					{
						String strDesc = "";
						// nLineNo is 1-based; a value of 0, or one beyond the number of lines,
						// leaves strDesc empty.
						int nLineNo = theApp.theSetup.m_GeneralSettings.m_nPluLineNo;
						String strScaleFont = SlpDescTextUtils.GetScaleFontString(GetNumericValue(row, (int)PLU_FIELDS.WINDOWSFONTID));
						// CRLF is folded to LF before splitting, so both line endings give the
						// same lines. For "Beef\r\nMince" with nLineNo 2, the text sent is the
						// scale font string followed by "Mince".
						String[] strTextLines = SlpDescTextUtils.GetAsText(GetStringValue(row, (int)PLU_FIELDS.DESCRIPTION)).Replace("\r\n", "\n").Split('\n');
						if (strTextLines.Length >= nLineNo && nLineNo > 0)
						{
							strDesc = strTextLines[nLineNo - 1];
						}
						// The scale font string always leads, even when the chosen line is empty.
						strDesc = strScaleFont + strDesc;
                        SerializeSr2000DescriptionDirect(ar, strDesc, nMaxDescLengthUni7);
					}
					else
					{
						SkipEmzValue(ar, 1);
					}
				}
				else
				{
                    // Outside bitmap mode the description column is transferred in both directions
                    // with the UNI7 length limit.
                    SerializeSr2000Description(ar, row, (int)PLU_FIELDS.DESCRIPTION, nMaxDescLengthUni7);
				}
				
				// Category Link (UNI series Weigh Unit_Bit.No = gram)(2)
				if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
                else if (ar.IsReading)   // For Read
				{
                    // Outside Canada, weigh unit codes are remapped on a read. The scale's g100 is
                    // stored as g, and WEIGHTUNIT is set On unless
                    // EnableBC4k100gWeightModeForUniSeries is on, in which case WEIGHTUNIT is not
                    // touched. A plain g from the scale sets WEIGHTUNIT Off. Canada transfers
                    // SALEMODE as it is.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
					int val = GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
					if (SlpUtils.GetSetting(SlpSettingId.EnableBC4k100gWeightModeForUniSeries) && val == (int)SlpWeighUnitKind.g100)
					{
						SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone, (int)SlpWeighUnitKind.g);
					}
					else if (val == (int)SlpWeighUnitKind.g100)
					{
						SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone, (int)SlpWeighUnitKind.g);
						SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.WEIGHTUNIT, nPriceZone, (int)SlpCommonOnOffFlag.On);
					}
					else if (val == (int)SlpWeighUnitKind.g)
					{
						SetZoneValue(row, aZoneValues, (int)PLU_FIELDS.WEIGHTUNIT, nPriceZone, (int)SlpCommonOnOffFlag.Off);
					}
				}
				else	// For Write
				{
                    int nUnitCategoryValue = GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
                    int nTmpWeighUnitCategoryValue = GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.WEIGHTUNIT, nPriceZone);
					// The write reverses the read mapping: with the setting on, every g is sent as
					// g100; without it, only g with WEIGHTUNIT On is. Example: SALEMODE g and
					// WEIGHTUNIT On with the setting off sends g100, which a later read turns back
					// into g with WEIGHTUNIT On.
					if (SlpUtils.GetSetting(SlpSettingId.EnableBC4k100gWeightModeForUniSeries) && nUnitCategoryValue == (int)SlpWeighUnitKind.g)
					{
						SerializeEmzValueDirect(ar, (int)SlpWeighUnitKind.g100);
					}
					else if (nUnitCategoryValue == (int)SlpWeighUnitKind.g && nTmpWeighUnitCategoryValue == (int)SlpCommonOnOffFlag.On)
					{
						SerializeEmzValueDirect(ar, (int)SlpWeighUnitKind.g100);
					}
					else
					{
                        SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
					}
				}
				// NET weigh (62) - (UNI series Weigh Unit_Bit.No = kg) (3) - nouse
				if (ar.IsReading)
				{
                    // The read chooses the unit price slot from the SALEMODE column value, not the
                    // zone value used on the write path.
                    int nUnitCategory = GetNumericValue(row, (int)PLU_FIELDS.SALEMODE);

                    // Two adjacent slots follow. For the listed weigh units, UNITPRICE goes in the
                    // first slot and the second is skipped; otherwise the first is skipped and
                    // UNITPRICE goes in the second. Canada lists g, lb and kg; other versions list
                    // g, kg and g100.
                    if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
                    {
                        if ((nUnitCategory == (int)SlpWeighUnitKind.g) || (nUnitCategory == (int)SlpWeighUnitKind.lb) || (nUnitCategory == (int)SlpWeighUnitKind.kg))
                        {
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                            SkipEmzValue(ar, 1);
                        }
                        else
                        {
                            SkipEmzValue(ar, 1);
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                        }
                    }
                    else
                    {
                        if ((nUnitCategory == (int)SlpWeighUnitKind.g) || (nUnitCategory == (int)SlpWeighUnitKind.kg) || (nUnitCategory == (int)SlpWeighUnitKind.g100))
                        {
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                            SkipEmzValue(ar, 1);
                        }
                        else
                        {
                            // Example: outside Canada, a SALEMODE that is not g, kg or g100 puts
                            // UNITPRICE in the second slot.
                            SkipEmzValue(ar, 1);
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                        }
                    }
				}
				else
				{
                    // The write mirrors the read's slot choice but takes SALEMODE from the zone
                    // value. Both directions must choose the same slot for a record to round-trip.
                    int nUnitCategory = GetNumericZoneValue(row, aZoneValues, (int)PLU_FIELDS.SALEMODE, nPriceZone);
                    if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
                    {
                        if ((nUnitCategory == (int)SlpWeighUnitKind.g) || (nUnitCategory == (int)SlpWeighUnitKind.lb) || (nUnitCategory == (int)SlpWeighUnitKind.kg))
                        {
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                            SkipEmzValue(ar, 1);
                        }
                        else
                        {
                            SkipEmzValue(ar, 1);
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                        }
                    }
                    else
                    {
                        if ((nUnitCategory == (int)SlpWeighUnitKind.g) || (nUnitCategory == (int)SlpWeighUnitKind.kg) || (nUnitCategory == (int)SlpWeighUnitKind.g100))
                        {
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                            SkipEmzValue(ar, 1);
                        }
                        else
                        {
                            SkipEmzValue(ar, 1);
                            SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNITPRICE, nPriceZone);
                        }
                    }
				}
				
                // Article No (3)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.MKDFLAG, nPriceZone);

                // Article Barcode Disp (66)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.MKDPRICE, nPriceZone);

                // Article Name 2 (reserve)
                SkipEmzValue(ar, 1);

                // Test PLU Flag (42)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PACKQUANT, nPriceZone);

                // Disp Adjust Price(Article)_Bit.No (17)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.UNIT, nPriceZone);

                // Open Tare_Bit.No (64)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.FIXWGHT, nPriceZone);

                // Fixed Tare1 (69) 2 (70), 3 (43)
                SerializeAc4000Tare(ar, row, aZoneValues, (int)PLU_FIELDS.UPPERLIMIT, nPriceZone);
                // The three tare fields go through SerializeAc4000Tare rather than
                // SerializeEmzValue, each taking its own slot in turn.
                SerializeAc4000Tare(ar, row, aZoneValues, (int)PLU_FIELDS.LOWERLIMIT, nPriceZone);
                SerializeAc4000Tare(ar, row, aZoneValues, (int)PLU_FIELDS.TARE, nPriceZone);

                // Four slots are skipped in both directions.
                SkipEmzValue(ar, 4);

                // G.D. Label No (6)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POSCDSEL, nPriceZone);

                // Reject (16)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.BCODENUM, nPriceZone);

                // IDC Link (32), SLP is unsupported for Restaurant.
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POSFLAGSEL, nPriceZone);

                // Cancel (a-weigh) Label No (47)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POSFLAGCD, nPriceZone);

                // GSI Label Quantity (92)
                SerializeEmzNumStringValue(ar, row, (int)PLU_FIELDS.POSCODE);

                // Side Dish Use Flag (91)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.REGCODE, nPriceZone);

                // Main Dish No Flag (90) - no use in SLP
                SkipEmzValue(ar, 1);

                // Own Disp Price_Flag No.(89)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.POPMSG, nPriceZone);

                // Category Lilnk (77)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.COUPON, nPriceZone);

                // Add Text Line4 (74)
                // for restaurant
                if (DescBitmapUtil.IsCreateBitmap())
				{
					// In bitmap description mode, a write sends 0 in this slot and a read skips
					// it, so EXTRAMSG1 is neither sent nor replaced.
					if (ar.IsWriting)
					{
                        // SR2K Must not write the Description Text
						SerializeEmzValueDirect(ar, 0);
					}
					else
					{
						SkipEmzValue(ar, 1);
					}
				}
                else if (ar.IsWriting && theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals &&
                    theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg1 &&
                    GetNutrTextValue(row, aZoneValues, nPriceZone) > 0)
                {
                    // ExtraMsg1/2 unused
                    SerializeEmzValueDirect(ar, nCategoryNo);
                }
                else
                {
                    // Reached on every read, and on writes where the vitamins and minerals link to
                    // ExtraMsg1 does not apply. When that link applies and the nutrition text
                    // value is above 0, a write sends nCategoryNo in this slot instead.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXTRAMSG1, nPriceZone);
                }

                // IsNzAust uses the next two slots for the ingredients link and the nutrition
                // link. The ingredients slot is passed GetIngredientsValue in both directions and
                // its return value is not kept, so a read does not store it. The nutrition link is
                // computed by GetNutrValue on a write and stored in NUTRITION on a read.
                if (SlpUtils.IsNzAust)
                {
                    // Ingredient (75) and Nutrition (78) Link - New Zealand/Australia
                    SerializeEmzValueDirect(ar, GetIngredientsValue(nCategoryNo));
                    if (ar.IsWriting)
                        SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, nPriceZone));
                    else
                        SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.NUTRITION, nPriceZone);
                }
                else
                {
                    // Ingredient1 (75), Ingredient2 (76)
                    if (ar.IsWriting && theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals &&
                        theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg2 &&
                        GetNutrTextValue(row, aZoneValues, nPriceZone) > 0)
                    {
                        // ExtraMsg1/2 unused
                        SerializeEmzValueDirect(ar, nCategoryNo);
                    }
                    else
                    {
                        // Same rule as for EXTRAMSG1, but for a vitamins and minerals link to
                        // ExtraMsg2: such writes send nCategoryNo, and reads and all other writes
                        // transfer EXTRAMSG2.
                        SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXTRAMSG2, nPriceZone);
                    }
                    // EXTRAMSG3 always takes the slot after EXTRAMSG2 outside IsNzAust.
                    SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EXTRAMSG3, nPriceZone);
                }
				
                // 2nd Effective Time (53), 2nd Effective Qty. (54)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LOGO1, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LOGO2, nPriceZone);

                // Used to store CSM2 to SR2 future Packshot ID (98)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.LOGO3, nPriceZone);

                // 2nd Short Date (79)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.TRAYNO, nPriceZone);

                // Proteins Label Qty (11)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.WRAPMODE, nPriceZone);

                // Reserve
                SkipEmzValue(ar, 1);

                // Fut (29)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SERVEHEIGHT, nPriceZone);

                // PLU Search Sort Key (30), PLU Search key (31), Excepted Sort Key (141)
                SkipEmzValue(ar, 3);

                // Format Code (55), 2nd Format Code (61)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PROPTARE, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.SECONDTARE, nPriceZone);

                // Wrapper Form (Formatter) 2nd Used (36), Wrapper Form (Formatter) 3rd Used (34)
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.EAN128CODETYPE, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.ITFCODETYPE, nPriceZone);

                // Reserve (33)
                SkipEmzValue(ar, 1);

                // SR2 : #153 - #157
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRICEGROUP1, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRICEGROUP2, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRICEGROUP3, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRICEGROUP4, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.PRICEGROUP5, nPriceZone);
			}

			catch (Exception ex)
			{
				// Any exception ends the pass with the failure logged and is not rethrown. Fields
				// already stored in the row or zone values before the failure are not undone here.
				theApp.m_EventLog.LogException(ex);
				// A read failure is reported as ScaleReceiveDataInvalid and a write failure as
				// InternalSoftError.
				if (ar.IsReading)
					eSlpErrCode = SlpErrCode.ScaleReceiveDataInvalid;
				else
					eSlpErrCode = SlpErrCode.InternalSoftError;
			}
			// OK when the whole record was transferred without an exception.
			return eSlpErrCode;
		}
		#endregion
	}
}
