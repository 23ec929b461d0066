/*
 * Keeps the field layouts, as SlpFieldList objects, for production transaction data in three setup
 * items: a general list, an "Iz" list, and a CSV list with a separate extension list. Each
 * Initialization walks field ids from 0 up to FIELDMAX, skips certain ids, and keeps a running
 * count of the ids it visits. A field is added only while the list holds fewer entries than that
 * count, so a call on a loaded list appends only the entries missing from its end. SlpSerialize
 * hands each list to SlpFieldList.SlpSerialize and then uses the archive version to add or remove
 * fields in older layouts. GetTranProdCsvFieldsWithExtension joins the filtered CSV fields with
 * the extension fields into one list.
 */
using System;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.Setup
{
    [Serializable]
    public class SlpSetupTransactionProd : ISlpSetupItem
    {
        /// <summary>
        /// Holds one SlpField per non-skipped TRANPROD_FIELDS id once Initialization has run.
        /// </summary>
        public SlpFieldList m_aTransactionProdFields = new SlpFieldList();

        public SlpSetupTransactionProd()
        {
        }

        /// <summary>
        /// The field list is serialized first; the cleanup below runs only when loading.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            int nCurVer = ar.CheckVersion(101);
            m_aTransactionProdFields.SlpSerialize(ar);
            // On every load at version 101 or later, the list is scanned from its end and only the
            // last field whose id is LABELCOUNTNO and whose name equals the resource text for
            // "LABELCOUNTNO" is removed. The break stops the scan after one removal.
            if (ar.IsLoading())
            {
                if (nCurVer >= 101)
                {
                    for (int i = m_aTransactionProdFields.m_aFields.Count - 1; i >= 0; i--)
                    {
                        if (((SlpField)m_aTransactionProdFields.m_aFields[i]).m_nId == (int)TRANPROD_FIELDS.LABELCOUNTNO
                            && ((SlpField)m_aTransactionProdFields.m_aFields[i]).m_sName == ResourceManage.GetString("LABELCOUNTNO"))
                        {
                            m_aTransactionProdFields.m_aFields.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PLANNO, CHANGEFLAG and ADDFLAG get no field, and iCount advances only for ids that are
        /// kept. With FIELDMAX ids the list therefore ends up with FIELDMAX - 3 entries.
        /// </summary>
        public void Initialization()
        {
            int iFieldId;
            int iCount;

            for (iFieldId = 0, iCount = 0;
                iFieldId < (int)TRANPROD_FIELDS.FIELDMAX;
                iFieldId ++)
            {
                if (iFieldId != (int)TRANPROD_FIELDS.PLANNO
                    && iFieldId != (int)TRANPROD_FIELDS.CHANGEFLAG
                    && iFieldId != (int)TRANPROD_FIELDS.ADDFLAG)
                {
                    iCount ++;
                    IniTransactionProdField(iFieldId, iCount);
                }
            }
        }

        /// <summary>
        /// iCount is the list length that this id's field would produce. If the list already holds
        /// 5 fields, the first 5 kept ids add nothing and only the later ones are appended.
        /// </summary>
        void IniTransactionProdField(int nDbFieldIdx, int iCount)
        {
            if (m_aTransactionProdFields.m_aFields.Count < iCount)
            {
                SlpField tmpField = new SlpField();
                tmpField.m_nId = nDbFieldIdx;
                // The sequence and print sequence numbers are set to the field id, not to the
                // position in the list, so skipped ids leave gaps in the numbering.
                tmpField.m_nSeqNo = nDbFieldIdx;
                tmpField.m_nPrintSeqNo = nDbFieldIdx;
                tmpField.m_bIsDisplay = false;
                tmpField.m_bIsEdit = true;
                tmpField.m_bIsPrint = true;
                tmpField.m_bIsEnabled = false;
                tmpField.m_nDecPtDigits = 0;
                // The display name is looked up with the enum member name as the resource key.
                tmpField.m_sName = ResourceManage.GetString(Enum.GetName(typeof(TRANPROD_FIELDS), nDbFieldIdx));
                tmpField.m_nSize = 25;
                tmpField.m_nEditWidth = 25;
                tmpField.m_nType = dbType.dbText;
                tmpField.m_nMinValue = 0;
                tmpField.m_nMaxValue = 999;
                switch (nDbFieldIdx)
                {
                case (int)TRANPROD_FIELDS.UNITPRICE :
                case (int)TRANPROD_FIELDS.FIXEDPRICE :
                case (int)TRANPROD_FIELDS.MARKPRICE :
                case (int)TRANPROD_FIELDS.PACKCOUNT :
                case (int)TRANPROD_FIELDS.PACKQUANT :
                case (int)TRANPROD_FIELDS.KEY1QUANT :
                case (int)TRANPROD_FIELDS.KEY2QUANT :
                case (int)TRANPROD_FIELDS.COSTPRICE :
                    tmpField.m_bIsEdit = true;
                    break;
                case (int)TRANPROD_FIELDS.USEBYDATE :
                case (int)TRANPROD_FIELDS.TRACEABLEDATE :
                case (int)TRANPROD_FIELDS.PACKEDDATE :
                    tmpField.m_bIsEnabled = false;
                    break;
                // Of the listed cases, PRODBEFOREDATE is the one that departs from the defaults:
                // it gets a size and edit width of 35 and is made read-only.
                case (int)TRANPROD_FIELDS.PRODBEFOREDATE :
                    tmpField.m_nSize = 35;
                    tmpField.m_nEditWidth = 35;
                    tmpField.m_bIsEdit = false;
                    break;
                }

                m_aTransactionProdFields.m_aFields.Add(tmpField);
            }
        }

    }

    /// <summary>
    /// Holds the field list for the "Iz" layout of production transactions, built from
    /// IZ_TRANPROD_FIELDS.
    /// </summary>
    [Serializable]
    public class SlpSetupIzTransactionProd : ISlpSetupItem
    {
        public SlpFieldList m_aIzTransactionProdFields = new SlpFieldList();

        public SlpSetupIzTransactionProd()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            // This list has only version 100 and no migration steps, so a load simply reads the
            // list as stored.
            ar.CheckVersion(100);
            m_aIzTransactionProdFields.SlpSerialize(ar);
        }

        /// <summary>
        /// Ids TIME and SCALENO are skipped. As in SlpSetupTransactionProd, iCount counts only kept
        /// ids and existing entries are not replaced.
        /// </summary>
        public void Initialization()
        {
            int iFieldId;
            int iCount;

            iFieldId = 0;
            iCount = 0;
            for (; iFieldId < (int)IZ_TRANPROD_FIELDS.FIELDMAX; iFieldId++)
            {
                if (iFieldId != (int)IZ_TRANPROD_FIELDS.TIME
                    && iFieldId != (int)IZ_TRANPROD_FIELDS.SCALENO)
                {
                    iCount++;
                    IniTransactionProdField(iFieldId, iCount);
                }
            }
        }

        /// <summary>
        /// The defaults here differ from the other layouts: fields start enabled and read-only, and
        /// the switch then sets the enabled, print and edit flags for each group.
        /// </summary>
        void IniTransactionProdField(int nDbFieldIdx, int iCount)
        {
            if (m_aIzTransactionProdFields.m_aFields.Count < iCount)
            {
                SlpField tmpField = new SlpField();
                tmpField.m_nId = nDbFieldIdx;
                tmpField.m_nSeqNo = nDbFieldIdx;
                tmpField.m_nPrintSeqNo = nDbFieldIdx;
                tmpField.m_bIsDisplay = false;
                tmpField.m_bIsEdit = false;
                tmpField.m_bIsPrint = true;
                tmpField.m_bIsEnabled = true;
                tmpField.m_nDecPtDigits = 0;
                // Besides returning the name, GetInitilizeName also writes to the field for some
                // ids.
                tmpField.m_sName = GetInitilizeName(tmpField, nDbFieldIdx);
                tmpField.m_nSize = 25;
                tmpField.m_nEditWidth = 25;
                tmpField.m_nType = dbType.dbText;
                tmpField.m_nMinValue = 0;
                tmpField.m_nMaxValue = 999;

                switch (nDbFieldIdx)
                {
                // Identifying fields are enabled and printed but not editable.
                case (int)IZ_TRANPROD_FIELDS.DATE :
                case (int)IZ_TRANPROD_FIELDS.TIME :
                case (int)IZ_TRANPROD_FIELDS.SCALENO :
                case (int)IZ_TRANPROD_FIELDS.PLU :
                case (int)IZ_TRANPROD_FIELDS.ITEMCODE :
                case (int)IZ_TRANPROD_FIELDS.ITEMNAME:
                    tmpField.m_bIsEnabled = true;
                    tmpField.m_bIsPrint = true;
                    tmpField.m_bIsEdit = false;
                    break;
                // Lot and blend fields are enabled but neither printed nor editable.
                case (int)IZ_TRANPROD_FIELDS.LOT :
                case (int)IZ_TRANPROD_FIELDS.LOT2 :
                case (int)IZ_TRANPROD_FIELDS.UNITNO :
                case (int)IZ_TRANPROD_FIELDS.BLENDNO :
                case (int)IZ_TRANPROD_FIELDS.BLENDNAME :
                case (int)IZ_TRANPROD_FIELDS.BLENDCODE :
                case (int)IZ_TRANPROD_FIELDS.BLENDWEIGHT :
                case (int)IZ_TRANPROD_FIELDS.BLENDWEIGHTINGSYMBOL :
                case (int)IZ_TRANPROD_FIELDS.LOT3:
                    tmpField.m_bIsEnabled = true;
                    tmpField.m_bIsPrint = false;
                    tmpField.m_bIsEdit = false;
                    break;
                // Weight and quantity fields are enabled, printed and editable.
                case (int)IZ_TRANPROD_FIELDS.WEIGHT :
                case (int)IZ_TRANPROD_FIELDS.QUANTITY :
                case (int)IZ_TRANPROD_FIELDS.UNITWEIGHT :
                    tmpField.m_bIsEnabled = true;
                    tmpField.m_bIsPrint = true;
                    tmpField.m_bIsEdit = true;
                    break;
                // Any other id is disabled and not printed.
                default:
                    tmpField.m_bIsEnabled = false;
                    tmpField.m_bIsPrint = false;
                    break;
                }
                m_aIzTransactionProdFields.m_aFields.Add(tmpField);
            }
        }

        /// <summary>
        /// Starts from the resource text keyed by the enum member name; each listed id then
        /// replaces it with a fixed English label, so the resource text is kept only for ids that
        /// fall to the default case.
        /// </summary>
        private string GetInitilizeName(SlpField field, int nDbFieldIdx)
        {
            string retName = ResourceManage.GetString(Enum.GetName(typeof(IZ_TRANPROD_FIELDS), nDbFieldIdx));

            switch (nDbFieldIdx)
            {
                case (int)IZ_TRANPROD_FIELDS.DATE:
                    retName = "Date";
                    field.m_nEditWidth = 10;
                    break;
                case (int)IZ_TRANPROD_FIELDS.TIME:
                    retName = "Time";
                    field.m_nEditWidth = 08;
                    break;
                case (int)IZ_TRANPROD_FIELDS.SCALENO:
                    retName = "Indicator No.";
                    field.m_nMaxValue = 99;
                    break;
                case (int)IZ_TRANPROD_FIELDS.PLU:
                    retName = "Item No.";
                    field.m_nEditWidth = 20;
                    break;
                case (int)IZ_TRANPROD_FIELDS.ITEMNAME:
                    retName = "Item Name";
                    break;
                case (int)IZ_TRANPROD_FIELDS.ITEMCODE:
                    retName = "Item Code";
                    field.m_nEditWidth = 20;
                    break;
                case (int)IZ_TRANPROD_FIELDS.LOT:
                    retName = "Lot";
                    field.m_nEditWidth = 20;
                    break;
                case (int)IZ_TRANPROD_FIELDS.LOT2:
                    retName = "Lot2";
                    field.m_nEditWidth = 20;
                    break;
                case (int)IZ_TRANPROD_FIELDS.UNITNO:
                    retName = "Unit";
                    break;
                case (int)IZ_TRANPROD_FIELDS.BLENDNO:
                    retName = "Blend No.";
                    break;
                case (int)IZ_TRANPROD_FIELDS.BLENDNAME:
                    retName = "Blend Name";
                    break;
                case (int)IZ_TRANPROD_FIELDS.BLENDCODE:
                    retName = "Blend Code";
                    break;
                case (int)IZ_TRANPROD_FIELDS.BLENDWEIGHT:
                    retName = "Blend Weight";
                    break;
                case (int)IZ_TRANPROD_FIELDS.BLENDWEIGHTINGSYMBOL:
                    retName = "Blend Weight Symbol";
                    break;
                case (int)IZ_TRANPROD_FIELDS.WEIGHT:
                    retName = "Weight";
                    break;
                case (int)IZ_TRANPROD_FIELDS.QUANTITY:
                    retName = "Qty";
                    break;
                case (int)IZ_TRANPROD_FIELDS.UNITWEIGHT:
                    retName = "Unit Weight";
                    break;
                case (int)IZ_TRANPROD_FIELDS.LOT3:
                    retName = "Lot3";
                    field.m_nEditWidth = 20;
                    break;
                default:
                    break;
            }
            return retName;
        }
    }

    /// <summary>
    /// Holds the CSV export layout for production transactions. It has two lists: the main fields
    /// and four extension fields with ids 901 to 904.
    /// </summary>
    [Serializable]
    public class SlpSetupTransactionProdForCSV : ISlpSetupItem
    {

        /// <summary>
        /// The main CSV field list. After migration its order is the load order plus any appended
        /// fields, not id order.
        /// </summary>
        public SlpFieldList m_aTranProdCsvFields = new SlpFieldList();
        public SlpFieldList m_aTranProdCsvExtensionFields = new SlpFieldList();

        public SlpSetupTransactionProdForCSV()
        {
        }

        /// <summary>
        /// Serializes the main list and then patches it by version: it appends COSTPRICE below 101,
        /// removes a label count field at 102 and above, appends STATUS below 104, reads or
        /// rebuilds the extension list depending on 105, and appends five fields below 106.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            int nVer = ar.CheckVersion(106);
            m_aTranProdCsvFields.SlpSerialize(ar);
            if (nVer < 101)
            {
                // Appended at the end of the list with no check for an existing field of that id.
                AddTranProdFieldForCSV(TRANPROD_FIELDS.COSTPRICE,"CostPrice");
            }         

            if (nVer >= 102)
            {
                // This scan runs forward and removes only the first field with id LABELCOUNTNO and
                // the resource name for "LabelCountNo".
                for (int i = 0; i < m_aTranProdCsvFields.m_aFields.Count; i++)
                {                    
                    if (((SlpField)m_aTranProdCsvFields.m_aFields[i]).m_nId == (int)TRANPROD_FIELDS.LABELCOUNTNO
                        && ((SlpField)m_aTranProdCsvFields.m_aFields[i]).m_sName == ResourceManage.GetString("LabelCountNo"))
                    {
                        m_aTranProdCsvFields.m_aFields.RemoveAt(i);
                        break;
                    }
                }
            }

            if (nVer < 104)
            {
                AddTranProdFieldForCSV(TRANPROD_FIELDS.STATUS, "Status");
            }

            // The extension list exists in the archive only from version 105 on. When an older
            // archive is loaded it is built by Initialization instead, which can also append
            // main-list entries while the main list is shorter than its running count.
            if (nVer >= 105)
            {
                m_aTranProdCsvExtensionFields.SlpSerialize(ar);
            }
            else if(ar.IsLoading())
            {  
                if (nVer < 105)
                {
                    Initialization();
                }
            }

            if (nVer < 106)
            {
                // These five fields are appended in this order after any fields added above, so
                // their list positions follow the order of the calls.
                AddTranProdFieldForCSV(TRANPROD_FIELDS.TRANSACTIONDELETEFLAG, "TRANSACTIONDELETEFLAG");
                AddTranProdFieldForCSV(TRANPROD_FIELDS.COOLLOTNO, "COOLLOTNO");
                AddTranProdFieldForCSV(TRANPROD_FIELDS.COOLTEXT, "COOLTEXT");
                AddTranProdFieldForCSV(TRANPROD_FIELDS.DATACREATEDTIMEWITHSECOND, "DATACREATEDTIMEWITHSECOND");
                AddTranProdFieldForCSV(TRANPROD_FIELDS.MTSERIALNO, "MTSERIALNO");
            }
        }

        /// <summary>
        /// The first loop fills the main list like the other layouts, skipping PLANNO, CHANGEFLAG
        /// and ADDFLAG. The second loop, with its own count, fills the extension list with ids 901
        /// to 904.
        /// </summary>
        public void Initialization()
        {
            int iFieldId;
            int iCount;

            for (iFieldId = 0, iCount = 0;
                iFieldId < (int)TRANPROD_FIELDS.FIELDMAX;
                iFieldId ++)
            {
                if (iFieldId != (int)TRANPROD_FIELDS.PLANNO
                    && iFieldId != (int)TRANPROD_FIELDS.CHANGEFLAG
                    && iFieldId != (int)TRANPROD_FIELDS.ADDFLAG)
                {
                    iCount ++;
                    IniTransactionProdFieldForCSV(iFieldId, iCount);
                }
            }

            for (iFieldId = 901, iCount = 0;
                iFieldId < 905;
                iFieldId ++)
            {
                iCount ++;
                IniTranProdCsvExtensionField(iFieldId, iCount);
            }
        }

        /// <summary>
        /// Adds a field only while the list is shorter than iCount. Every field starts enabled,
        /// editable and printable.
        /// </summary>
        private void IniTransactionProdFieldForCSV(int nDbFieldIdx, int iCount)
        {
            if (m_aTranProdCsvFields.m_aFields.Count < iCount)
            {
                SlpField tmpField = new SlpField();
                tmpField.m_nId = nDbFieldIdx;
                tmpField.m_nSeqNo = nDbFieldIdx;
                tmpField.m_nPrintSeqNo = nDbFieldIdx;
                tmpField.m_bIsDisplay = false;
                tmpField.m_bIsEdit = true;
                tmpField.m_bIsPrint = true;
                tmpField.m_bIsEnabled = true;
                tmpField.m_nDecPtDigits = 0;
                // Ids 3 to 29 map to fixed resource keys in this chain, and any other id falls
                // back to its enum member name. The chain therefore follows the numeric ids, not
                // the TRANPROD_FIELDS members.
                if(tmpField.m_nId == 3)
                {
                    tmpField.m_sName = ResourceManage.GetString("RecNo.");
                }
                else if(tmpField.m_nId == 4)
                {
                    tmpField.m_sName = ResourceManage.GetString("Plu_No.");
                }
                else if(tmpField.m_nId == 5)
                {
                    tmpField.m_sName = ResourceManage.GetString("DataType");
                }
                else if(tmpField.m_nId == 6)
                {
                    tmpField.m_sName = ResourceManage.GetString("AddFlag");
                }
                else if(tmpField.m_nId == 7)
                {
                    tmpField.m_sName = ResourceManage.GetString("WrappingMode");
                }
                else if(tmpField.m_nId == 8)
                {
                    tmpField.m_sName = ResourceManage.GetString("TrayNo");
                }
                else if(tmpField.m_nId == 9)
                {
                    tmpField.m_sName = ResourceManage.GetString("SalesMode");
                }
                else if(tmpField.m_nId == 10)
                {
                    tmpField.m_sName = ResourceManage.GetString("UnitPrice");
                }                
                else if(tmpField.m_nId == 11)
                {
                    tmpField.m_sName = ResourceManage.GetString("FixedPrice");
                }
                else if(tmpField.m_nId == 12)
                {
                    tmpField.m_sName = ResourceManage.GetString("MarkFlag");
                }
                else if(tmpField.m_nId == 13)
                {
                    tmpField.m_sName = ResourceManage.GetString("MarkAmount");
                }
                else if(tmpField.m_nId == 14)
                {
                    tmpField.m_sName = ResourceManage.GetString("PackQuant");
                }
                else if(tmpField.m_nId == 15)
                {
                    tmpField.m_sName = ResourceManage.GetString("Weight");
                }
                else if(tmpField.m_nId == 16)
                {
                    tmpField.m_sName = ResourceManage.GetString("Price");
                }
                else if(tmpField.m_nId == 17)
                {
                    tmpField.m_sName = ResourceManage.GetString("MarkPrice");
                }
                else if(tmpField.m_nId == 18)
                {
                    tmpField.m_sName = ResourceManage.GetString("SchemeNo");
                }
                else if(tmpField.m_nId == 19)
                {
                    tmpField.m_sName = ResourceManage.GetString("LotNo");
                }
                else if(tmpField.m_nId == 20)
                {
                    tmpField.m_sName = ResourceManage.GetString("GTIN");
                }
                else if(tmpField.m_nId == 21)
                {
                    tmpField.m_sName = ResourceManage.GetString("Date");
                }
                else if(tmpField.m_nId == 22)
                {
                    tmpField.m_sName = ResourceManage.GetString("Time");
                }
                else if(tmpField.m_nId == 23)
                {
                    tmpField.m_sName = ResourceManage.GetString("SeqNo");
                }
                else if(tmpField.m_nId == 24)
                {
                    tmpField.m_sName = ResourceManage.GetString("OperatorNo");
                }
                else if(tmpField.m_nId == 25)
                {
                    tmpField.m_sName = ResourceManage.GetString("MeatCutTestNo");
                }
                else if(tmpField.m_nId == 26)
                {
                    tmpField.m_sName = ResourceManage.GetString("MachineNo");
                }
                else if(tmpField.m_nId == 27)
                {
                    tmpField.m_sName = ResourceManage.GetString("LabelSerialNo");
                }
                else if (tmpField.m_nId == 28)
                {
                    tmpField.m_sName = ResourceManage.GetString("CostPrice");
                }
                else if (tmpField.m_nId == 29)
                {
                    tmpField.m_sName = ResourceManage.GetString("Status");
                }                
                else
                {
                    tmpField.m_sName = ResourceManage.GetString(Enum.GetName(typeof(TRANPROD_FIELDS), nDbFieldIdx));
                }
                tmpField.m_nSize = 25;
                tmpField.m_nEditWidth = 25;
                tmpField.m_nType = dbType.dbText;
                tmpField.m_nMinValue = 0;
                tmpField.m_nMaxValue = 999;

                m_aTranProdCsvFields.m_aFields.Add(tmpField);
            }
        }

        /// <summary>
        /// Unlike the count-checked builders, this always appends, so calling it twice for the same
        /// id leaves two fields with that id.
        /// </summary>
        private void AddTranProdFieldForCSV(TRANPROD_FIELDS nFieldId,string sFieldName)
        {

                SlpField tmpField = new SlpField();
                tmpField.m_nId =(int) nFieldId;
                // The sequence numbers are set to the id, as in Initialization, regardless of
                // where the field lands in the list.
                tmpField.m_nSeqNo = tmpField.m_nId;
                tmpField.m_nPrintSeqNo = tmpField.m_nId;
                tmpField.m_bIsDisplay = false;
                tmpField.m_bIsEdit = true;
                tmpField.m_bIsPrint = true;
                tmpField.m_bIsEnabled = true;
                tmpField.m_nDecPtDigits = 0;
                tmpField.m_sName = ResourceManage.GetString(sFieldName);
                tmpField.m_nSize = 25;
                tmpField.m_nEditWidth = 25;
                tmpField.m_nType = dbType.dbText;
                tmpField.m_nMinValue = 0;
                tmpField.m_nMaxValue = 999;

                m_aTranProdCsvFields.m_aFields.Add(tmpField);

        }
        /// <summary>
        /// Adds an extension field only while that list is shorter than iCount.
        /// </summary>
        private void IniTranProdCsvExtensionField(int nDbFieldIdx, int iCount)
        {
            if (m_aTranProdCsvExtensionFields.m_aFields.Count < iCount)
            {
                SlpField tmpField = new SlpField();

                tmpField.m_nId = nDbFieldIdx;
                // The sequence numbers are placed after the main id range: iCount 1 gives
                // FIELDMAX, and iCount 4 gives FIELDMAX + 3.
                tmpField.m_nSeqNo = ((int)TRANPROD_FIELDS.FIELDMAX + iCount - 1);
                tmpField.m_nPrintSeqNo = ((int)TRANPROD_FIELDS.FIELDMAX + iCount - 1);
                tmpField.m_bIsDisplay = false;
                // Extension fields start enabled but neither editable nor printed.
                tmpField.m_bIsEdit = false;
                tmpField.m_bIsPrint = false;
                tmpField.m_bIsEnabled = true;
                tmpField.m_nDecPtDigits = 0;
                tmpField.m_sName = ResourceManage.GetString(Enum.GetName(typeof(TRANPRODCSV_EXTENSION_REPORT_FIELDS), nDbFieldIdx));
                tmpField.m_nSize = 25;
                tmpField.m_nEditWidth = 25;
                tmpField.m_nType = dbType.dbText;
                tmpField.m_nMinValue = 0;
                tmpField.m_nMaxValue = 999;

                m_aTranProdCsvExtensionFields.m_aFields.Add(tmpField);
            }
        }

        /// <summary>
        /// Main fields pass through SlpUtils.IsAvailableProductionTransactionField and keep their
        /// list order; the extension fields are appended after them without filtering.
        /// </summary>
        public SlpFieldList GetTranProdCsvFieldsWithExtension()
        {
            SlpArrayList aFields = new SlpArrayList();

            foreach (SlpField field in m_aTranProdCsvFields.m_aFields)
            {
                if (SlpUtils.IsAvailableProductionTransactionField(field))
                {
                    aFields.Add(field);
                }
            }

            foreach (SlpField field in m_aTranProdCsvExtensionFields.m_aFields)
            {
                aFields.Add(field);
            }

            // The result is a new SlpFieldList, so adding or removing entries in it does not
            // change the two stored lists.
            return new SlpFieldList(aFields);
        }
    }
}
