/*
 * Maintains preset key rows in a DataTable for automatic keyboard presets. CopyToPresetKeyDataRow
 * fills a preset key row from a default layout row and takes its key ID from GetNextKeyId.
 * DeleteAutoPresetKey removes one PLU from a keyboard location and group: it shifts the remaining
 * PLUs forward into earlier layout slots, then deletes the freed rows and emptied pages. GetDesc
 * wraps description text the way a multiline TextBox sized to the key columns would, then trims it
 * to the layout's line limit. All row reads and writes go through SlpDbTable accessors by column
 * position.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Utils
{
    public class SlpAutomatedPreset
    {
        /// <summary>
        /// Column positions 0 to 31 are copied one for one, so both rows must share that column
        /// order. If drPresetKey is not yet in datatablePresetKey, two rows filled before either is
        /// added get the same key ID.
        /// </summary>
        public static void CopyToPresetKeyDataRow(SlpDbTable tablePresetKey, DataTable datatablePresetKey, DataRow drPresetKey, DataRow drDefLayout)
        {
            int nValue = 0;
            string sValue = string.Empty;

            //各カラムの値を記録
            int nKeyboardNo = tablePresetKey.GetNumericValue(drDefLayout, 0);
            tablePresetKey.SetValue(drPresetKey, 0, nKeyboardNo);              //Keyboard No
            // The key ID is not copied from the layout; it is the next free ID on the same
            // keyboard.
            nValue = SlpAutomatedPreset.GetNextKeyId(tablePresetKey, datatablePresetKey, nKeyboardNo);
            tablePresetKey.SetValue(drPresetKey, 1, nValue);                   //Key ID
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 2);
            tablePresetKey.SetValue(drPresetKey, 2, nValue);                   //Key Location
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 3);
            tablePresetKey.SetValue(drPresetKey, 3, nValue);                   //Group No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 4);
            tablePresetKey.SetValue(drPresetKey, 4, nValue);                   //Page No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 5);
            tablePresetKey.SetValue(drPresetKey, 5, nValue);                   //Layout Key ID
            sValue = tablePresetKey.GetStringValue(drDefLayout, 6);
            tablePresetKey.SetValue(drPresetKey, 6, sValue);                   //Layout Key
            sValue = tablePresetKey.GetStringValue(drDefLayout, 7);
            tablePresetKey.SetValue(drPresetKey, 7, sValue);                   //Layout Desc
            sValue = tablePresetKey.GetStringValue(drDefLayout, 8);
            tablePresetKey.SetValue(drPresetKey, 8, sValue);                   //Function Key Name
            sValue = tablePresetKey.GetStringValue(drDefLayout, 9);
            tablePresetKey.SetValue(drPresetKey, 9, sValue);                   //Case Label Text
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 10);
            tablePresetKey.SetValue(drPresetKey, 10, nValue);                   //Case Label Font Size
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 11);
            tablePresetKey.SetValue(drPresetKey, 11, nValue);                   //Case Label Line Spacing No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 12);
            tablePresetKey.SetValue(drPresetKey, 12, nValue);                   //Label Column No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 13);
            tablePresetKey.SetValue(drPresetKey, 13, nValue);                   //Registration Info
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 14);
            tablePresetKey.SetValue(drPresetKey, 14, nValue);                   //Registration No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 15);
            tablePresetKey.SetValue(drPresetKey, 15, nValue);                   //Registration Keyboard No
            sValue = tablePresetKey.GetStringValue(drDefLayout, 16);
            tablePresetKey.SetValue(drPresetKey, 16, sValue);                   //Registration Info Text
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 17);
            tablePresetKey.SetValue(drPresetKey, 17, nValue);                   //Display Color
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 18);
            tablePresetKey.SetValue(drPresetKey, 18, nValue);                   //Extra Msg Type ID
            sValue = tablePresetKey.GetStringValue(drDefLayout, 19);
            tablePresetKey.SetValue(drPresetKey, 19, sValue);                   //Extra Msg Desc
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 20);
            tablePresetKey.SetValue(drPresetKey, 20, nValue);                   //Extra Msg Desc Font Size
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 21);
            tablePresetKey.SetValue(drPresetKey, 21, nValue);                   //Extra Msg Desc Line No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 22);
            tablePresetKey.SetValue(drPresetKey, 22, nValue);                   //Extra Msg Desc Spacing No
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 23);
            tablePresetKey.SetValue(drPresetKey, 23, nValue);                   //Extra Msg Desc Column No
            sValue = tablePresetKey.GetStringValue(drDefLayout, 24);
            tablePresetKey.SetValue(drPresetKey, 24, sValue);                   //PLU Key Name
            sValue = tablePresetKey.GetStringValue(drDefLayout, 25);
            tablePresetKey.SetValue(drPresetKey, 25, sValue);                   //PLU Key Desc

            sValue = tablePresetKey.GetStringValue(drDefLayout, 26);
            tablePresetKey.SetValue(drPresetKey, 26, sValue);					//PLU Key Desc2
            sValue = tablePresetKey.GetStringValue(drDefLayout, 27);
            tablePresetKey.SetValue(drPresetKey, 27, sValue);					//PLU Key Desc3
            sValue = tablePresetKey.GetStringValue(drDefLayout, 28);
            tablePresetKey.SetValue(drPresetKey, 28, sValue);					//PLU Key Desc4
            sValue = tablePresetKey.GetStringValue(drDefLayout, 29);
            tablePresetKey.SetValue(drPresetKey, 29, sValue);					//PLU Key Desc5
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 30);
            tablePresetKey.SetValue(drPresetKey, 30, nValue);					//Print Qty
            nValue = tablePresetKey.GetNumericValue(drDefLayout, 31);
            tablePresetKey.SetValue(drPresetKey, 31, nValue);					//Keytop Print Flag
        }

        /// <summary>
        /// nRecNo is the keyboard number. The result is the highest KeyId among that keyboard's
        /// current rows plus one, and gaps are not reused: IDs 1, 2 and 5 give 6, and a keyboard
        /// with no rows gives 1. DataTable.Select skips rows already marked deleted.
        /// </summary>
        public static int GetNextKeyId(SlpDbTable tablePresetKey, DataTable datatablePresetKey, int nRecNo)
        {
            int nNewKeyId = 0;
            DataRow[] drArrayPresetKey = datatablePresetKey.Select(string.Format("KeyboardNo = {0}", nRecNo.ToString()), "KeyId DESC");
            if (drArrayPresetKey.Length > 0)
            {
                nNewKeyId = tablePresetKey.GetNumericValue(drArrayPresetKey[0], (int)PresetKeyFieldIndex.KeyId);
            }
            nNewKeyId++;
            return nNewKeyId;
        }

        /// <summary>
        /// The selected rows are PLU keys with a layout slot on the given keyboard, location and
        /// group, ordered by page and slot. At least one row must match, because the last element
        /// is read immediately. nPageNo serves as the write position. Example with PLUs A, X, B, X,
        /// C and nPluNo = X: A stays in row 0, B moves to row 1, C moves to row 2, and rows 3 and 4
        /// are deleted.
        /// </summary>
        public static void DeleteAutoPresetKey(SlpDbTable tablePresetKey, DataTable datatablePresetKey, int nKeyboardNo, int nLocation, int nGroupNo, long nPluNo, bool bDispOnlyKeyId)
        {
            //ソートしたDataRowを取得
            DataRow[] drArrayPresetKey =
                datatablePresetKey.Select(string.Format("KeyboardNo = {0} and KeyLocation = {1} and GroupNo = {2} and KeyType = 1 and LayoutKeyId > 0",
                                                        nKeyboardNo.ToString(), nLocation.ToString(), nGroupNo.ToString()), "PageNo, LayoutKeyId");

            // The last page number is captured before any row is deleted, because the page cleanup
            // below needs the original last page.
            int nLastPageNo = tablePresetKey.GetNumericValue(drArrayPresetKey[drArrayPresetKey.Length - 1], (int)PresetKeyFieldIndex.PageNo);
            int nPageNo = 0;

            for (int i = 0; i < drArrayPresetKey.Length; i++)
            {
                //PLU No、KeyTypeが一致しないものを前に詰める
                if ((tablePresetKey.GetNumericValue(drArrayPresetKey[i], (int)PresetKeyFieldIndex.PLUNo) != nPluNo) ||
                    (tablePresetKey.GetNumericValue(drArrayPresetKey[i], (int)PresetKeyFieldIndex.KeyType) != (int)PresetKeyType.PLUKey))
                {
                    // Only the PLU and description move. Page, group, layout slot and other
                    // columns stay with the target row.
                    if (i != nPageNo)
                    {
                        // Values are copied only when the write position trails the read position;
                        // a kept row already in place is left untouched.
                        int nMovePluNo = tablePresetKey.GetNumericValue(drArrayPresetKey[i], (int)PresetKeyFieldIndex.PLUNo);
                        string sKeyDesc = tablePresetKey.GetStringValue(drArrayPresetKey[i], (int)PresetKeyFieldIndex.PLUKeyDesc);
                        int nLayoutKeyId = tablePresetKey.GetNumericValue(drArrayPresetKey[nPageNo], (int)PresetKeyFieldIndex.LayoutKeyId);

                        tablePresetKey.SetValue(drArrayPresetKey[nPageNo], (int)PresetKeyFieldIndex.PLUNo, nMovePluNo);
                        //キーボタン名だけの場合は表示を変更しない
                        if (bDispOnlyKeyId == false)
                        {
                            // When bDispOnlyKeyId is true, the target keeps its own description
                            // and only the PLU number shifts.
                            tablePresetKey.SetValue(drArrayPresetKey[nPageNo], (int)PresetKeyFieldIndex.PLUKeyDesc, sKeyDesc);
                        }
                        tablePresetKey.SetValue(drArrayPresetKey[nPageNo], (int)PresetKeyFieldIndex.LayoutKeyId, nLayoutKeyId);
                    }
                    nPageNo++;
                }
            }
            // Rows from the write position onward held either the removed PLU or values already
            // moved forward, so all of them are deleted.
            for (int i = nPageNo; i < drArrayPresetKey.Length; i++)
            {
                ((DataRow)drArrayPresetKey[i]).Delete();
            }
            // If every matching row held the removed PLU, no row survives and no page cleanup
            // runs.
            if (nPageNo > 0)
            {
                // Pages after the last surviving row's page, up to the original last page, no
                // longer hold PLU keys, so their rows with LayoutKeyId 0 are deleted too. The
                // surviving row read here was not deleted, so its page is still readable.
                for (int j = tablePresetKey.GetNumericValue(drArrayPresetKey[nPageNo - 1], (int)PresetKeyFieldIndex.PageNo) + 1; j <= nLastPageNo; j++)
                {
                    foreach (DataRow drPresetKey in datatablePresetKey.Select(string.Format("KeyboardNo = {0} and KeyLocation = {1} and GroupNo = {2} and PageNo = {3} and LayoutKeyId = 0",
                                                                              nKeyboardNo.ToString(), nLocation.ToString(), nGroupNo.ToString(), j.ToString()), "KeyId"))
                    {
                        ((DataRow)drPresetKey).Delete();
                    }
                }

            }
        }

        /// <summary>
        /// Returns at most the layout's description line count (column 32) of lines, joined by CR
        /// LF. Only the first two lines of sDescText are considered.
        /// </summary>
        public static string GetDesc(SlpDbTable tablePresetConfig, SlpDbTable tablePresetDefLayout, DataRow drDefLayout, DataRow drPresetConfig, string sDescText)
        {
            string sDescTextLool = string.Empty;
            using (TextBox textboxDescText = new TextBox())
            {
                textboxDescText.Multiline = true;
                // The font size comes from the layout and is applied in pixels, so a larger size
                // wraps after fewer characters.
                int nFontSize = tablePresetDefLayout.GetNumericValue(drDefLayout, (int)PresetDefLayoutFieldIndex.ExtraMsgDescFontSize);
                textboxDescText.Font = SlpFont.GetFreeSans(nFontSize, FontStyle.Bold, GraphicsUnit.Pixel);
                textboxDescText.Text = string.Empty;
                int nLabelSizeX = tablePresetDefLayout.GetNumericValue(drDefLayout, 10);
                int nKeyColumn = tablePresetConfig.GetNumericValue(drPresetConfig, 7);
                // A bitmap needs a positive width and height, so a zero label size or key column
                // count throws here.
                using (Bitmap bitmap = new Bitmap(nLabelSizeX * nKeyColumn, textboxDescText.Height))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        textboxDescText.Height = 86;
                        // The client width sets the wrap point: a label size of 100 with 2 key
                        // columns gives (100 + 4) × 2 = 208 pixels.
                        textboxDescText.ClientSize = new System.Drawing.Size((nLabelSizeX + 4) * nKeyColumn, textboxDescText.ClientSize.Height);
                    }
                }

                int nDescLine = tablePresetDefLayout.GetNumericValue(drDefLayout, 32);
                char[] cDescText = sDescText.ToCharArray();
                int nPoint = 0;
                // The two calls share nPoint, so the second continues where the first stopped; any
                // text after the second line is dropped.
                string sFirstLineText = SlpDescTextUtils.GetNextLineText(cDescText, ref nPoint);
                string sSecondLineText = SlpDescTextUtils.GetNextLineText(cDescText, ref nPoint);
                textboxDescText.Text = sFirstLineText + "\r\n" + sSecondLineText;
                //文字数
                int nLen = textboxDescText.TextLength;
                int nLineNo = 1;
                for (int i = 0; i < nLen; i++)
                {
                    // An explicit CR LF from the join is copied once, both characters are skipped
                    // and the line counter advances, so the next character is not mistaken for a
                    // wrap.
                    if (i + 2 < nLen)
                    {
                        if (textboxDescText.Text.Substring(i, 2) == "\r\n")
                        {
                            sDescTextLool += "\r\n";
                            i++;
                            nLineNo++;
                            continue;
                        }
                    }
                    //次の行に行なら
                    if (textboxDescText.GetLineFromCharIndex(i) + 1 != nLineNo)
                    {
                        //先頭付近、又は直前が改行でない
                        if (i < 2 || textboxDescText.Text.Substring(i - 2, 2) != "\r\n")
                        {
                            // The check on the preceding two characters keeps a second break from
                            // being added directly after an explicit CR LF.
                            sDescTextLool += "\r\n";
                            nLineNo++;
                        }
                    }
                    sDescTextLool += textboxDescText.Text.Substring(i, 1);
                }
                //最大説明行を超えているものは、使わない。
                string[] sLines = sDescTextLool.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                sDescTextLool = sLines[0];
                for (int i = 1; i < nDescLine && i < sLines.Length; i++)
                {
                    sDescTextLool += "\r\n" + sLines[i];
                }
            }
            return sDescTextLool;
        }
    }
}
