/*
 * Keeps an ordered list of SlpField entries and brings it in line with a list of SlpDbField
 * database definitions. MergeFieldDefs works in two passes. The first pass walks the definitions:
 * it refreshes the database name, type and size of a field with the same id, or appends a new
 * field. The second pass deletes every field whose id has no definition. The three-argument
 * overload can also seed new fields through SetInitializeProperty, numbering them in the order
 * they are created. Static helpers move a field's value list into and out of a WinForms ComboBox,
 * and they depend on the combo items keeping the same order as m_aValues.
 */
namespace Teltavik.Slp.Setup
{
	using System;
    using System.Collections;
    using System.Windows.Forms;
    using Teltavik.Slp.ScaleDb;

	/// <summary>
	/// Besides the SlpArchive path in SlpSerialize, this attribute lets .NET runtime serialization
	/// handle the class, which also requires the list and its items to be serializable.
	/// </summary>
	[Serializable]
    public class SlpFieldList : ISlpSetupItem
	{
        /// <summary>
        /// Public and changed directly by callers. The lookup and merge code casts every element to
        /// SlpField and acts only on the first field with a given id.
        /// </summary>
        public SlpArrayList m_aFields = new SlpArrayList();

		public SlpFieldList()
		{
		}

		/// <summary>
		/// Wraps the given ArrayList in a new SlpArrayList, replacing the empty list created by the
		/// field initializer.
		/// </summary>
		public SlpFieldList(ArrayList aFields)
		{
			m_aFields = new SlpArrayList(aFields);
		}

        #region ISlpSetupItem Members

        public void SlpSerialize(SlpArchive ar)
        {
            // Checks the archive against version 100 before the field list is serialized; the list
            // is the only member this class stores.
            ar.CheckVersion(100);
            m_aFields.SlpSerialize(ar);
        }

        #endregion

        /// <summary>
        /// フィールドを返す
        /// </summary>
        /// <param name="nFieldId">フィールドID</param>
        /// <returns>フィールドインスタンス</returns>
        public SlpField GetSlpField(int nFieldId)
        {
            // Linear scan that returns the first field with a matching id, or null when the list
            // is empty or no id matches, so callers must check for null.
            foreach (SlpField field in m_aFields)
            {
                if (field.m_nId == nFieldId)
                {
                    return field;
                }
            }

            return null;
        }
        
        /// <summary>
        /// データベース定義から、レーバー作成定義のフィールドアレイリストをマージする
        /// </summary>
        /// <param name="aDbFieldDefs">対象のアレイリスト</param>
        /// <param name="nFlagCnt">レーベー定義のフラッググループの数</param>
        public void MergeFieldDefs(ArrayList aDbFieldDefs, int nFlagCnt = 0)
        {
            // Pass one. Null definitions are skipped here, and pass two never counts them as a
            // match either.
            foreach (SlpDbField pField in aDbFieldDefs)
            {
                if (null != pField)
                {
                    // Count is re-read for each definition, so a field appended for an earlier
                    // definition is searched as well. A repeated id therefore updates that field
                    // instead of adding a second one.
                    int nSize = m_aFields.Count;
                    bool bFound = false;
                    for (int ii = 0; ii < nSize && bFound == false; ii++)
                    {
                        //詳細:V2.05.05(01)-12
                        // 既存フィールドだがデータベース再編情報の取得を
                        // 必ず行うよう修正
                        SlpField pFoundField = (SlpField)m_aFields[ii];
                        // A match keeps every other setting of the field, including its display
                        // name m_sName, and overwrites only the database name, type and size.
                        if (pFoundField.m_nId == pField.m_nFieldId)
                        {
                            bFound = true;
                            pFoundField.m_sDbName = pField.m_sName;
                            pFoundField.m_nType = pField.m_nType;
                            pFoundField.m_nSize = pField.m_nSize;
                        }
                    }

                    if (false == bFound)
                    {
                        // A new field gets its flag-group count from nFlagCnt, which defaults to
                        // 0, and uses the database name as both display name and database name.
                        SlpField pNewField = new SlpField(nFlagCnt);
                        pNewField.m_sName = pField.m_sName;
                        pNewField.m_nId = pField.m_nFieldId;
                        pNewField.m_sDbName = pField.m_sName;
                        pNewField.m_nType = pField.m_nType;
                        pNewField.m_nSize = pField.m_nSize;
                        pNewField.m_bSkipSendNet4 = true;

                        m_aFields.Add(pNewField);
                    }
                }
            }

            // Pass two deletes every field whose id matches no non-null definition, so the result
            // holds exactly the ids in aDbFieldDefs. Example: fields 1, 2, 3 merged with
            // definitions 1, 3, 4 end as 1, 3, 4, with 4 appended last.
            int nDbFieldSize = aDbFieldDefs.Count;
            for (int ii = 0; ii < m_aFields.Count; ii++)
            {
                SlpField pField = (SlpField)m_aFields[ii];
                bool bFound = false;
                for (int jj = 0; jj < nDbFieldSize && bFound == false; jj++)
                {
                    // Indexed access with a cast, as foreach does in pass one; an element that is
                    // not an SlpDbField throws InvalidCastException in either place.
                    SlpDbField pDbField = (SlpDbField)aDbFieldDefs[jj];

                    if (null != pDbField && pField.m_nId == pDbField.m_nFieldId)
                    {
                        bFound = true;
                    }
                }

                if (false == bFound)
                {
                    // RemoveAt shifts the next field into index ii, so ii is stepped back to
                    // examine that field. The loop condition re-reads Count for the same reason.
                    m_aFields.RemoveAt(ii);
                    ii--;
                }
            }
        }

