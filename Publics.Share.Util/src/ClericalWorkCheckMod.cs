/*
 * Runs cross-field consistency rules over one SeikyuDataCheckObject and appends an error object to
 * a caller-supplied list for each rule that fails. clericalWorkCheck first picks four integer
 * limits (kakekin, kakekinSoryo, ichijikin, zaitaiweek) from comma-separated ExtPrm rows in
 * application settings, chosen by the value of item 13. It then branches on item 2: values below
 * 201704 run one fixed sequence of sokanCheck methods, and all others go to
 * clericalWorkCheck_Var1, which runs a different sequence. Each sokanCheck method gets its items
 * packed by position into a list, so the order in which the caller adds them decides what each
 * rule reads. Every check takes the error list, may add entries through the shared commErr
 * instance, and returns the same list, which the caller passes into the next check. Most checks
 * turn an exception into their own error entry, but sokanCheck23_24 and sokanCheck27_28_29 let
 * exceptions leave the method, and clericalWorkCheck has no catch of its own.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;

namespace Publics.Share.Util
{
    /// <summary>
    /// Marked as a Visual Basic standard module, so its members are reached through the type name;
    /// every member shown here is static and nothing in the class holds per-call state apart from
    /// the shared commErr.
    /// </summary>
    [StandardModule]
    public sealed class ClericalWorkCheckMod
    {
        /// <summary>
        /// One CommErr shared by every check to build error entries from a message code, the anchor
        /// item, message parameters and the list of item ids; because it is static, all calls of
        /// all checks use this same instance.
        /// </summary>
        private static CommErr commErr = new CommErr();

        /// <summary>
        /// Entry point: reads items of seikyuData by fixed index, fills in the limits, runs one of
        /// two rule sequences and returns the same errObjectList reference it was given, with any
        /// new errors appended after the existing ones.
        /// </summary>
        public static List<CommErr.err_object> clericalWorkCheck(List<CommErr.err_object> errObjectList, SeikyuDataCheckConstants.SeikyuDataCheckObject seikyuData)
        {
            SeikyuDataCheckConstants.SeikyuDataCheckObject data = seikyuData;
            // One list is reused for every check; each check copies the items it needs into locals
            // on entry, so clearing and refilling the list for the next check does not disturb an
            // earlier one.
            List<FormatCheckMod.err_check_object> checkList = new List<FormatCheckMod.err_check_object>();
            string[] prm;
            // All four limits stay 0 when no ExtPrm row matches item 13, and the checks then
            // compare against 0; for example sokanCheck16 can then only fail for a negative value
            // in its second item.
            int kakekin = 0, ichijikin = 0, zaitaiweek = 0, kakekinSoryo = 0;
            int prmCount = CommInfo.ExtPrmCount;
            // Rows are numbered from 1 up to CommInfo.ExtPrmCount, and the setting key is the
            // index padded to three digits, so index 7 reads the setting ExtPrm007.
            for (int index = 1; index <= prmCount; index++)
            {
                // Each row is read again from application settings on every call and stored into
                // the shared CommInfo.ExtPrmXXX array; because the loop breaks on the first match,
                // rows after that match are not refreshed on this call.
                CommInfo.ExtPrmXXX[index] = System.Configuration.ConfigurationManager.AppSettings["ExtPrm" + index.ToString("D3")];
                // Fields are read by position: 0 and 1 are the lower and upper bound for item 13,
                // and 2 to 5 feed kakekin, kakekinSoryo, ichijikin and zaitaiweek in that order.
                prm = CommInfo.ExtPrmXXX[index].Split(',');
                // The range test is an inclusive binary string comparison, not a numeric one, so
                // it orders like numbers only when lengths match; for example "20150401" lies
                // between "20140401" and "20190930", but "9" sorts after "10".
                if (Operators.CompareString(data[13].CheckValue, prm[0], false) >= 0 && Operators.CompareString(data[13].CheckValue, prm[1], false) <= 0)
                {
                    kakekin = Conversions.ToInteger(prm[2]);
                    kakekinSoryo = Conversions.ToInteger(prm[3]);
                    ichijikin = Conversions.ToInteger(prm[4]);
                    zaitaiweek = Conversions.ToInteger(prm[5]);
                    // The first matching row wins, so when rows overlap, the earlier setting
                    // decides the limits and later rows are ignored.
                    break;
                }
            }

            // Item 2 is parsed as an integer and compared with 201704; values below it run the
            // sequence written out here, and all other values run clericalWorkCheck_Var1 with the
            // limits already found.
            if (Conversions.ToInteger(seikyuData[2].CheckValue) < Conversions.ToInteger("201704"))
            {
                // This branch runs sokanCheck05, 06, 07, 10, 11 and 13; the Var1 branch drops 05
                // and 06, uses the _1 forms of 07, 10, 11 and 13, and adds 27_28_29, 30 and 31.
                checkList.Clear();
                checkList.Add(data[1]);
                checkList.Add(data[6]);
                // Each check gets back the list it was handed with its own errors appended, and
                // the result is reassigned so the next check adds after it.
                errObjectList = sokanCheck01_02_03(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[1]);
                errObjectList = sokanCheck04(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[6]);
                checkList.Add(data[3]);
                checkList.Add(data[30]);
                checkList.Add(data[0]);
                // sokanCheck05 reads its four items in this exact order: items 6, 3, 30 and 0.
                errObjectList = sokanCheck05(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[3]);
                checkList.Add(data[0]);
                errObjectList = sokanCheck06(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[6]);
                checkList.Add(data[0]);
                errObjectList = sokanCheck07(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[8]);
                checkList.Add(data[9]);
                errObjectList = sokanCheck08(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[13]);
                errObjectList = sokanCheck09(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[0]);
                checkList.Add(data[13]);
                checkList.Add(data[2]);
                errObjectList = sokanCheck10(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[0]);
                checkList.Add(data[3]);
                checkList.Add(data[13]);
                checkList.Add(data[2]);
                // sokanCheck11 reads item 0 and item 3 as flags, item 13 as the value and item 2
                // as the base of its bound.
                errObjectList = sokanCheck11(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[3]);
                checkList.Add(data[13]);
                checkList.Add(data[2]);
                errObjectList = sokanCheck12(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[0]);
                checkList.Add(data[3]);
                errObjectList = sokanCheck13(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[14]);
                checkList.Add(data[15]);
                errObjectList = sokanCheck14(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[17]);
                checkList.Add(data[15]);
                errObjectList = sokanCheck15(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[17]);
                checkList.Add(data[12]);
                // Only zaitaiweek is passed here; it is the lower limit that item 12 must reach
                // when item 17 is "1".
                errObjectList = sokanCheck16(errObjectList, checkList, zaitaiweek);

                checkList.Clear();
                checkList.Add(data[3]);
                checkList.Add(data[20]);
                errObjectList = sokanCheck17(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[3]);
                checkList.Add(data[21]);
                errObjectList = sokanCheck18(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[28]);
                checkList.Add(data[29]);
                errObjectList = sokanCheck19(errObjectList, checkList);

                checkList.Clear();
                checkList.Add(data[15]);
                checkList.Add(data[12]);
                checkList.Add(data[29]);
                // Items 15, 12 and 29 are paired here with all three limits; sokanCheck20_21 picks
                // between kakekin + ichijikin and ichijikin alone from item 12 and zaitaiweek.
                errObjectList = sokanCheck20_21(errObjectList, checkList, kakekin, ichijikin, zaitaiweek);

                checkList.Clear();
                checkList.Add(data[15]);
                checkList.Add(data[17]);
                checkList.Add(data[29]);
                errObjectList = sokanCheck22(errObjectList, checkList, ichijikin);

                checkList.Clear();
                checkList.Add(data[17]);
                checkList.Add(data[25]);
                checkList.Add(data[15]);
                checkList.Add(data[28]);
                checkList.Add(data[29]);
                // The five items must stay in this order, because sokanCheck23_24 treats item 25
                // and item 28 as amounts it may zero-fill and item 15 as a multiplier.
                errObjectList = sokanCheck23_24(errObjectList, checkList, kakekin, ichijikin);

                checkList.Clear();
                checkList.Add(data[15]);
                checkList.Add(data[17]);
                checkList.Add(data[29]);
                errObjectList = sokanCheck25(errObjectList, checkList, ichijikin);

                checkList.Clear();
                checkList.Add(data[15]);
                checkList.Add(data[17]);
                checkList.Add(data[29]);
                errObjectList = sokanCheck26(errObjectList, checkList, kakekin, ichijikin);
            }
            else
            {
                // The limits found above are handed on, so Var1 does no settings lookup of its
                // own.
                errObjectList = clericalWorkCheck_Var1(errObjectList, seikyuData, kakekin, kakekinSoryo, ichijikin, zaitaiweek);
            }
            return errObjectList;
        }

        /// <summary>
        /// Runs the alternate rule sequence with limits supplied by the caller; it reads no
        /// settings itself, so a direct caller must pass the limits that clericalWorkCheck would
        /// choose for item 13.
        /// </summary>
        public static List<CommErr.err_object> clericalWorkCheck_Var1(List<CommErr.err_object> errObjectList, SeikyuDataCheckConstants.SeikyuDataCheckObject seikyuData, int Kakekin, int KakekinSoryo, int Ichijikin, int Zaitaiweek)
        {
            SeikyuDataCheckConstants.SeikyuDataCheckObject data = seikyuData;
            List<FormatCheckMod.err_check_object> checkList = new List<FormatCheckMod.err_check_object>();
            int kakekin = Kakekin;
            int kakekinSoryo = KakekinSoryo;
            int ichijikin = Ichijikin;
            int zaitaiweek = Zaitaiweek;

            checkList.Clear();
            checkList.Add(data[1]);
            checkList.Add(data[6]);
            errObjectList = sokanCheck01_02_03(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[1]);
            errObjectList = sokanCheck04(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[6]);
            checkList.Add(data[0]);
            // sokanCheck07_1 replaces sokanCheck07 here and also treats "4" in item 0 as an error
            // partner of "2" in item 6.
            errObjectList = sokanCheck07_1(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[8]);
            checkList.Add(data[9]);
            errObjectList = sokanCheck08(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[13]);
            errObjectList = sokanCheck09(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[0]);
            checkList.Add(data[13]);
            checkList.Add(data[2]);
            // The _1 form accepts "3" or "4" in item 0 and reports under its own message code.
            errObjectList = sokanCheck10_1(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[0]);
            checkList.Add(data[3]);
            checkList.Add(data[13]);
            checkList.Add(data[2]);
            // The _1 form accepts "1" or "2" in item 0; the rest of the rule matches sokanCheck11.
            errObjectList = sokanCheck11_1(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[3]);
            checkList.Add(data[13]);
            checkList.Add(data[2]);
            errObjectList = sokanCheck12(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[0]);
            checkList.Add(data[3]);
            // The _1 form accepts "3" or "4" in item 0 against "2" in item 3.
            errObjectList = sokanCheck13_1(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[14]);
            checkList.Add(data[15]);
            errObjectList = sokanCheck14(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[17]);
            checkList.Add(data[15]);
            errObjectList = sokanCheck15(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[17]);
            checkList.Add(data[12]);
            errObjectList = sokanCheck16(errObjectList, checkList, zaitaiweek);

            checkList.Clear();
            checkList.Add(data[3]);
            checkList.Add(data[20]);
            errObjectList = sokanCheck17(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[3]);
            checkList.Add(data[21]);
            errObjectList = sokanCheck18(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[28]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck19(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[15]);
            checkList.Add(data[12]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck20_21(errObjectList, checkList, kakekin, ichijikin, zaitaiweek);

            checkList.Clear();
            checkList.Add(data[15]);
            checkList.Add(data[17]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck22(errObjectList, checkList, ichijikin);

            checkList.Clear();
            checkList.Add(data[17]);
            checkList.Add(data[25]);
            checkList.Add(data[15]);
            checkList.Add(data[28]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck23_24(errObjectList, checkList, kakekin, ichijikin);

            checkList.Clear();
            checkList.Add(data[15]);
            checkList.Add(data[17]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck25(errObjectList, checkList, ichijikin);

            checkList.Clear();
            checkList.Add(data[15]);
            checkList.Add(data[17]);
            checkList.Add(data[29]);
            errObjectList = sokanCheck26(errObjectList, checkList, kakekin, ichijikin);

            checkList.Clear();
            checkList.Add(data[25]);
            checkList.Add(data[17]);
            checkList.Add(data[15]);
            // sokanCheck27_28_29 gets item 25 as the amount, item 17 as the flag and item 15 as
            // the count, and compares the amount with kakekin and kakekinSoryo.
            errObjectList = sokanCheck27_28_29(errObjectList, checkList, kakekin, kakekinSoryo);

            checkList.Clear();
            checkList.Add(data[6]);
            checkList.Add(data[3]);
            checkList.Add(data[0]);
            // sokanCheck30 and sokanCheck31 both read items 6, 3 and 0 in that order and differ in
            // the value of item 3 they look for.
            errObjectList = sokanCheck30(errObjectList, checkList);

            checkList.Clear();
            checkList.Add(data[6]);
            checkList.Add(data[3]);
            checkList.Add(data[0]);
            errObjectList = sokanCheck31(errObjectList, checkList);

            // Returns the list after every rule has had its turn; no rule stops the sequence
            // early.
            return errObjectList;
        }


        /// <summary>
        ///  総括票チェック1.02.03
        /// </summary>
        public static List<CommErr.err_object> sokanCheck01_02_03(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            // Item 0 is the coded value whose length picks a two-character prefix; item 1 is a
            // flag whose allowed value depends on that prefix.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            // The empty array means this rule's messages carry no parameters.
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            // Only item 0 is listed until the length test passes, so a length error points at that
            // item alone.
            itemIds.Add(checkObj1.CheckId);

            try
            {
                // An empty item 0 skips the rule entirely and adds no error.
                if (!Common.isEmpty(checkObj1.CheckValue))
                {
                    string prefix = "";
                    // Length 8 takes the first two characters, for example "67123456" gives "67";
                    // lengths 6 and 4 map to the fixed prefixes "00" and "01".
                    if (checkObj1.CheckValue.Length == 8)
                    {
                        prefix = checkObj1.CheckValue.Substring(0, 2);
                    }
                    else if (checkObj1.CheckValue.Length == 6)
                    {
                        prefix = "00";
                    }
                    else if (checkObj1.CheckValue.Length == 4)
                    {
                        prefix = "01";
                    }
                    else
                    {
                        // Any other length, such as 5, 7 or more than 8, reports MWMA0203E and
                        // returns before the flag test runs.
                        errObjectList.Add(commErr.setErrorObjects("MWMA0203E", checkObj1, msgParams, itemIds));
                        return errObjectList;
                    }
                    itemIds.Add(checkObj2.CheckId);

                    // This is a substring search in the literal "00,67", so a digit prefix matches
                    // only "00" or "67"; a 6-character value always lands here and a 4-character
                    // one never does.
                    if ("00,67".IndexOf(prefix) >= 0)
                    {
                        // In the "00" and "67" group a flag of "1" is the error, while in every
                        // other group a flag of "2" is; for example "12345678" with flag "2"
                        // reports MWMA0201E.
                        if (Operators.CompareString(checkObj2.CheckValue, "1", false) == 0)
                        {
                            errObjectList.Add(commErr.setErrorObjects("MWMA0201E", checkObj1, msgParams, itemIds));
                        }
                    }
                    else if (Operators.CompareString(checkObj2.CheckValue, "2", false) == 0)
                    {
                        errObjectList.Add(commErr.setErrorObjects("MWMA0201E", checkObj1, msgParams, itemIds));
                    }
                }
            }
            catch (Exception ex)
            {
                // SetProjectError and ClearProjectError keep the Visual Basic Err state in step
                // with the catch; the exception itself becomes an MWMA0201E entry and does not
                // reach the caller.
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0201E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.04
        /// </summary>
        public static List<CommErr.err_object> sokanCheck04(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            // Rule 4: a value of zero is an error. An empty or non-numeric value reads as zero
            // and is reported the same way.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            // Val parses a leading number and ignores what follows, so "12A" reads as 12 and
            // passes, while "A12" reads as 0 and fails.
            if (Conversion.Val(checkObj1.CheckValue) == 0d)
            {
                string[] msgParams = new string[0];
                errObjectList.Add(commErr.setErrorObjects("MWMA0204E", checkObj1, msgParams, itemIds));
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.05
        /// </summary>
        public static List<CommErr.err_object> sokanCheck05(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            // From clericalWorkCheck these are items 6, 3, 30 and 0; item 0 here is the anchor the
            // error is attached to.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            FormatCheckMod.err_check_object checkObj4 = checkObjectList[3];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);
            itemIds.Add(checkObj4.CheckId);

            try
            {
                // The non-short-circuit & runs all four tests; the error needs item 0 "1", item 1
                // "2", item 2 empty and item 3 anything but "1", so "1","2","","4" fails while
                // "1","2","","1" passes.
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0 & Common.isEmpty(checkObj3.CheckValue) & Operators.CompareString(checkObj4.CheckValue, "1", false) != 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0205E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0205E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.06
        /// </summary>
        public static List<CommErr.err_object> sokanCheck06(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Both items must be exactly "1"; CompareString with a false flag compares binary,
                // so " 1" or "01" do not count, and a null value compares as an empty string.
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0206E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0206E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.07
        /// </summary>
        public static List<CommErr.err_object> sokanCheck07(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Error when item 0 is "2" and item 1 is "1"; any other pairing passes.
                if (Operators.CompareString(checkObj1.CheckValue, "2", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0207E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0207E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.07
        /// </summary>
        public static List<CommErr.err_object> sokanCheck07_1(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Same pairing as sokanCheck07 but item 1 may be "1" or "4", and the entry uses
                // code MWMA0234E.
                if (Operators.CompareString(checkObj1.CheckValue, "2", false) == 0 & (Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 | Operators.CompareString(checkObj2.CheckValue, "4", false) == 0))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0234E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0234E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.08
        /// </summary>
        public static List<CommErr.err_object> sokanCheck08(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Strings.Len counts characters and gives 0 for null, so a missing item counts as
                // empty; a combined length of 20 or more fails, for example 12 plus 8 characters
                // fails and 12 plus 7 passes.
                if (Strings.Len(checkObj1.CheckValue) + Strings.Len(checkObj2.CheckValue) >= 20L)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0208E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0208E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.09
        /// </summary>
        public static List<CommErr.err_object> sokanCheck09(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Item 0 must parse as an integer of at least 20091001; an empty or non-numeric
                // value throws inside ToInteger and is reported by the catch under the same code.
                if (Conversions.ToInteger(checkObj1.CheckValue) < 20091001)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0209E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0209E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.10
        /// </summary>
        public static List<CommErr.err_object> sokanCheck10(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            List<string> itemIds = new List<string>();
            // Only items 0 and 1 are named on the error; item 2, which forms the bound, is not
            // listed.
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Item 2 with "25" appended forms the bound, for example "201610" gives 20161025,
                // so an item 1 of 20161026 fails when item 0 is "3"; since & does not
                // short-circuit, both conversions run even when item 0 is not "3", and a
                // non-numeric item 1 or 2 then ends in the catch.
                if (Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 & Conversions.ToInteger(checkObj2.CheckValue) > Conversions.ToInteger(checkObj3.CheckValue + "25"))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0210E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0210E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.10
        /// </summary>
        public static List<CommErr.err_object> sokanCheck10_1(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Item 0 of "3" or "4" qualifies and the code is MWMA0231E; the bound is built the
                // same way as in sokanCheck10.
                if ((Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 | Operators.CompareString(checkObj1.CheckValue, "4", false) == 0) & Conversions.ToInteger(checkObj2.CheckValue) > Conversions.ToInteger(checkObj3.CheckValue + "25"))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0231E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0231E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.11
        /// </summary>
        public static List<CommErr.err_object> sokanCheck11(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            FormatCheckMod.err_check_object checkObj4 = checkObjectList[3];
            List<string> itemIds = new List<string>();
            // Items 0 to 2 are named on the error; item 3, the base of the bound, is not.
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // The bound is item 3 with "10" appended, for example "201610" gives 20161010;
                // with item 0 "2" and item 1 "1", an item 2 of 20161011 fails and 20161010 passes.
                if (Operators.CompareString(checkObj1.CheckValue, "2", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 & Conversions.ToInteger(checkObj3.CheckValue) > Conversions.ToInteger(checkObj4.CheckValue + "10"))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0211E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0211E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.11
        /// </summary>
        public static List<CommErr.err_object> sokanCheck11_1(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            FormatCheckMod.err_check_object checkObj4 = checkObjectList[3];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Item 0 of "1" or "2" qualifies here, with item 1 "1" and the same "10" bound;
                // the code is MWMA0232E.
                if ((Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 | Operators.CompareString(checkObj1.CheckValue, "2", false) == 0) & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 & Conversions.ToInteger(checkObj3.CheckValue) > Conversions.ToInteger(checkObj4.CheckValue + "10"))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0232E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0232E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.12
        /// </summary>
        public static List<CommErr.err_object> sokanCheck12(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Only the first six characters of item 1 are compared, for example "20161001"
                // gives 201610, which equals an item 2 of "201610" and so fails when item 0 is
                // "2"; an item 1 shorter than six characters throws in Substring and is reported
                // by the catch whatever item 0 holds.
                if (Operators.CompareString(checkObj1.CheckValue, "2", false) == 0 & Conversions.ToInteger(checkObj2.CheckValue.Substring(0, 6)) >= Conversions.ToInteger(checkObj3.CheckValue))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0212E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0212E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.13
        /// </summary>
        public static List<CommErr.err_object> sokanCheck13(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Error only for the pair item 0 "3" and item 1 "2".
                if (Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0213E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0213E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.13
        /// </summary>
        public static List<CommErr.err_object> sokanCheck13_1(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // Item 0 of "3" or "4" together with item 1 "2" reports MWMA0233E.
                if ((Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 | Operators.CompareString(checkObj1.CheckValue, "4", false) == 0) & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0233E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0233E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.14
        /// </summary>
        public static List<CommErr.err_object> sokanCheck14(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Val reads an empty or non-numeric item 1 as 0, so with item 0 "3" a missing
                // value fails; "2" or "2.5" passes.
                if (Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 & Conversion.Val(checkObj2.CheckValue) < 2d)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0214E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0214E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.15
        /// </summary>
        public static List<CommErr.err_object> sokanCheck15(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Same threshold as sokanCheck14 but flagged by item 17 and reported under
                // MWMA0215E; item 15 is the value tested in both rules.
                if (Operators.CompareString(checkObj1.CheckValue, "3", false) == 0 & Conversion.Val(checkObj2.CheckValue) < 2d)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0215E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0215E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.16
        /// </summary>
        public static List<CommErr.err_object> sokanCheck16(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intZaitaiweek)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            // The limit is passed as the only message parameter so the message can show it.
            string[] msgParams = new string[] { Conversions.ToString(intZaitaiweek) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Item 1 is compared with zaitaiweek as a double; with zaitaiweek 4, a value of
                // "3" fails when item 0 is "1", and "4" passes.
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Conversion.Val(checkObj2.CheckValue) < (double)intZaitaiweek)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0216E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0216E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.17
        /// </summary>
        public static List<CommErr.err_object> sokanCheck17(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Item 1 must be filled when item 0 is "2"; any other item 0 skips the test.
                if (Operators.CompareString(checkObj1.CheckValue, "2", false) == 0 & Common.isEmpty(checkObj2.CheckValue))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0217E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0217E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.18
        /// </summary>
        public static List<CommErr.err_object> sokanCheck18(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // Item 1 must be filled when item 0 is "1".
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Common.isEmpty(checkObj2.CheckValue))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0218E", checkObj1, msgParams, itemIds));
                }
                // Common.isEmpty receives the item object here, not its value; when it reports
                // empty, the item's value is set to "0" after the rule has already run.
                if (Common.isEmpty(checkObj2))
                {
                    checkObj2.CheckValue = "0";
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0218E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.19
        /// </summary>
        public static List<CommErr.err_object> sokanCheck19(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);

            try
            {
                // When Common.isEmpty reports the item empty, its value becomes "0" before the
                // comparison.
                if (Common.isEmpty(checkObj1))
                {
                    checkObj1.CheckValue = "0";
                }
                // Error when item 0 is numerically below item 1, for example "1000" against
                // "1500"; equal values pass.
                if (Conversion.Val(checkObj1.CheckValue) < Conversion.Val(checkObj2.CheckValue))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0219E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0219E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.20, 21
        /// </summary>
        public static List<CommErr.err_object> sokanCheck20_21(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intKakekin, int intIchijikin, int intZaitaiweek)
        {
            // From both callers these are item 15, item 12 and item 29.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            // totalParams carries zaitaiweek and kakekin + ichijikin for MWMA0220E;
            // ichijikinParams carries zaitaiweek and ichijikin alone for MWMA0221E.
            string[] totalParams = new string[] { Conversions.ToString(intZaitaiweek), Conversions.ToString(intIchijikin + intKakekin) };
            string[] ichijikinParams = new string[] { Conversions.ToString(intZaitaiweek), Conversions.ToString(intIchijikin) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // The rule applies only when item 0 is numerically 1, so "1", "01" and "1.0" all
                // qualify.
                if (Conversion.Val(checkObj1.CheckValue) == 1d)
                {
                    // With kakekin 500, ichijikin 300 and zaitaiweek 2: an item 1 of 3 enters this
                    // branch, where an item 2 of 900 exceeds 800 and reports MWMA0220E; an item 1
                    // of 1 goes to the else branch, where 400 exceeds 300 and reports MWMA0221E.
                    if (Conversion.Val(checkObj2.CheckValue) >= (double)intZaitaiweek)
                    {
                        if (Conversion.Val(checkObj3.CheckValue) > (double)(intKakekin + intIchijikin))
                        {
                            errObjectList.Add(commErr.setErrorObjects("MWMA0220E", checkObj1, totalParams, itemIds));
                        }
                    }
                    else if (Conversion.Val(checkObj3.CheckValue) > (double)intIchijikin)
                    {
                        errObjectList.Add(commErr.setErrorObjects("MWMA0221E", checkObj1, ichijikinParams, itemIds));
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                // Any exception is reported as MWMA0220E with the total parameters, whichever
                // branch was running.
                errObjectList.Add(commErr.setErrorObjects("MWMA0220E", checkObj1, totalParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.22
        /// </summary>
        public static List<CommErr.err_object> sokanCheck22(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intIchijikin)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            string[] msgParams = new string[] { Conversions.ToString(intIchijikin) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // With ichijikin 300, the items "1", "2", "301" fail and "1", "2", "300" pass.
                if (Conversion.Val(checkObj1.CheckValue) == 1d & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0 & Conversion.Val(checkObj3.CheckValue) > (double)intIchijikin)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0222E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0222E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.23, 24
        /// </summary>
        public static List<CommErr.err_object> sokanCheck23_24(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intKakekin, int intIchijikin)
        {
            // From both callers these are items 17, 25, 15, 28 and 29; item 2 is the multiplier
            // for every limit below.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            FormatCheckMod.err_check_object checkObj4 = checkObjectList[3];
            FormatCheckMod.err_check_object checkObj5 = checkObjectList[4];
            // Each message gets one parameter: the combined rate for MWMA0223E and ichijikin alone
            // for MWMA0224E.
            string[] totalParams = new string[] { Conversions.ToString(intIchijikin + intKakekin) };
            string[] ichijikinParams = new string[] { Conversions.ToString(intIchijikin) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);
            itemIds.Add(checkObj4.CheckId);
            itemIds.Add(checkObj5.CheckId);

            if (Common.isEmpty(checkObj2.CheckValue))
            {
                checkObj2.CheckValue = "0";
            }
            if (Common.isEmpty(checkObj4.CheckValue))
            {
                checkObj4.CheckValue = "0";
            }

            // The first branch needs item 0 numerically 1 and item 1 at least kakekin times item
            // 2; with & both sides are always evaluated.
            if (Conversion.Val(checkObj1.CheckValue) == 1d & Conversions.ToDouble(checkObj2.CheckValue) >= (double)intKakekin * Conversion.Val(checkObj3.CheckValue))
            {
                // With kakekin 500, ichijikin 300 and item 2 of 2: an item 1 of 1000 meets 500 ×
                // 2, so an item 3 of 1600 (at least 800 × 2) with an item 4 of 1500 (below 1600)
                // reports MWMA0223E.
                if (Conversions.ToDouble(checkObj4.CheckValue) >= (double)(intKakekin + intIchijikin) * Conversion.Val(checkObj3.CheckValue) && Conversion.Val(checkObj5.CheckValue) < (double)(intKakekin + intIchijikin) * Conversion.Val(checkObj3.CheckValue))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0223E", checkObj1, totalParams, itemIds));
                }
            }
            else if (Conversions.ToDouble(checkObj4.CheckValue) >= (double)intIchijikin * Conversion.Val(checkObj3.CheckValue) && Conversion.Val(checkObj5.CheckValue) < (double)intIchijikin * Conversion.Val(checkObj3.CheckValue))
            {
                // Reached when item 0 is not 1 or item 1 is below the kakekin product; with
                // ichijikin 300 and multiplier 2, an item 3 of 600 and an item 4 of 500 report
                // MWMA0224E.
                errObjectList.Add(commErr.setErrorObjects("MWMA0224E", checkObj1, ichijikinParams, itemIds));
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.25
        /// </summary>
        public static List<CommErr.err_object> sokanCheck25(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intIchijikin)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            string[] msgParams = new string[] { Conversions.ToString(intIchijikin) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // limit is ichijikin times the count in item 0, rounded by Math.Round with its
                // default to-even midpoint rule; for example 300 × 3 gives 900, and a count of 2.5
                // gives 750.
                long limit = (long)Math.Round((double)intIchijikin * Conversion.Val(checkObj1.CheckValue));
                // Applies only from a count of 2 upward with item 1 "2"; with limit 900, an item 2
                // of 901 fails and 900 passes.
                if (Conversion.Val(checkObj1.CheckValue) >= 2d & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0 & Conversion.Val(checkObj3.CheckValue) > (double)limit)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0225E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0225E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.26
        /// </summary>
        public static List<CommErr.err_object> sokanCheck26(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intKakekin, int intIchijikin)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            string[] msgParams = new string[] { Conversions.ToString(intIchijikin + intKakekin) };
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // limit uses the combined rate, for example kakekin 500 and ichijikin 300 with a
                // count of 2 give 1600.
                long limit = (long)Math.Round((double)(intKakekin + intIchijikin) * Conversion.Val(checkObj1.CheckValue));
                // Applies only from a count of 2 upward with item 1 "1"; with limit 1600, an item
                // 2 of 1601 fails and 1600 passes.
                if (Conversion.Val(checkObj1.CheckValue) >= 2d & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 & Conversion.Val(checkObj3.CheckValue) > (double)limit)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0226E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0226E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.27, 28, 29
        /// </summary>
        public static List<CommErr.err_object> sokanCheck27_28_29(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList, int intKakekin, int intKakekinSoryo)
        {
            // From the Var1 caller these are item 25 as the amount, item 17 as the flag and item
            // 15 as the count.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            int amount;
            // count is parsed before the try, and the catch rethrows, so an empty or non-numeric
            // count reaches the caller and does not become an error entry.
            int count = Conversions.ToInteger(checkObj3.CheckValue);
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            string[] msgParams = new string[0];

            try
            {
                // An empty amount counts as 0, which then fails the zero test whenever item 1 is
                // "1" or "3".
                amount = Common.isEmpty(checkObj1.CheckValue) ? 0 : Conversions.ToInteger(checkObj1.CheckValue);
                // Item 1 values other than "1" and "3" skip all three rules.
                if (Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 | Operators.CompareString(checkObj2.CheckValue, "3", false) == 0)
                {
                    if (amount == 0)
                    {
                        errObjectList.Add(commErr.setErrorObjects("MWMA0227E", checkObj1, msgParams, itemIds));
                    }
                    else if (Operators.CompareString(checkObj2.CheckValue, "1", false) == 0)
                    {
                        // For flag "1" the amount must equal one of the two rates times count
                        // exactly; with kakekin 500, kakekinSoryo 600 and count 2, 1000 or 1200
                        // pass and 1100 fails.
                        if (amount != intKakekin * count && amount != intKakekinSoryo * count)
                        {
                            msgParams = new string[] { Conversions.ToString(intKakekin), Conversions.ToString(intKakekinSoryo) };
                            // Item 2, the count, is named only on the two amount-mismatch errors,
                            // not on the zero-amount one.
                            itemIds.Add(checkObj3.CheckId);
                            errObjectList.Add(commErr.setErrorObjects("MWMA0228E", checkObj1, msgParams, itemIds));
                        }
                    }
                    else if (Operators.CompareString(checkObj2.CheckValue, "3", false) == 0 && (amount > intKakekin * (count - 1) || amount % intKakekin != 0) && (amount > intKakekinSoryo * (count - 1) || amount % intKakekinSoryo != 0))
                    {
                        // For flag "3" a rate is met when the amount is a multiple of it and at
                        // most rate × (count − 1); the error needs both rates unmet, so with 500,
                        // 600 and count 3, 1000 passes and 1500 fails. The four parameters repeat
                        // the two rates in the same order.
                        msgParams = new string[] { Conversions.ToString(intKakekin), Conversions.ToString(intKakekinSoryo), Conversions.ToString(intKakekin), Conversions.ToString(intKakekinSoryo) };
                        itemIds.Add(checkObj3.CheckId);
                        errObjectList.Add(commErr.setErrorObjects("MWMA0229E", checkObj1, msgParams, itemIds));
                    }
                }
            }
            catch (Exception ex)
            {
                // SetProjectError records the exception in the Visual Basic Err state, and throw
                // then passes it on unchanged to the caller.
                ProjectData.SetProjectError(ex);
                throw;
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.30
        /// </summary>
        public static List<CommErr.err_object> sokanCheck30(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            // Items 6, 3 and 0 from the Var1 caller; item 0 here is the anchor of the error.
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // & binds tighter than &&, so this reads as (item 0 "1" and item 1 "1") and item 2
                // neither "1" nor "4"; for example "1","1","2" fails and "1","1","4" passes.
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "1", false) == 0 && !(Operators.CompareString(checkObj3.CheckValue, "1", false) == 0 | Operators.CompareString(checkObj3.CheckValue, "4", false) == 0))
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0230E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0230E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }

        /// <summary>
        ///  総括票チェック1.31
        /// </summary>
        public static List<CommErr.err_object> sokanCheck31(List<CommErr.err_object> errObjectList, List<FormatCheckMod.err_check_object> checkObjectList)
        {
            FormatCheckMod.err_check_object checkObj1 = checkObjectList[0];
            FormatCheckMod.err_check_object checkObj2 = checkObjectList[1];
            FormatCheckMod.err_check_object checkObj3 = checkObjectList[2];
            string[] msgParams = new string[0];
            List<string> itemIds = new List<string>();
            itemIds.Add(checkObj1.CheckId);
            itemIds.Add(checkObj2.CheckId);
            itemIds.Add(checkObj3.CheckId);

            try
            {
                // Error when item 0 is "1", item 1 "2" and item 2 anything but "1", including
                // empty; "1","2","1" passes.
                if (Operators.CompareString(checkObj1.CheckValue, "1", false) == 0 & Operators.CompareString(checkObj2.CheckValue, "2", false) == 0 && Operators.CompareString(checkObj3.CheckValue, "1", false) != 0)
                {
                    errObjectList.Add(commErr.setErrorObjects("MWMA0235E", checkObj1, msgParams, itemIds));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                errObjectList.Add(commErr.setErrorObjects("MWMA0230E", checkObj1, msgParams, itemIds));
                ProjectData.ClearProjectError();
            }
            return errObjectList;
        }
    }
}
