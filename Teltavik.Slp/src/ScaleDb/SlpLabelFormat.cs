using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using System;
using System.Collections;
using System.Drawing;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Class encapsulating SLP label
    /// </summary>
    public class SlpLabelFormat : ISlpSetupItem
    {
        public SlpLabelFormat()
        {
        }

        // label data
        public string m_sLabelName = "";
        public SlpLabelHeader m_Header = new SlpLabelHeader();
        public SlpScaleModel m_nModel;               // model number
        public int m_nBkgImage = -1;          // bitmap number for background image
        public SlpArrayList m_aUnits = new SlpArrayList();            // array of label units
        public SlpArrayList m_aTitles = new SlpArrayList();           // list of long barcode

        // to add sub label information
        public string[] m_aSubLabelNames = new string[8];
        public bool[] m_aDispSubLabels = new bool[8];
        public SlpSetupLabel m_LabelSetup;        // setup data for this label's model
        public const int PRODUCT_UNIT_HEIGHT = 76;
        public Point m_LabelOrigin = new Point(0, 0); // origin displayed on the label canvas
        public SlpGrid m_Grid = new SlpGrid();    // grid used to place new items automatically
        public Size m_BmpSize = new Size(0, 0);      // size of background bitmap
        public Size m_BmpOffset = new Size(0, 0);    // offset of background bitmap
        public SlpConfigDataSet m_cfgDataSet;

        /// <summary>
        /// "SlpSerialize" function to save the label data
        /// </summary>
        /// <member name="ar">slpArchive class</member>
        public void SlpSerialize(SlpArchive ar)
        {
            // The version returned controls which later blocks are present. Fields must stay in
            // this order, and new fields belong behind a higher version check so older archives
            // still load.
            int nVersion = ar.CheckVersion(102);

            //Serialize the Label Name
            ar.SerializeString(ref m_sLabelName);
            // The enum goes through an int because SerializeInt32 takes a ref int. On load, the
            // value read is cast back.
            int nModel = (int)m_nModel;
            ar.SerializeInt32(ref nModel);
            m_nModel = (SlpScaleModel)nModel;
            ar.SerializeInt32(ref m_nBkgImage);
            m_Header.SlpSerialize(ar);
            m_aUnits.SlpSerialize(ar);
            m_aTitles.SlpSerialize(ar);

            // sub label
            if (nVersion >= 101)
            {
                // All 8 names come before all 8 flags. Changing this order breaks archives of
                // version 101 and later.
                for (int i = 0; i < 8; i++)
                {
                    ar.SerializeString(ref m_aSubLabelNames[i]);
                }
                for (int i = 0; i < 8; i++)
                {
                    ar.SerializeBoolean(ref m_aDispSubLabels[i]);
                }
            }
            if (nVersion >= 102)
            {
                // Version 102 additions for SLP2.5 (Grid \ Drag&Drop\Ruler added)
                m_Grid.SlpSerialize(ar);
            }
        }
        /// <summary>
        /// This needs label setup and returns false without it. Every unit with an unknown type or
        /// print ID is flagged invalid and logged, and checking continues past the first bad unit.
        /// </summary>
        public bool CheckIfValid()
		{
            if (m_LabelSetup == null) return false;

            bool bIsValid = true;
            string sTemp = "";
            for (int i = 0; i < m_aUnits.Count; i++)
            {
                SlpLabelUnit unit = (SlpLabelUnit)m_aUnits[i];
                bool bValidData = true;
                if (m_LabelSetup.GetUnitType(unit.m_nUnitType) == null)
				{
					sTemp = string.Format("In {0} library unknown unit type in label {1}: unit type = {2}, print ID = {3}",
                        m_nModel, m_Header.m_nFormatNo, unit.m_nUnitType, unit.m_nPrintId);
                    bValidData = false;
                }
                else if (m_LabelSetup.GetPrintId(unit.m_nPrintId) == null)
                {
					sTemp = string.Format("In {0} library unknown print ID in label {1}: unit type = {2}, print ID = {3}",
                        m_nModel, m_Header.m_nFormatNo, unit.m_nUnitType, unit.m_nPrintId);
					bValidData = false;
                }
                if (!bValidData)
				{
                    unit.m_bIsValid = false;
                    bIsValid = false;
                    SlpApp.theApp.m_EventLog.LogMessage(sTemp);
                }
            }
            return bIsValid;
		}

        /// <summary>
        /// overloaded function
        /// </summary>
        /// <member name="aScaleData">scale data buffer</member>
        /// <member name="nDataSize">scale data length</member>
        /// <member name="scale">slpScale class</member>
        /// <returns></returns>
        public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScale scale)
        {
            if (m_LabelSetup == null) return SlpErrCode.NoSetupData;

            var ar = new SlpCommsSerialize(aScaleData, nDataSize, true, scale,
                null, Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            return ConvertFormat(ar);
        }

        /// <summary>
        /// overloaded function
        /// </summary>
        /// <member name="aScaleData">scale data buffer</member>
        /// <member name="nDataSize">scale data length</member>
        /// <member name="nModel">scale model number</member>
        /// <returns></returns>
        public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
        {
            // These models are wrapped in a NET4 scale and all others in a 4000-series scale. The
            // choice affects which header branch and print ID width are used.
            if ((nModel == SlpScaleModel.UNI9) || (nModel == SlpScaleModel.WMAI)
                   || (nModel == SlpScaleModel.UNI8)|| (nModel == SlpScaleModel.UNI10) || (nModel == SlpScaleModel.WMMICRO))
            {
                SlpScale scale = new SlpNet4Scale(new SlpNet4ScaleDef(nModel), "",
                    Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                return ConvertFromScale(aScaleData, nDataSize, scale);
            }
            else
            {
                SlpScale scale = new Slp4000Scale(new Slp4000ScaleDef(nModel), "",
                    Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
                return ConvertFromScale(aScaleData, nDataSize, scale);
            }
        }

        /// <summary>
        /// overloaded function
        /// </summary>
        /// <member name="aScaleData">scale data buffer</member>
        /// <member name="nDataSize">scale data length</member>
        /// <param name="nDataSize"></param>
        /// <param name="scale">slpScale class</param>
        /// <returns></returns>
        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScale scale)
        {
            if (m_LabelSetup == null) return SlpErrCode.NoSetupData;

            var ar = new SlpCommsSerialize(aScaleData, nDataSize, false, scale,
                null, Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            return ConvertFormat(ar);
        }

        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
		{
            SlpScale scale = new Slp4000Scale(new Slp4000ScaleDef(nModel), "",
                Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
            return ConvertToScale(aScaleData, nDataSize, scale);
        }

        public void SerializeBcdValue(SlpCommsSerialize ar, ref int nValue, int nLen)
        {
            if (ar.IsReading)
                ar.ReadBcdValue(ref nValue, nLen);
            else
                ar.WriteBcdValue(nValue, nLen);
        }

        #region helper fuctions

        /// <summary>
        /// function to convert format data from/to scale
        /// </summary>
        /// <param name="ar">slpCommsSerialize object corresponding to data to serialize</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode ConvertFormat(SlpCommsSerialize ar)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            SlpUnitType unitType;
            SlpPrintID printId;
            int nUnitType = 0;
            int nPrintId = 0;

            // For UNI-7, we need to increment m_nNumUnits by 1 to support taking off the Product Name Item
            // and reinstating it on the scale
            // Note that we can only use this if there is space on the label to put it back in.
            bool bAddNameItem = false;                // flag to indicate first data in buffer contains product name unit (UNI-7 only)
            try
            {
                if (ar.IsWriting)
                {
                    // The header count is set before SerializeHeader writes it. Example: with 10
                    // slots per label and 9 units, a name item is flagged and the header says 10.
                    // With 10 units there is no free slot, so no name item is flagged and the
                    // header stays at 10.
                    m_Header.m_nNumUnits = m_aUnits.Count;
                    // When the setup asks for it, or the model is one of these, one extra slot is
                    // reserved for the product name item.
                    if (m_LabelSetup.m_bAddNameUnitToLabel ||
                        ar.Model == SlpScaleModel.UNI7 || ar.Model == SlpScaleModel.UNI9 || ar.Model == SlpScaleModel.WMAI
                        || ar.Model == SlpScaleModel.UNI8 || ar.Model == SlpScaleModel.UNI10 || ar.Model == SlpScaleModel.WMMICRO)
                    {
                        // A name item is only added when at least one slot is still free below
                        // m_nUnitPerLabel.
                        if (m_aUnits.Count < (int)m_LabelSetup.m_nUnitPerLabel)
                        {
                            bAddNameItem = true;
                            m_Header.m_nNumUnits++;
                        }
                    }
                }
                // serialize label header
                nRet = SerializeHeader(ar);
                if (nRet == SlpErrCode.OK)
                {
                    if (ar.IsReading)
                    {
                        // when get data from MICRO-7
                        // copy the grid information from the label setup definition
                        // The grid information is only supported in V5.0 of the WIN-NT/2000/Xp version
                        // The scale doesn't support this information, so we copy the values from the
                        // setup definition.
                        m_Grid.Copy(m_LabelSetup.m_Grid);
                        // m_nModel has to be set before any unit is read, because ReadPrintID and
                        // GetUnitTypeAndPrtIDLength choose the print ID width from m_nModel, not
                        // from ar.Model.
                        m_nModel = ar.Model;

                        m_aUnits.Clear();
                        //SlpSerialize array of label unit data
                        int i = 0;
                        // Reading stops once the header's unit count is reached, or once the bytes
                        // left after the current offset no longer exceed one unit packet. The
                        // product name item counts toward m_nNumUnits just like a real unit.
                        while ((i < m_Header.m_nNumUnits) && ((ar.m_nOffset + m_LabelSetup.m_nUnitPacketSize) < ar.m_nDataSize))
                        {
                            i++;
                            ar.ReadByteValue(ref nUnitType);
                            // A type byte of 0xFF marks the product name item. Its text becomes
                            // m_sLabelName and no unit is created for it. The 31 bytes read here
                            // match the 30 text bytes plus the 0 terminator that the writer emits.
                            if (nUnitType == 0xFF)
                            {   // if product name
                                // The UTF8 setting chooses the decoder for the 31-byte name field.
                                if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(SlpSetting.UTF8))
                                {
                                    ar.ReadUTF8StringValue2(ref m_sLabelName, 31);
                                }
                                else
                                {
                                    ar.ReadAsciiStringValue(ref m_sLabelName, 31);
                                }
                            }
                            else
                            {   // common unit
                                ReadPrintID(ar, ref nPrintId);

                                unitType = m_LabelSetup.GetUnitType(nUnitType);
                                printId = m_LabelSetup.GetPrintId(nPrintId);

                                SlpLabelUnit labelUnit = CreateNewUnit(nUnitType, unitType, nPrintId);
                                // SerializeUnit runs even when unitType is null, so the unknown
                                // packet's bytes are still consumed and the offset reaches the
                                // next packet. The unit is still added to the list, flagged
                                // invalid, and the method goes on to return UnknownDataInLabel.
                                if ((SerializeUnit(ar, labelUnit, unitType) != SlpErrCode.OK) || (unitType == null))
                                {
                                    labelUnit.m_bIsValid = false;
                                    nRet = SlpErrCode.UnknownDataInLabel;
                                    string sTmp;
                                    if (unitType == null)
                                    {
                                        sTmp = string.Format("In {0} library unknown unit type in label {1}: unit type = {2}, print ID = {3}",
                                            m_nModel, m_Header.m_nFormatNo, nUnitType, nPrintId);
                                    }
                                    else if (printId == null)
                                    {
                                        sTmp = string.Format("In {0} library unknown print ID in label {1}: unit type = {2}, print ID = {3}",
                                            m_nModel, m_Header.m_nFormatNo, nUnitType, nPrintId);
                                    }
                                    else
                                    {
                                        sTmp = string.Format("In {0} library error reading data for label {1}: unit type = {2}, print ID = {3}",
                                            m_nModel, m_Header.m_nFormatNo, nUnitType, nPrintId);
                                    }
                                    SlpApp.theApp.m_EventLog.LogMessage(sTmp);
                                }
                                // This replaces any linked type that OnCreateUnit chose with the
                                // raw type byte read from the scale. The writer emits
                                // m_nLinkedType as the type byte, so this is what makes a read
                                // followed by a write give back the same byte.
                                labelUnit.m_nLinkedType = nUnitType;
                                // Non-EMZ units share this format's title list itself rather than
                                // a copy.
                                if (!m_LabelSetup.IsEmzScale)
                                    labelUnit.m_aEmzTitles = m_aTitles;
                                labelUnit.RefreshRect();
                                labelUnit.OnImport();
                                // A left edge of 9999 or more after RefreshRect flags the unit
                                // invalid, but it is still kept in the list.
                                if (labelUnit.m_Rect.Left >= 9999)
                                    labelUnit.m_bIsValid = false;
                                m_aUnits.Add(labelUnit);
                            }
                        }

                        // EMZ titles follow straight after the unit packets.
                        if (m_LabelSetup.IsEmzScale)
                        {
                            //SlpSerialize array of long barcode
                            SerializeTitles(ar);
                        }
                    }
                    else
                    {
                        // update data size
                        ar.m_nDataSize = ar.m_nOffset + m_LabelSetup.m_nUnitPacketSize * m_LabelSetup.m_nUnitPerLabel;

                        // For UNI-7, the product name item has to be in part of the array
                        // This differs from the Tiger 9 scale, where the header has its own place in the array
                        // Include the product name if required
                        if (bAddNameItem && (m_nModel == SlpScaleModel.UNI7 || ar.Model == SlpScaleModel.UNI9 || ar.Model == SlpScaleModel.WMAI
                            || ar.Model == SlpScaleModel.UNI8 || ar.Model == SlpScaleModel.UNI10 || ar.Model == SlpScaleModel.WMMICRO))
                        {
                            // For these models the name item, when a free slot was found, is written first, before any
                            // unit. UTF-8 is used only when the setting is on and the label model
                            // is UNI7; every other case uses ASCII.
                            ar.WriteByteValue(0xFF);
                            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting(SlpSetting.UTF8) &&
                                m_nModel == SlpScaleModel.UNI7)
                            {
                                    ar.WriteUTF8Value2(m_sLabelName, 30);
                            }
                            else
                            {
                                ar.WriteAsciiStringValue(m_sLabelName, 30);
                            }
                            ar.WriteByteValue(0);
                        }

                        //SlpSerialize array of label unit data
                        foreach (SlpLabelUnit labelUnit in m_aUnits)
                        {
                            unitType = m_LabelSetup.GetUnitType(labelUnit.m_nUnitType);
                            if (unitType != null)
                            {
                                // The type byte written is m_nLinkedType, not m_nUnitType, so item
                                // codes picked in OnCreateUnit or read from the scale reach the
                                // scale unchanged.
                                ar.WriteByteValue(labelUnit.m_nLinkedType);
                                WritePrintID(ar, labelUnit);
                                SerializeUnit(ar, labelUnit, unitType);
                            }
                            else
                            {
                                /// even if the unit type is unknown, forward it since, in the future, a scale may
                                /// support an item not in our library.
                                ar.WriteByteValue(labelUnit.m_nLinkedType);
                                WritePrintID(ar, labelUnit);
                                // With a null unitType, SerializeUnit writes the unit's stored
                                // bytes as they are, so unknown units still take up a slot.
                                SerializeUnit(ar, labelUnit, unitType);
                                SlpApp.theApp.m_EventLog.LogMessage("Unknown unit type found in internal unit data");
                            }
                        }

                        // For every other model the name item goes after the units, and only when
                        // a free slot was found above. It is always written in ASCII.
                        if (bAddNameItem && m_nModel != SlpScaleModel.UNI7 && m_nModel != SlpScaleModel.UNI9 
                            && m_nModel != SlpScaleModel.WMAI && m_nModel != SlpScaleModel.UNI8 
                            && m_nModel != SlpScaleModel.UNI10 && m_nModel != SlpScaleModel.WMMICRO)
                        {
                            // otherwise insert the product data. For all other scales, this has its own place in the
                            // array holding the data.
                            ar.WriteByteValue(0xFF);
                            ar.WriteAsciiStringValue(m_sLabelName, 30);
                            ar.WriteByteValue(0);   // terminator
                        }

                        // The titles result replaces nRet, so a title overflow is what the caller
                        // sees.
                        if (m_LabelSetup.IsEmzScale)
                        {
                            // SlpSerialize array of long barcode
                            nRet = SerializeTitles(ar);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                // Exceptions are logged. Reading returns UnknownDataInLabel and writing returns
                // InternalSoftError.
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.UnknownDataInLabel;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            return nRet;
        }

        private void ReadPrintID(SlpCommsSerialize ar, ref int nPrintId)
        {
            // These models carry a 2-byte print ID; all others carry 1 byte. WritePrintID and
            // GetUnitTypeAndPrtIDLength have to branch on the same model list.
            if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI
                || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                byte[] daBytes = ar.ReadBinValue(2);
                int nPtr = 0;
                nPrintId = SlpConvert.Ns2Num(daBytes, ref nPtr);
            }
            else
            {
                ar.ReadByteValue(ref nPrintId);
            }
        }

        private void WritePrintID(SlpCommsSerialize ar, SlpLabelUnit unit)
        {
            // This mirrors ReadPrintID: 2 bytes via Num2ns for these models, 1 byte otherwise.
            if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI
                || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
            {
                int nPtr = 0;
                byte[] daBytes = new byte[2];
                SlpConvert.Num2ns(daBytes,unit.m_nPrintId, nPtr);
                ar.WriteBinValue(daBytes);
            }
            else
            {
                ar.WriteByteValue(unit.m_nPrintId);
            }
        }

        public SlpLabelUnit CreateNewUnit(int nUnitType, SlpUnitType unitType, int nPrintId)
        {
            SlpLabelUnit label = null;

            // An unknown unit type still gives a plain unit, so its raw bytes can be kept.
            // OnCreateUnit is not called for it.
            if (unitType == null)
            {
                return new SlpLabelUnit(nUnitType, nPrintId, m_LabelSetup);
            }

            // Item types not listed here leave label null, and null is returned. AddDefUnit checks
            // for this.
            switch (unitType.m_nItemType)
            {
                case SlpItemType.FixedText:
                    label = new SlpFixedTextUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.VariableText:
                    label = new SlpVarTextUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Numeric:
                    label = new SlpNumericUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Line:
                    label = new SlpLineUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Image:
                    label = new SlpImageUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Barcode:
                    label = new SlpBarcodeUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Date:
                    label = new SlpDateUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.JulianDate:
                    label = new SlpJulianDateUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.Time:
                    label = new SlpTimeUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.UserDefined:
                    label = new SlpLabelUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
                case SlpItemType.LabelCombine:
                    label = new SlpLabelCombineUnit(nUnitType, nPrintId, m_LabelSetup);
                    break;
            }
            // This runs after construction so the linked type can depend on the print ID's
            // meaning.
            OnCreateUnit(label, nPrintId);

            return label;
        }

        /// <summary>
        /// function to serialize the fixed size header data that exists for every scale
        /// </summary>
        /// <param name="ar">slpCommsSerialize object corresponding to data to serialize</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode SerializeHeader(SlpCommsSerialize ar)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            try
            {
                // fix label ID if linked format feature is used
                if (SlpUtils.IsSupportLinkLabel(ar.Model) && m_Header.m_nLinkedFormat > 0 && m_Header.m_nFormatNo >= 100)
                    m_Header.m_nFormatNo = m_Header.m_nFormatNo % 100;

                SerializeBcdValue(ar, ref m_Header.m_nFormatNo, 2);
                SerializeBcdValue(ar, ref m_Header.m_nLinkedFormat, 2);
                SerializeBcdValue(ar, ref m_Header.m_nWidth, 4);
                SerializeBcdValue(ar, ref m_Header.m_nHeight, 4);
                SerializeBcdValue(ar, ref m_Header.m_nNumUnits, 2);
                SerializeBcdValue(ar, ref m_Header.m_nRotation, 2);
                SerializeBcdValue(ar, ref m_Header.m_nFeedLength, 4);
                SerializeBcdValue(ar, ref m_Header.m_nFormat1, 2);

                // restore label ID if linked format feature is used
                if (SlpUtils.IsSupportLinkLabel(ar.Model) && 
                    m_Header.m_nLinkedFormat > 0 && m_Header.m_nFormatNo < 100)
                    m_Header.m_nFormatNo = m_Header.m_nFormatNo + 100 * m_Header.m_nLinkedFormat;

                // The header tail differs by model. Each branch has to keep the exact field order
                // and filler length its model expects, or every unit offset after it shifts.
                if (ar.m_Scale.m_nModel == SlpScaleModel.IPEMZ
                        || ar.m_Scale.m_nModel == SlpScaleModel.SR2000
                        || ar.m_Scale.m_nModel == SlpScaleModel.FileBasedScale
                        || ar.m_Scale.m_nModel == SlpScaleModel.UNI7
                        || ar.m_Scale.m_nModel == SlpScaleModel.WPL5000
                        || ar.m_Scale.m_nModel == SlpScaleModel.IZ7000)
                {
                    // IP-EMZ
                    // IZ-7000
                    // SR-2000
                    // .slp file
                    // Micro7
                    // WPL-5000
                    SerializeBcdValue(ar, ref m_Header.m_nColorFlag, 2);
                    SerializeBcdValue(ar, ref m_Header.m_nLabVersion, 4);
                    ar.SkipFiller(0, 18);
                }
                else if (SlpUtils.IsNet4Scale(ar.m_Scale.m_nModel))
                {
                    // For the NET4 scales, the version 2 header has color flag and filler spaces
                    SerializeBcdValue(ar, ref m_Header.m_nColorFlag, 2);
                    SerializeBcdValue(ar, ref m_Header.m_nLabVersion, 4);
                    ar.SkipFiller(0, 18); // Both files 32 bytes
                }
                else if (SlpUtils.IsAcOrBc4000(ar.m_Scale.m_nModel))
                {   // AC-4000 or BC-4000 need to accommondate to label height(+25mm)
                    // AC-4000/BC-4000 get a second height field that is 25 larger, e.g. 400
                    // becomes 425. A local copy is used so m_nHeight stays unchanged, and on
                    // reading the value read into it is dropped. The field order here (Format2,
                    // height, 16 filler, version) differs from the other branches.
                    int nHeight = m_Header.m_nHeight + 25;
                    SerializeBcdValue(ar, ref m_Header.m_nFormat2, 2);
                    SerializeBcdValue(ar, ref nHeight, 4);
                    ar.SkipFiller(0, 16);
                    SerializeBcdValue(ar, ref m_Header.m_nLabVersion, 4);
                }
                else if(ar.m_Scale.m_nModel == SlpScaleModel.AstraXT && 
                    ar.m_nCountryVersion == SlpCountryVersion.Thailand ) //special for AstraXT
                {   // AstraXT need to accommondate to label height(+25mm)
                    int nHeight = m_Header.m_nHeight + 25;
                    SerializeBcdValue(ar, ref m_Header.m_nFormat2, 2);
                    SerializeBcdValue(ar, ref nHeight, 4);
                    ar.SkipFiller(0, 8);
                    SerializeBcdValue(ar, ref m_Header.m_nLabVersion, 4);
                }
                else
                {   // Default all serialization code write zero to Format2
                    SerializeBcdValue(ar, ref m_Header.m_nColorFlag, 2);
                    SerializeBcdValue(ar, ref m_Header.m_nLabVersion, 4);
                    ar.SkipFiller(0, 10);
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }

            return nRet;
        }

        /// <summary>
        /// function to serialize the data for a label unit - e.g text to print, position, size etc
        /// does lookups in the appropriate unit configuration to figure out what is being serialized.
        /// </summary>
        /// <param name="ar">slpCommsSerialize object corresponding to data to serialize</param>
        /// <returns>SLP error code</returns>

        public SlpErrCode SerializeUnit(SlpCommsSerialize ar, SlpLabelUnit unit, SlpUnitType unitType)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            // The start offset is recorded so the finally block can pad to a whole packet.
            int nOffsetStart = ar.m_nOffset;
            int i;
            try
            {
                if (unitType != null)
                {
                    for (i = 0; i < unitType.m_aProperties.Count; i++)
                    {
                        int nPropId = (int)unitType.m_aProperties[i];
                        SlpField field = m_LabelSetup.GetProperty(nPropId);

                        // for AC-4000/BC-4000
                        // Barcode type is defined in 3 bytes, but serialize barcode type with byte unit
                        // cause an wrong Barocode Type and raise crash error at that time.
                        // To avoid this problem, serialize barcode type with 2 bytes to escape the error.
                        if (field.m_bIsBcd)
                        {
                            // On AC-4000/BC-4000 the barcode type is written as two BCD digits,
                            // and the hundreds go into a byte already passed. When reading, that
                            // byte is taken 3 bytes back after the BCD read. When writing, it is
                            // set 2 bytes before the current offset, and only for values of 100 or
                            // more. Example: 123 writes 1 there and 23 as BCD.
                            if (SlpUtils.IsAcOrBc4000(m_nModel) && field.m_nId == (int)SlpLabelProp.BarcodeType)
                            {
                                int value;
                                if (ar.IsReading)
                                {
                                    value = SlpConvert.Bcd2Num(ar.m_aData, ref ar.m_nOffset, 2);
                                    value += ar.m_aData[ar.m_nOffset - 3] * 100;
                                    unit.m_UnitData.SetValue(nPropId, value);
                                }
                                else
                                {
                                    value = unit.m_UnitData.GetNumericValue(nPropId);
                                    if(value >= 100)
                                        ar.m_aData[ar.m_nOffset - 2] = (byte)(value / 100);
                                    ar.WriteBcdValue(value, 2);
                                }
                            }
                            else
                            {
                                // The BCD length passed is twice the property's default size; e.g.
                                // a default size of 2 gives 4.
                                unit.m_UnitData.SerializeBcdValue(ar, nPropId,
                                    2 * m_LabelSetup.GetDefaultPropSize((SlpLabelProp)field.m_nId));
                            }
                        }
                        else if (field.m_nId == (int)SlpLabelProp.SubLabelCode)
						{
                            // Reading decodes after the byte is read. Writing encodes before the
                            // byte is written, so the byte written always reflects
                            // m_aDispSubLabels.
                            if(ar.IsReading)
                            {
                                unit.m_UnitData.SerializeByteValue(ar, nPropId);
                                DecodeSubLabel(unit, nPropId);
                            }
                            else
                            {
                                EncodeSubLabel(unit, nPropId);
                                unit.m_UnitData.SerializeByteValue(ar, nPropId);
                            }
                        }
                        else if (field.m_nId == (int)SlpLabelProp.IndirectFormat)
                        {
                            if (ar.IsReading)
                            {
                                int nValue = 0;
                                ar.ReadByteValue(ref nValue);
                                // A zero read here is replaced by the field's default value rather
                                // than stored.
                                if (nValue == 0)
                                {
                                    // patch in the default link format value (99 for UNI-7 & 0 for all others) if zero
                                    // is read in (assumed to be an error on WIN-NT)
                                    unit.m_UnitData.SetValue(nPropId, (int)field.m_nDefaultValue);
                                }
                                else
                                {
                                    unit.m_UnitData.SetValue(nPropId, nValue);
                                }
                            }
                            else
                            {
                                unit.m_UnitData.SerializeByteValue(ar, nPropId);
                            }
                        }
                        else if (m_LabelSetup.GetDefaultPropSize((SlpLabelProp)field.m_nId) == 2)
                        {
                            unit.m_UnitData.SerializeShortIntValue(ar, nPropId);
                        }
                        else
                        {
                            unit.m_UnitData.SerializeByteValue(ar, nPropId);
                        }
                    }
                }
                else
                {
                    int nLastByteCount;

                    // when no format information found
                    // scan the unit data array directly
                    // in reading case, uses the length by subtracting the Print ID Length
                    if (ar.IsReading)
                        nLastByteCount = m_LabelSetup.m_nUnitPacketSize - GetUnitTypeAndPrtIDLength();
                    else
                        nLastByteCount = unit.m_UnitData.m_aData.Count;

                    for (i = 0; i < nLastByteCount; i++)
                    {
                        unit.m_UnitData.SerializeByteValue(ar, i);
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            finally
            {
                int nLength = ar.m_nOffset - nOffsetStart;
                // This runs in finally, so every packet is padded to m_nUnitPacketSize even after
                // an exception. Example: a 20-byte packet with 3 type/print ID bytes and 12
                // property bytes written gets 5 bytes of filler.
                ar.SkipFiller(0, m_LabelSetup.m_nUnitPacketSize - (nLength + GetUnitTypeAndPrtIDLength()));
            }

            return nRet;
        }

        // Length in bytes of all the bytes stored in the Unit Type and PrintID
        // i.e. the 1 or 2 bytes of the Unit Type and 2 bytes of the Print ID.
        private int GetUnitTypeAndPrtIDLength()
        {
            // Scales which support Print-IDs > 255 need to write over 3 bytes
            // NOTE!!! That this is a definite sign that we need to rewrite most of this
            // code to work off the file structure. Just tacking this on the side will not work 
            // in the end!!!!
            if (m_nModel == SlpScaleModel.UNI7 || m_nModel == SlpScaleModel.UNI9 || m_nModel == SlpScaleModel.WMAI
                || m_nModel == SlpScaleModel.UNI8 || m_nModel == SlpScaleModel.UNI10 || m_nModel == SlpScaleModel.WMMICRO)
                return 3; ///WMAI-1000
            return 2;
        }

        /// <summary>
        /// function to serialize the array of long barcode titles
        /// </summary>
        /// <param name="ar">slpScale object corresponding to the data being serialized</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode SerializeTitles(SlpCommsSerialize ar)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            try
            {
                if (ar.IsReading)
                {
                    int len;
                    string sTmp = "";
                    // Each title is a 0x0D byte, a font byte that reading skips, then text up to
                    // the next 0x0D or 0x00. The loop ends at the first byte that is not 0x0D, and
                    // zero-length titles are dropped.
                    while ((ar.m_nOffset < ar.m_nDataSize) && (ar.m_aData[ar.m_nOffset] == 0x0D))
                    {
                        ar.m_nOffset += 2;
                        len = 0;
                        while ((ar.m_nOffset < ar.m_nDataSize) &&
                            ((ar.m_aData[ar.m_nOffset + len] != 0x0D) && (ar.m_aData[ar.m_nOffset + len] != 0x00)))
                        {
                            len++;
                        }
                        if ((len > 0) && (ar.ReadAsciiStringValue(ref sTmp, len))) m_aTitles.Add(sTmp);
                    }
                }
                else
                {
                    int nMaxTitleSize = 2048;

                    for (int i = 0; i < m_aTitles.Count; i++)
                    {
                        string sTmp = (string)m_aTitles[i];
                        if (ar.Model == SlpScaleModel.SR2000 || ar.Model == SlpScaleModel.IPEMZ
                            || ar.Model == SlpScaleModel.UNI7 || ar.Model == SlpScaleModel.WPL5000
                            || ar.Model == SlpScaleModel.UNI9 || ar.Model == SlpScaleModel.WMAI
                            || ar.Model == SlpScaleModel.UNI8 || ar.Model == SlpScaleModel.UNI10 || ar.Model == SlpScaleModel.WMMICRO)
                        {
                            // For these models titles may not run past offset 2048. Example:
                            // offset 2040 and a 7-character title needs 9 bytes but only 8 are
                            // left, so the result is UnitOrTitleOver.
                            if ((ar.m_nOffset >= nMaxTitleSize) ||
                                ((sTmp.Length + 2) > (nMaxTitleSize - ar.m_nOffset)))
                            {
                                // too many titles & units on back for SR-2000 or IPEMZ
                                nRet = SlpErrCode.UnitOrTitleOver;
                                throw (new Exception(ResourceManage.GetString("MsgOverflowUnitAndTitle")));
                            }
                        }
                        // Each title is written as the 0x0D marker, the setup's default title
                        // font, then the text, which is the layout the reader expects.
                        ar.m_aData[ar.m_nOffset] = 0x0D;
                        ar.m_aData[ar.m_nOffset + 1] = m_LabelSetup.m_nDefaultTitleFont;
                        ar.m_nOffset += 2;
                        ar.WriteValue(sTmp, ar.m_nDataSize - ar.m_nOffset);
                    }
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else if (nRet == SlpErrCode.OK)
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }

            return nRet;
        }

        /// <summary>
        /// overloaded function
        /// </summary>
        /// <param name="aScaleData">scale data</param>
        /// <param name="nDataSize">scale data length</param>
        /// <param name="nModel">scale model number</param>
        /// <param name="commsSerialize">slpCommsSerialize class</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel, out SlpCommsSerialize commsSerialize)
        {
            SlpScale scale = new Slp4000Scale(new Slp4000ScaleDef(nModel), "",
                Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
            // This returns the serializer as well, so the caller can use its final offset and data
            // size.
            var ar = new SlpCommsSerialize(aScaleData, nDataSize, false, scale,
                null, Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            SlpErrCode nRet = ConvertFormat(ar);
            commsSerialize = ar;
            return nRet;
        }

        /// <summary>
        /// function to convert sub label objects between label setup (db) and label cache
        /// (used when saving/retreiving label objects from a database)
        /// </summary>
        /// <param name="aRecord">a record from the SLP Labels view in a database</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode ConvertSubLablesFromScale(ArrayList aRecord)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            if (aRecord == null)
                return nRet;

            try
            {
                // include sub format data
                m_nBkgImage = Convert.ToInt32(aRecord[4]);
                m_BmpSize.Width = Convert.ToInt32(aRecord[5]);
                m_BmpSize.Height = Convert.ToInt32(aRecord[6]);
                m_BmpOffset.Width = Convert.ToInt32(aRecord[7]);
                m_BmpOffset.Height = Convert.ToInt32(aRecord[8]);

                int i = 0;
                for (int j = 9; j <= 16; j++)
                {
                    m_aSubLabelNames[i] = aRecord[j].ToString();
                    i++;
                }

                i = 0;
                for (int j = 17; j <= 24; j++)
                {
                    m_aDispSubLabels[i] = Convert.ToInt32(aRecord[j]) == 0;
                    i++;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.InternalSoftError;
            }

            return nRet;
        }

        /// <summary>
        /// function to convert sub label objects between label setup (db) and label cache
        /// (used when saving/retreiving label objects from a database)
        /// </summary>
        /// <param name="aRecord">a record from the SLP Labels view in a database</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode ConvertSubLablesToScale(ref ArrayList aRecord)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            if (aRecord == null)
                return nRet;

            try
            {
                // include sub format data
                aRecord.Add((m_nBkgImage > 0) ? 1 : 0);
                aRecord.Add(m_nBkgImage);
                aRecord.Add(m_BmpSize.Width);
                aRecord.Add(m_BmpSize.Height);
                aRecord.Add(m_BmpOffset.Width);
                aRecord.Add(m_BmpOffset.Height);

                for (int i = 0; i < 8; i++)
                {
                    aRecord.Add(m_aSubLabelNames[i]);
                }
                for (int i = 0; i < 8; i++)
                {
                    // A displayed sub label is stored as 0, matching the == 0 test used when
                    // reading.
                    aRecord.Add((m_aDispSubLabels[i]) ? (int)0 : (int)1);
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.InternalSoftError;
            }

            return nRet;
        }

        /// <summary>
        /// function convert setting information into detail sub label information
        /// </summary>
        /// <param name="unit">slpLabelUnit object</param>
        /// <param name="nPropId">property ID</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode DecodeSubLabel(SlpLabelUnit unit, int nPropId)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            try
            {
                int nIndex = 0;
                int nFlag = 0;

                // look for "sub label" property
                object oValue = unit.m_UnitData.GetObjectValue(nPropId);
                if (oValue == null)
                    return nRet;

                // set sub label flag value
                nIndex = 0;
                nFlag = 1;
                while (nIndex < 8)		// sub label becomes 8 pieces now
                {
                    // Bit i set means sub label i is hidden. Example: 5 (bits 0 and 2) sets
                    // entries 0 and 2 to false and the rest to true. If no value is stored, the
                    // array is left unchanged.
                    if ((Convert.ToInt32(oValue) & nFlag) > 0)
                        unit.m_aDispSubLabels[nIndex] = false;
                    else
                        unit.m_aDispSubLabels[nIndex] = true;
                    nFlag *= 2;
                    nIndex++;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// function convert detail sub label information into setting information
        /// </summary>
        /// <param name="unit">slpLabelUnit object</param>
        /// <param name="nPropId">property ID</param>
        /// <returns>SLP error code</returns>
        public SlpErrCode EncodeSubLabel(SlpLabelUnit unit, int nPropId)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            try
            {
                int nIndex = 0;
                int nFlag = 0;

                // set sub label flag value
                int nValue = 0;
                nIndex = 0;
                nFlag = 1;
                while (nIndex < 8)		// sub label flag becomes 8 pieces now
                {
                    // This is the inverse of DecodeSubLabel: each false entry sets its bit.
                    // Example: only entry 1 false gives 2.
                    if (!unit.m_aDispSubLabels[nIndex])
                        nValue += nFlag;
                    nFlag *= 2;
                    nIndex++;
                }
                unit.m_UnitData.SetValue(nPropId, nValue);
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.InternalSoftError;
            }

            return nRet;
        }

        /// <summary>
        /// function to calculate label origin point (0,0) base on current label size & margin information
        /// </summary>
        /// <param name="nMargin">Margin value</param>
        public void SetOrigin(int nMargin)
        {
            m_LabelOrigin.X = nMargin;
            // Y counts from the label bottom, so the origin sits at label height plus margin.
            m_LabelOrigin.Y = m_Header.m_nHeight + nMargin;

            // The bitmap offset counts only when a background image number above 0 is set, and
            // only for positive components.
            if (m_nBkgImage > 0)
            {
                if (m_BmpOffset.Width > 0)
                    m_LabelOrigin.X += m_BmpOffset.Width;
                if (m_BmpOffset.Height > 0)
                    m_LabelOrigin.Y += m_BmpOffset.Height;
            }

            // The origin is rounded up to the next grid multiple only when the grid step is
            // smaller than the margin. Example: margin 30, grid 20, X = 30 becomes 30 + 20 - 10 =
            // 40. A zero grid step in this case would divide by zero.
            if (m_Grid.m_nGridWidth < nMargin)
            {
                if (m_LabelOrigin.X % m_Grid.m_nGridWidth != 0)
                    m_LabelOrigin.X = (m_LabelOrigin.X + m_Grid.m_nGridWidth) - (m_LabelOrigin.X % m_Grid.m_nGridWidth);
            }

            if (m_Grid.m_nGridHeight < nMargin)
            {
                if (m_LabelOrigin.Y % m_Grid.m_nGridHeight != 0)
                    m_LabelOrigin.Y = (m_LabelOrigin.Y + m_Grid.m_nGridHeight) - (m_LabelOrigin.Y % m_Grid.m_nGridHeight);
            }
        }

        /// <summary>
        /// function to convert scale coordinate to window coordinate system by zoom
        /// </summary>
        /// <param name="rect">slpLPRectangle object</param>
        /// <returns>slpLPRectangle object zoomed by function</returns>
        public Rectangle LabPToLP(Rectangle rect)
        {
            ///	SET COORDINATE IN LABEL
            ///		CONVERT Y VALUE TO TOP-/BTM+ RELATIVE VALUE
            int nTop, nBtm;
            Rectangle Tmprect;

            Tmprect = rect;
            nTop = rect.Top;
            // The Y axis is flipped: the new Y is label height minus the rectangle's bottom.
            // Example: height 400, top 50, height 30 gives bottom 80 and Y = 320. At zoom 150 this
            // becomes 480.
            nBtm = m_Header.m_nHeight - rect.Bottom;

            int nHeight = m_Header.m_nHeight;
            Tmprect.Location = new Point(rect.Left, nBtm);

            ///	CONVERT LABEL COORDINATE INTO CURRENT WINDOW (ZOOM) COORDINATE
            float fZoomX, fZoomY;
            fZoomX = ((float)m_Grid.m_nZoomX / 100.0f);
            fZoomY = ((float)m_Grid.m_nZoomY / 100.0f);

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value,
            // so a round trip through LPToLabP can be off by one unit.
            Tmprect.Location = new Point(Convert.ToInt32(Tmprect.Left * fZoomX), Convert.ToInt32(Tmprect.Top * fZoomY));
            Tmprect.Size = new Size(Convert.ToInt32(Tmprect.Width * fZoomX), Convert.ToInt32(Tmprect.Height * fZoomY));

            return Tmprect;
        }

        /// <summary>
        /// function to convert current coordinate to scale coordinate system by zoom
        /// </summary>
        /// <param name="rect">The label to update</param>
        /// <returns>scale coordinate</returns>
        public Rectangle LPToLabP(Rectangle rect)
        {
            Rectangle Tmprect = rect;

            ///	CONVERT LABEL COORDINATE INTO CURRENT WINDOW (ZOOM) COORDINATE
            float fZoomX, fZoomY;
            fZoomX = ((float)m_Grid.m_nZoomX / 100.0f);
            fZoomY = ((float)m_Grid.m_nZoomY / 100.0f);

            // This undoes LabPToLP: zoom is divided out first, then Y is flipped. A zoom of 0
            // gives an infinite value, and Convert.ToInt32 throws on it.
            Tmprect.Location = new Point(Convert.ToInt32(Tmprect.Left / fZoomX), Convert.ToInt32(Tmprect.Top / fZoomY));
            Tmprect.Size = new Size(Convert.ToInt32(Tmprect.Width / fZoomX), Convert.ToInt32(Tmprect.Height / fZoomY));

            ///	SET COORDINATE IN LABEL
            ///		CONVERT Y VALUE TO TOP+/BTM- RELATIVE VALUE
            int nTop, nBtm;

            nTop = Tmprect.Top;
            nBtm = m_Header.m_nHeight - Tmprect.Bottom;

            int nHeight = m_Header.m_nHeight;
            Tmprect.Location = new Point(Tmprect.Left, nBtm);

            return Tmprect;
        }

        /// <summary>
        /// function to clip point in current label position.
        /// </summary>
        /// <param name="point">original point</param>
        /// <param name="rect">limit size that clipping point</param>
        /// <returns>Clipped point</returns>
        public Point ClipPoint(Point point, Rectangle rect)
        {
            //// convert zoom
            float fZoomX, fZoomY;
            fZoomX = ((float)m_Grid.m_nZoomX / 100.0f);
            fZoomY = ((float)m_Grid.m_nZoomY / 100.0f);

            //remake grid width/height by using zoom.
            int nGridWidth, nGridHeight;
            // The grid step is scaled by zoom before snapping; e.g. grid 10 at zoom 150 gives 15.
            // A scaled step of 0 divides by zero when snapping is on.
            nGridWidth = Convert.ToInt32(m_Grid.m_nGridWidth * fZoomX);
            nGridHeight = Convert.ToInt32(m_Grid.m_nGridHeight * fZoomY);

            ///	snap to grid
            if (m_Grid.m_bSnapToGrid)
            {
                //X axis
                if (point.X % nGridWidth < (nGridWidth / 2))
                {
                    point.X = nGridWidth * (point.X / nGridWidth);
                }
                else
                {
                    point.X = nGridWidth * (1 + (point.X / nGridWidth));
                }

                //Y axis
                if (point.Y % nGridHeight < (nGridHeight / 2))
                {
                    point.Y = nGridHeight * (point.Y / nGridHeight);
                }
                else
                {
                    point.Y = nGridHeight * (1 + (point.Y / nGridHeight));
                }
            }

            ///	CLIP POINT
            if (point.X < rect.Left)
                point.X = rect.Left;
            if (point.X > rect.Right)
                point.X = rect.Right;
            if (point.Y < rect.Top)
                point.Y = rect.Top;
            if (point.Y > rect.Bottom)
                point.Y = rect.Bottom;

            return point;
        }

        /// <summary>
        /// function to clip one dimensional data in current label position.
        /// </summary>
        /// <param name="nValue">target axis position</param>
        /// <param name="bIsX">whether it is X axis</param>
        /// <returns>Clipped value</returns>
        public int ClipValue(int nValue, bool bIsX)
        {
            //// convert zoom
            float fZoomX, fZoomY;
            fZoomX = ((float)m_Grid.m_nZoomX / 100.0f);
            fZoomY = ((float)m_Grid.m_nZoomY / 100.0f);

            //remake grid width/height by using zoom.
            int nGridWidth, nGridHeight;
            nGridWidth = Convert.ToInt32(m_Grid.m_nGridWidth * fZoomX);
            nGridHeight = Convert.ToInt32(m_Grid.m_nGridHeight * fZoomY);

            ///	snap to grid
            if (m_Grid.m_bSnapToGrid)
            {
                // The magnitude is snapped and the sign restored afterwards, so -22 and 22 snap to
                // the same distance from 0 (step 15 gives ±30). A value of 0 stays 0.
                int nTmp = Math.Abs(nValue);

                //X axis
                if (bIsX == true)
                {
                    if (nTmp % nGridWidth < (nGridWidth / 2))
                    {
                        nTmp = nGridWidth * (nTmp / nGridWidth);
                    }
                    else
                    {
                        nTmp = nGridWidth * (1 + (nTmp / nGridWidth));
                    }
                }
                //Y axis
                else
                {
                    if (nTmp % nGridHeight < (nGridHeight / 2))
                    {
                        nTmp = nGridHeight * (nTmp / nGridHeight);
                    }
                    else
                    {
                        nTmp = nGridHeight * (1 + (nTmp / nGridHeight));
                    }
                }
                if (nValue > 0)
                    nValue = nTmp;
                else
                    nValue = 0 - nTmp;
            }

            return nValue;
        }

        /// <summary>
        /// get disc of all unit informations in currently selected 
        /// also get titile of FixedText item
        /// </summary>
        /// <param name="aLabelContents">contents list of all item</param>
        /// <param name="aTitleList">EMZ-CD title data declared on UI</param>
        /// <returns>number of items</returns>
        public int GetLabelContents(ref ArrayList aLabelContents, ArrayList aTitleList)
        {
            int nIndex = 1;

            foreach (SlpLabelUnit labelUnit in m_aUnits)
            {
                string[] sTemp = new string[7];
                try
                {
                    sTemp[0] = nIndex.ToString().PadLeft(2, '0');

					SlpUnitType unitType = m_LabelSetup.GetUnitType(labelUnit.m_nUnitType);

                    int nPropX = 0;
                    int nPropX_flag = m_LabelSetup.GetProperty(SlpLabelProp.X).GetFlag(1);
                    int nPropY = 0;
                    int nPropY_flag = m_LabelSetup.GetProperty(SlpLabelProp.Y).GetFlag(1);
                    int nPropW = 0;
                    int nPropW_flag = m_LabelSetup.GetProperty(SlpLabelProp.Width).GetFlag(1);
                    int nPropH = 0;
                    int nPropH_flag = m_LabelSetup.GetProperty(SlpLabelProp.Height).GetFlag(1);
                    int nPropFontsize = 0;
                    int nPropFontsize_flag = m_LabelSetup.GetProperty(SlpLabelProp.FontSize).GetFlag(1);
                    int nPropTextid = 0;
                    int nPropTextid_flag = m_LabelSetup.GetProperty(SlpLabelProp.TextId).GetFlag(1);

                    foreach (int nPropId in unitType.m_aProperties)
                    {
                        if (nPropId == nPropX_flag)
							nPropX = labelUnit.m_UnitData.GetNumericValue(nPropId);
						else if (nPropId == nPropY_flag)
							nPropY = labelUnit.m_UnitData.GetNumericValue(nPropId);
						else if (nPropId == nPropW_flag)
							nPropW = labelUnit.m_UnitData.GetNumericValue(nPropId);
						else if (nPropId == nPropH_flag)
							nPropH = labelUnit.m_UnitData.GetNumericValue(nPropId);
						else if (nPropId == nPropFontsize_flag)
							nPropFontsize = labelUnit.m_UnitData.GetNumericValue(nPropId);
						else if (nPropId == nPropTextid_flag)
							nPropTextid = labelUnit.m_UnitData.GetNumericValue(nPropId);
					}

					// If either stored size is zero, both width and height come from the unit
					// rectangle instead.
					if (nPropW == 0 || nPropH == 0)
					{
						nPropW = labelUnit.m_Rect.Width;
						nPropH = labelUnit.m_Rect.Height;
					}

                    // Positions and sizes are held in tenths and shown with one decimal; e.g. 123
                    // becomes "12.3".
                    sTemp[1] = Convert.ToString(nPropX / 10) + '.' + Convert.ToString(nPropX % 10);
                    sTemp[2] = Convert.ToString(nPropY / 10) + '.' + Convert.ToString(nPropY % 10);
                    sTemp[3] = Convert.ToString(nPropW / 10) + '.' + Convert.ToString(nPropW % 10);
                    sTemp[4] = Convert.ToString(nPropH / 10) + '.' + Convert.ToString(nPropH % 10);

                    // to show disable item
                    if (!labelUnit.m_bIsValid)
                    {
                        sTemp[5] = "Disabled";
                        sTemp[6] = "";
                    }
                    else
                    {
                        int nFontsizeId = 0;
                        int nTextId = 0;

                        SlpPrintID printID = m_LabelSetup.GetPrintId(labelUnit.m_nPrintId);
                        if (printID == null)
                        {
                            sTemp[5] = ResourceManage.GetString("Unknown");
                        }
                        else
                        {
                            nFontsizeId = (int)printID.m_nSpecialMeaning;

                            sTemp[5] = printID.m_sName;

                            if (unitType.m_nItemType == SlpItemType.VariableText &&
                                nFontsizeId != (int)SlpPrintIdMeaning.ProductName)
                            {
                                foreach (SlpFieldValue fieldCodes in unitType.m_aItemCodes)
                                {
                                    if (fieldCodes.m_nValue != (int)unitType.m_nItemType)
                                    {
                                        nTextId = fieldCodes.m_nValue;
                                        break;
                                    }
                                }
                            }
                            else if (unitType.m_nItemType == SlpItemType.Numeric)
                            {
                                foreach (SlpFieldValue fieldCodes in unitType.m_aItemCodes)
                                {
                                    if (fieldCodes.m_nValue == labelUnit.m_nLinkedType)
                                    {
                                        nTextId = fieldCodes.m_nValue;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                nTextId = unitType.m_nDefaultCode;
                            }
                        }

                        string sText = "";
                        foreach (SlpFieldValue fieldCodes in unitType.m_aItemCodes)
                        {
                            if (fieldCodes.m_nValue == nTextId)
                            {
                                sText = fieldCodes.m_sName;
                            }
                        }

                        foreach (SlpFieldValue font in m_LabelSetup.GetProperty(SlpLabelProp.FontSize).m_aValues)
                        {
                            if (font.m_nValue == nPropFontsize)
                            {
                                sTemp[6] = "(" + sText + ")Font = " + font.m_sName;
                                break;
                            }
                        }
                        // When no font value matches, the column stays empty rather than null.
                        if (sTemp[6] == null)
                            sTemp[6] = "";

                        if ((labelUnit is SlpFixedTextUnit) && aTitleList != null)
                        {
                            if (m_LabelSetup.IsEmzScale)
                            {
                                // EMZ titles are looked up by position using the text ID. Other
                                // scales match on title number and skip blank titles.
                                if (nTextId < aTitleList.Count)
                                    sTemp[6] = sTemp[6] + ",Text = \"" + aTitleList[nTextId]?.ToString() + "\"";
                            }
                            else
                            {
                                foreach (SlpFieldTitle aTitle in aTitleList)
                                {
                                    if ((aTitle.m_nTitleNo == nTextId) && (aTitle.m_strTitleText.Trim() != ""))
                                    {
                                        sTemp[6] = sTemp[6] + ",Text = \"" + aTitle.m_strTitleText + "\"";
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    aLabelContents.Add(sTemp);
                }
                catch (Exception e)
                {
                    e.Message.ToString();
                }
                nIndex++;
            }

            return nIndex - 1;
        }

        public void AddDefUnit(SlpPrintIdMeaning printMeaning)
        {
            SlpPrintID printID = null;
            SlpUnitType unitType = null;
            SlpLabelUnit newUnit = null;
            int nDefFontSize = 0;

            try
            {
                // The first print ID with the requested meaning is used. If there is no print ID,
                // unit type or created unit, the method returns without adding anything.
                foreach (SlpPrintID aPrintId in m_LabelSetup.m_aPrintIDs)
                {
                    if (aPrintId.m_nSpecialMeaning == printMeaning)
                    {
                        printID = aPrintId;
                        break;
                    }
                }

                if (printID == null)
                    return;

                unitType = m_LabelSetup.GetUnitType(printID.m_nDefaultItemType);
                if (unitType == null)
                    return;

                newUnit = CreateNewUnit(unitType.m_nDefaultCode, unitType, printID.m_nPrintID);
                if (newUnit == null)
                    return;

                newUnit.SetInitProps(unitType);

                // off sub labels
                for (int i = 0; i < 8; i++)
                {
                    newUnit.m_aDispSubLabels[i] = true;
                }

                // get the default font size
                // for some reason, if we do not get a valid font id, use a default fixed value
                // which is the old value used when the default font id was always 1. This way,
                // we are more robust if something goes wrong here.
                SlpFontValue objFont = newUnit.GetFontValue();
                // The default size is in tenths of a millimetre: font height in dots × 10 × mm per
                // dot. Example: 24 dots at 0.125 mm gives 30. Without a font value, 19 is used.
                if (objFont != null)
                    nDefFontSize = (int)(objFont.m_nHeight * 10.0d * m_LabelSetup.YmmPerDot);
                else
                    nDefFontSize = 19;

                // The product name always uses the fixed PRODUCT_UNIT_HEIGHT, whatever font was
                // found.
                if (printMeaning == SlpPrintIdMeaning.ProductName)
                    nDefFontSize = PRODUCT_UNIT_HEIGHT;

                switch (printMeaning)
                {
                    case SlpPrintIdMeaning.ProductName:
                        newUnit.m_Rect = new Rectangle(1, m_Header.m_nHeight - 10 - nDefFontSize
                              , m_Header.m_nWidth - 1, nDefFontSize);
                        break;
                    case SlpPrintIdMeaning.StoreName:
                        newUnit.m_Rect = new Rectangle(1, 0,
                            m_Header.m_nWidth - 1, nDefFontSize);
                        break;
                }
                // CheckRect runs against the label size before ResetRect, and only after that is
                // the unit added.
                newUnit.CheckRect(new Size(m_Header.m_nWidth, m_Header.m_nHeight));
                newUnit.ResetRect();

                m_aUnits.Add(newUnit);
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
            }
        }

        /// <summary>
        /// function to assign the properties of a scale format structure to another
        /// </summary>
        /// <returns>SlpScaleData class</returns>
        public SlpLabelFormat Clone()
        {
            SlpLabelFormat labelFormat = (SlpLabelFormat)SlpArchive.MakeObjectCopy(this);
            // m_LabelSetup is copied with its own call, and the result is assigned to the clone.
            labelFormat.m_LabelSetup = (SlpSetupLabel)SlpArchive.MakeObjectCopy(m_LabelSetup);

            return labelFormat;
        }

        private void OnCreateUnit(SlpLabelUnit unit, int nPrintId)
        {
            if (unit == null)
            {
                return;
            }

            // The lookups use the IDs stored on the unit; the nPrintId argument is not used.
            SlpPrintID aPrintId = m_LabelSetup.GetPrintId(unit.m_nPrintId);
            SlpUnitType unitType = m_LabelSetup.GetUnitType(unit.m_nUnitType);
            if (aPrintId == null || unitType == null)
            {
                return;
            }

            // Variable text that is not the product name takes the first item code that differs
            // from the item type value as its linked type.
            if (unitType.m_nItemType == SlpItemType.VariableText && 
                aPrintId.m_nSpecialMeaning != SlpPrintIdMeaning.ProductName)
            {
                // Variable text uses other unit type base on the print id
                foreach (SlpFieldValue itemCode in unitType.m_aItemCodes)
                {
                    if (itemCode.m_nValue != (int)unitType.m_nItemType)
                    {
                        unit.m_nLinkedType = itemCode.m_nValue;
                        return;
                    }
                }
            }

            // A numeric item with a Decimal print ID always gets linked type 10.
            if (unitType.m_nItemType == SlpItemType.Numeric && 
                aPrintId.m_nSpecialMeaning == SlpPrintIdMeaning.Decimal)
            {
                // Number Item for Decimal
                unit.m_nLinkedType = 10;
            }
        }

        /// <summary>
        /// Not all item types (e.g barcode, image, line) are associated with a print ID - we do not want to rely
        /// on this always being the case
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public bool IsNonIdSpecificItemType(SlpItemType itemType)
        {
            // Barcodes count as not tied to a print ID only on IZ7000.
            if ((itemType == SlpItemType.FixedText) || 
                (itemType == SlpItemType.Image) ||
                (itemType == SlpItemType.Line))
                return true;
            else if (m_nModel == SlpScaleModel.IZ7000)
            {
                if (itemType == SlpItemType.Barcode)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