        /// <summary>
        /// アレイリストをマージする BS500
        /// </summary>
        /// <param name="aDbFieldDefs">対象のアレイリスト</param>
        /// <param name="nFlagCnt">レーベー定義のフラッググループの数</param>
        /// <param name="IsIndicator">計量器モデルがBS500か判断するフラグ false：！BS500 true：BS500</param>
        public void MergeFieldDefs(ArrayList aDbFieldDefs, int nFlagCnt, bool IsIndicator)
        {
            // Display-order counter passed to SetInitializeProperty by ref. It rises only when a
            // new field is initialized, so new fields get m_nSeqNo 0, 1, 2 and so on in definition
            // order, whatever numbers the existing fields hold.
            int nSeqno = 0; // 表示順追加用

            // Same two-pass merge as the two-argument overload; the only difference is that new
            // fields are initialized when IsIndicator is true.
            foreach (SlpDbField pField in aDbFieldDefs)
            {
                if (null != pField)
                {
                    int nSize = m_aFields.Count;
                    bool bFound = false;
                    for (int ii = 0; ii < nSize && bFound == false; ii++)
                    {
                        SlpField pFoundField = (SlpField)m_aFields[ii];
                        if (pFoundField.m_nId == pField.m_nFieldId)
                        {
                            bFound = true;
                            pFoundField.m_sDbName = pField.m_sName;
                            pFoundField.m_nType = pField.m_nType;
                            pFoundField.m_nSize = pField.m_nSize;
                        }
                    }

                    // CK900の未初期化プロパティ対応のため、nFlagCnt:
                    // をプロパティに追加。初期化はBS500のみ
                    if (false == bFound)
                    {
                        // Unlike the other overload, nFlagCnt has no default here and must be
                        // passed.
                        SlpField pNewField = new SlpField(nFlagCnt);
                        pNewField.m_sName = pField.m_sName;
                        pNewField.m_nId = pField.m_nFieldId;
                        pNewField.m_sDbName = pField.m_sName;
                        pNewField.m_nType = pField.m_nType;
                        pNewField.m_nSize = pField.m_nSize;
                        pNewField.m_bSkipSendNet4 = true;

                        // BS500は初期化する。IsIndicator = true
                        if (true == IsIndicator)
                        {
                            // 初期化処理
                            SetInitializeProperty(pNewField, pField, ref nSeqno);
                        }

                        // Initialization happens before Add, so a field enters the list already
                        // named and bounded. Fields matched in the loop above are never
                        // re-initialized.
                        m_aFields.Add(pNewField);
                    }
                }
            }

            // Removal works as in the other overload. The m_nSeqNo values of the remaining fields
            // are not renumbered, so deletions can leave gaps.
            int nDbFieldSize = aDbFieldDefs.Count;
            for (int ii = 0; ii < m_aFields.Count; ii++)
            {
                SlpField pField = (SlpField)m_aFields[ii];
                bool bFound = false;
                for (int jj = 0; jj < nDbFieldSize && bFound == false; jj++)
                {
                    SlpDbField pDbField = (SlpDbField)aDbFieldDefs[jj];

                    if (null != pDbField && pField.m_nId == pDbField.m_nFieldId)
                    {
                        bFound = true;
                    }
                }

                if (false == bFound)
                {
                    m_aFields.RemoveAt(ii);
                    ii--;
                }
            }
        }
        
        /// <summary>
        /// プロパティの追加・値初期化を行なうメソッド
        /// </summary>
        /// <param name="field">対象のフィールド</param>
        /// <param name="dbField">EXCELからの初期値</param>
        /// <param name="nSeqno">シーケンス番号</param>
        private void SetInitializeProperty(SlpField field, SlpDbField dbField, ref int nSeqno)
        {
            // Common defaults come first: minimum 0, displayed, enabled, not printed, and the
            // sequence number from nSeqno. The switch below then sets the name and limits for each
            // id and turns printing on for some ids.
            field.m_nMinValue = 0;
            field.m_bIsDisplay = true;          // 表示
            field.m_bIsEnabled = true;          // 有効フィールド
            field.m_bIsPrint = false;           // 印字禁止
            field.m_nSeqNo = nSeqno;            // シーケンス番号
            field.m_nIsDisplayCharString = SlpField.DisplayCharStringFlag.Initial;  // 文字種別

            // New SlpFieldValue objects are built on each call, so separate fields never share
            // these choice entries. Each entry pairs a stored number with the text shown in a
            // ComboBox.
            SlpFieldValue Gram = new SlpFieldValue(0, "g");
            SlpFieldValue Kilo = new SlpFieldValue(1, "kg");
            SlpFieldValue Print = new SlpFieldValue(1, "Print");
            SlpFieldValue DoNotPrint = new SlpFieldValue(2, "No Print");
            SlpFieldValue Relative = new SlpFieldValue(2, "Relative");
            SlpFieldValue Design = new SlpFieldValue(1, "Designate");
            SlpFieldValue Actual = new SlpFieldValue(2, "Installed Time");

            // An id outside 0 to 65 matches no case and keeps only the common defaults and the
            // database name the caller copied into m_sName.
            switch (field.m_nId)
            { 
                #region [0], Item No.
                case 0:
                    // The name set in each case replaces the database name in m_sName; m_sDbName
                    // still holds the database name.
                    field.m_sName = "Item No.";
                    field.m_nMaxValue = 99999999;
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [1], Item Code
                case 1:
                    field.m_sName = "Item Code";
                    field.m_nEditWidth = 20;
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [2], UnitWeight
                case 2:
                    field.m_sName = "Unit Weight";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [3], UnitWeightUnits
                case 3:
                    field.m_sName = "Unit Weight Symbol";
                    field.m_nEditWidth = 2;
                    // If m_aValues starts empty, inserting at 0 and then 1 gives the order g, kg.
                    // Their stored values 0 and 1 then equal their ComboBox indices.
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [4], SafeFactor
                case 4:
                    field.m_sName = "Safe Factor";
                    field.m_nMaxValue = 999999;
                    break;
                #endregion
                #region [5], Target Quantity
                case 5:
                    field.m_sName = "Target Qty.";
                    field.m_nMaxValue = 999999;
                    break;
                #endregion
                #region [6], TareWeight
                case 6:
                    field.m_sName = "Tare";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [7], TareWeightUnit
                case 7:
                    field.m_sName = "Tare Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [8], UpperLimitTareWeight
                case 8:
                    field.m_sName = "Upper Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [9], UpperLimitTareWeightUnits
                case 9:
                    field.m_sName = "Upper Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [10], Standard Value
                case 10:
                    field.m_sName = "Standard Value";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [11], StandardUnits Value
                case 11:
                    field.m_sName = "Standard Value Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [12], LowerLimit Value
                case 12:
                    field.m_sName = "Lower Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [13], LowerLimit Units
                case 13:
                    field.m_sName = "Lower Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [14], Setting1
                case 14:
                    field.m_sName = "Setting1";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [15], Setting1Unit
                case 15:
                    field.m_sName = "Setting1 Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [16], Setting2
                case 16:
                    field.m_sName = "Setting2";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [17], Setting2Unit
                case 17:
                    field.m_sName = "Setting2 Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [18], Setting3
                case 18:
                    field.m_sName = "Setting3";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [19], Setting3Unit
                case 19:
                    field.m_sName = "Setting3 Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [20], Location
                case 20:
                    field.m_sName = "Location";
                    field.m_nMaxValue = 255;
                    break;
                #endregion
                #region [21], SubCode1
                case 21:
                    field.m_sName = "Sub Code1";
                    field.m_nEditWidth = 10;
                    break;
                #endregion
                #region [22], SubCode2
                case 22:
                    field.m_sName = "Sub Code2";
                    field.m_nEditWidth = 10;
                    break;
                #endregion
                #region [23], StockWeightQty
                case 23:
                    field.m_sName = "Stock Weight Qty.";
                    field.m_nMaxValue = 999999999;
                    field.m_nEditWidth = 10;
                    break;
                #endregion
                #region [24], StockWeightQtyUnit
                case 24:
                    field.m_sName = "Stock Weight Qty. Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [25], OrderWeightQty
                case 25:
                    field.m_sName = "Order Weight Qty.";
                    field.m_nMaxValue = 999999999;
                    field.m_nEditWidth = 10;
                    break;
                #endregion
                #region [26], OrderWeightQtyUnit
                case 26:
                    field.m_sName = "Order Weight Qty. Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [27], SubTotalTarget
                case 27:
                    field.m_sName = "Subtotal Target";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [28], SubTotalTargetUnit
                case 28:
                    field.m_sName = "Subtotal Target Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [29], SubTotalTargetFrequency
                case 29:
                    field.m_sName = "Subtotal Target Frequency";
                    field.m_nMaxValue = 999999;
                    break;
                #endregion
                #region [30], Label Name0
                case 30:
                    field.m_sName = "Item Name";
                    field.m_nEditWidth = 198;
                    field.m_bIsPrint = true;
                    break;
                #endregion
                #region [31], LotNo
                case 31:
                    field.m_sName = "Material Lot";
                    field.m_nEditWidth = 20;
                    break;
                #endregion
                #region [32], WeightUpperLimit
                case 32:
                    field.m_sName = "Weight Upper Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [33], WeightUpperLimitUnit
                case 33:
                    field.m_sName = "Weight Upper Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [34], WeightLowerLimit
                case 34:
                    field.m_sName = "Weight Lower Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [35], WeightLowerLimitUnit
                case 35:
                    field.m_sName = "Weight Lower Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [36], NetWeightUpperLimit
                case 36:
                    field.m_sName = "Fin. Wgt. Upper Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [37], NetWeightUpperLimitUnit
                case 37:
                    field.m_sName = "Fin. Wgt. Upper Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [38], NetWeightLowerLimit
                case 38:
                    field.m_sName = "Fin. Wgt. Lower Limit";
                    field.m_nMaxValue = 999999;
                    field.m_nEditWidth = 7;
                    break;
                #endregion
                #region [39], NetWeightLowerLimitUnit
                case 39:
                    field.m_sName = "Fin. Wgt. Lower Limit Symbol";
                    field.m_nEditWidth = 2;
                    field.m_aValues.Insert(0, Gram);
                    field.m_aValues.Insert(1, Kilo);
                    break;
                #endregion
                #region [40], ProcessDateFlag
                case 40:
                    field.m_sName = "Process Date Flag";
                    field.m_nMaxValue =9;
                    // Here the stored values 1 and 2 differ from the combo indices 0 and 1.
                    // Callers must translate through RefreshComboBoxFromField and
                    // GetComboBoxFieldValue instead of using SelectedIndex; the default 1 is the
                    // first entry.
                    field.m_aValues.Insert(0, Print);
                    field.m_aValues.Insert(1, DoNotPrint);
                    field.m_nDefaultValue = 1;
                    break;
                #endregion
                #region [41], ProcessTimePrintFlag
                case 41:
                    field.m_sName = "Process Time Print Flag";
                    field.m_nMaxValue =9;
                    field.m_aValues.Insert(0, Print);
                    field.m_aValues.Insert(1, DoNotPrint);
                    field.m_nDefaultValue = 1;
                    break;
                #endregion
                #region [42], ProcessTimeFlag
                case 42:
                    field.m_sName = "Process Time Flag";
                    field.m_nMaxValue = 9;
                    // As with the print flags, the two choices store 1 and 2, and the default 1 is
                    // the first entry.
                    field.m_aValues.Insert(0, Design);
                    field.m_aValues.Insert(1, Actual);
                    field.m_nDefaultValue = 1;
                    break;
                #endregion
                #region [43], Process Time
                case 43:
                    field.m_sName = "Process Time";
                    field.m_nMaxValue = 9999;                    
                    break;
                #endregion
                #region [44], Use By Flag
                case 44:
                    field.m_sName = "Use By Flag";
                    field.m_nMaxValue =9;
                    field.m_aValues.Insert(0, Print);
                    field.m_aValues.Insert(1, DoNotPrint);
                    field.m_nDefaultValue = 1;
                    break;
                #endregion
                #region [45], UseByTimePrintFlag
                case 45:
                    field.m_sName = "Use By Time Print Flag";
                    field.m_nMaxValue =9;
                    field.m_aValues.Insert(0, Print);
                    field.m_aValues.Insert(1, DoNotPrint);
                    field.m_nDefaultValue = 1;
                    break;
                #endregion
                #region [46], UseByTimeFlag
                case 46:
                    field.m_sName = "Use By Time Flag";
                    field.m_nMaxValue = 9;
                    field.m_aValues.Insert(0, Relative);
                    // The default 2 equals the value of the single choice inserted above.
                    field.m_nDefaultValue = 2;
                    break;
                #endregion
                #region [47], Use By Time
                case 47:
                    field.m_sName = "Use By Period";
                    field.m_nMaxValue = 9999;                    
                    break;
                #endregion
                #region [48], Absolute Use By Time
                case 48:
                    field.m_sName = "Use By Time";
                    field.m_nMaxValue = 9999;                    
                    break;
                #endregion
                #region [49], Format Number
                case 49:
                    field.m_sName = "Format No.";
                    field.m_nMaxValue = 99;
                    break;
                #endregion
                #region [50], Subtotal Format Number
                case 50:
                    field.m_sName = "Subtotal Format No.";
                    field.m_nMaxValue = 99; //  CK600 Subtotal Format Number max value should be 99
                    break;
                #endregion
                #region [51], Tare1 Number
                case 51:
                    field.m_sName = "Tare1 No.";
                    field.m_nMaxValue = 9999;
                    // m_nSelectId is a plain number that the switch assigns; ids 51 and 52 get the
                    // same one.
                    field.m_nSelectId = 162;
                    break;
                #endregion
                #region [52], Subtare Number
                case 52:
                    field.m_sName = "Tare2 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 162;
                    break;
                #endregion
                #region [53], Number Of Tare2
                case 53:
                    field.m_sName = "Number Of Tare2";
                    field.m_nMaxValue = 99;
                    field.m_nMinValue = 1;  //  It is not possible to input 0
                    break;
                #endregion
                #region [54], Bar Code
                case 54:
                    field.m_sName = "BarCode";
                    field.m_nMaxValue = 9;
                    break;
                #endregion
                #region [55], Free1 Number
                case 55:
                    field.m_sName = "Free1 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 157;
                    break;
                #endregion
                #region [56], Free2 Conditions
                case 56:
                    field.m_sName = "Free2 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 158;
                    break;
                #endregion
                #region [57], Free3 Conditions
                case 57:
                    field.m_sName = "Free3 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 159;
                    break;
                #endregion
                #region [58], Free4 Conditions
                case 58:
                    field.m_sName = "Free4 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 160;
                    break;
                #endregion
                #region [59], Free5 Conditions
                case 59:
                    field.m_sName = "Free5 No.";
                    field.m_nMaxValue = 9999;
                    field.m_nSelectId = 161;
                    break;
                #endregion
                #region [60], Logo Number
                case 60:
                    field.m_sName = "Logo No.";
                    field.m_nMaxValue = 99999999;
                    break;
                #endregion
                #region [61], Scale Number
                case 61:
                    field.m_sName = "Scale No.";
                    field.m_nMaxValue = 4;
                    break;
                #endregion
                #region Label Quantity
                case 62:
                    field.m_sName = "Label Qty.";
                    field.m_nMaxValue = 99;
                    break;
                #endregion
                #region Subtotal Label Quantity	
                case 63:
                    field.m_sName = "Sub Total Label Qty.";
                    field.m_nMaxValue = 99; // CK900 Subtotal Format Label Qty. Max value shoud be 99
                    break;
                #endregion
                #region Lot1
                case 64:
                    field.m_sName = "Lot";
                    field.m_nEditWidth = 20; // CK900の定義書 Lot:20文字確認済み Ref.(2-15) (2-17)
                    break;
                #endregion
                #region Lot2
                case 65:
                    field.m_sName = "Lot2";
                    field.m_nEditWidth = 20;
                    break;
                #endregion
            }
            // Runs after the switch for every id, handled or not, so the caller's counter ends up
            // equal to the number of fields initialized.
            nSeqno++;
        }
                
        /// <summary>
        /// 対象ComboBoxに、フィールドの値を初期化する
        /// </summary>
        /// <param name="field">対象のフィールド</param>
        /// <param name="nValue">フィールドから取る値</param>
        /// <param name="comboBox">表示先のComboBox</param>
        public static void InitComboBoxFromField(SlpField field, int nValue, System.Windows.Forms.ComboBox comboBox)
        {
            // Items are appended, not replaced, so the ComboBox must start empty for its indices
            // to match m_aValues. When no value equals nValue the first item is selected; when
            // several do, the last match wins. Example: nValue 2 on a Print/No Print field selects
            // index 1.
            int nSelect = 0;
            foreach (SlpFieldValue val in field.m_aValues)
            {
                comboBox.Items.Add(val.m_sName);
                if (val.m_nValue == nValue)
                {
                    nSelect = comboBox.Items.Count - 1;
                }
            }

            // Guards an empty list, because setting SelectedIndex to 0 on a ComboBox with no items
            // throws ArgumentOutOfRangeException.
            if (comboBox.Items.Count > 0)
            {
                comboBox.SelectedIndex = nSelect;
            }
        }

        /// <summary>
        /// 対象ComboBoxで、フィールドの値に一致する項目を選択する
        /// </summary>
        /// <param name="field">対象のフィールド</param>
        /// <param name="nValue">フィールドから取る値</param>
        /// <param name="comboBox">表示先のComboBox</param>
        public static bool RefreshComboBoxFromField(SlpField field, int nValue, System.Windows.Forms.ComboBox comboBox)
        {
            // Treats ComboBox item i as value i of m_aValues, which is how InitComboBoxFromField
            // builds it. When no value matches, it returns false and leaves the selection as it
            // was.
            for (int ii = 0; ii < field.m_aValues.Count; ii++)
            {
                SlpFieldValue item = (SlpFieldValue)field.m_aValues[ii];
                if (item.m_nValue == nValue)
                {
                    comboBox.SelectedIndex = ii;
                    return true;
                }
            } 

            return false;
        }

        /// <summary>
        /// Reverse of RefreshComboBoxFromField: maps the selected index back to its stored value.
        /// Index 1 gives 1 on a g/kg field and 2 on a Print/No Print field. It returns 0 when
        /// nothing is selected (index -1) or the index lies past the value list, so a result of 0
        /// can also be the stored value of g.
        /// </summary>
        public static int GetComboBoxFieldValue(SlpField field, System.Windows.Forms.ComboBox comboBox)
        {
            int nIndex = comboBox.SelectedIndex;
            if (nIndex < 0 || nIndex >= field.m_aValues.Count)
            {
                return 0;
            }
            return ((SlpFieldValue)field.m_aValues[nIndex]).m_nValue;
        }

        /// <summary>
        /// Casts each field id to SlpApp.PLU_FIELDS and calls SetFlag(1, 1) on fields whose id is
        /// one of the fifteen members listed below. Other fields are not touched, and nothing is
        /// cleared, so calling it again only sets the same flags again.
        /// </summary>
        public void InitNzPluSkipSend()
        {
            foreach (SlpField field in m_aFields)
            {
                switch ((Teltavik.Slp.SlpApp.PLU_FIELDS)field.m_nId)
                {
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.WRAPMODE:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.WRAPSPEED:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.VOLUME:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.LABELPOS:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.ROTATE:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.EYECATCH_PRINTFLAG:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.TRAYFLAG:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.SERVEHEIGHT:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.LABELLINGMODE:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.WRAPPING:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.FEEDRATE:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.LOGO1:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.LOGO2:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.TRAYNO:
                    case Teltavik.Slp.SlpApp.PLU_FIELDS.LOGO3:
                        {
                            field.SetFlag(1, 1);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// nNo counts from 1: slot nNo - 1 of each field's import sequence, from and to lists is
        /// set to 0. A field is skipped when its m_nImportSeqNoList has no such slot. Example: nNo
        /// 2 resets index 1 on fields whose sequence list holds at least two entries.
        /// </summary>
        public void ClearCustomPluImportFields(int nNo)
        {
            foreach (SlpField field in m_aFields)
            {
                if (field.m_nImportSeqNoList.Count > nNo - 1)
                {
                    field.m_nImportSeqNoList[nNo - 1] = 0;
                    field.m_nImportFromList[nNo - 1] = 0;
                    field.m_nImportToList[nNo - 1] = 0;
                }
            }

        }

        /// <summary>
        /// Resets all import settings of every field through SlpField.InitCustomPluImportSettings,
        /// whereas ClearCustomPluImportFields resets a single slot.
        /// </summary>
        public void ClearAllCustomPluImportFields()
        {
            foreach (SlpField field in m_aFields)
            {
                field.InitCustomPluImportSettings();
            }
        }
    }
}
