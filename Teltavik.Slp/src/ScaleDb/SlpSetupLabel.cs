/*
 * Holds the label-layout limits and field definitions for one scale model, and reads or writes
 * them through an SlpArchive with version gates for later additions. Field definitions, unit types
 * and print IDs can also be built from a legacy binary setup file. LoadLegacySetup reads that file
 * whole, parses each field with LegacySerializeSlpField, and adds entries through AddNewProp,
 * DoAddUnitType and DoAddPrintId, which keep their lists keyed or ordered. The model-test
 * properties sort m_nModel into scale families, and those tests choose the data length limit and
 * the dot-to-millimetre factors. m_nModel should be set before those properties or IniMaxTitleNo
 * are used, because they all read it.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
    /// /////////////////////////////////////////////////////////////////////////////
    // SlpSetupLabel - ...

    [Serializable()]
    public class SlpSetupLabel : ISlpSetupItem
    {
        // Members
        public SlpScaleModel        m_nModel;           // scale model
        /// <summary>
        /// Only affects the dot factors for the models named in their 12-dot branches; for every
        /// other model these properties ignore it.
        /// </summary>
        public bool                 m_bIs12DotPrinter;  // is 12 dot printer supported?

        /// <summary>
        /// Both Astra flags are archived only from version E102, so an older archive leaves them
        /// false.
        /// </summary>
        public bool m_bIsUSAAstraSupport;
        public bool m_bIsSwedenAstraSupport;
        /// <summary>
        /// This field and the ones below it, through m_bAddNameUnitToLabel, are archived in every
        /// version; the initializers are what a new object starts with.
        /// </summary>
        public int  m_nUnitPacketSize = 32;             // total unit packet size
        public int  m_nUnitPerLabel = 50;               // no of unit lines per label
        public int  m_nMinLabelNo = 30;                 // for maximum packet size (3200 bytes)
        public int  m_nMaxLabelNo = 70;                 // for minimum packet size (3200 bytes)
        public int  m_nMaxLabelWidth = 800;             // maximum label reach in x direction in dots
        public int  m_nMaxLabelHeight = 5000;           // maximum label height - pitch
        /// <summary>
        /// Kept as a byte because it is archived with SerializeByte; a wider type would change the
        /// archive layout.
        /// </summary>
        public byte m_nDefaultTitleFont = 3;            // default title font (axes)
        public bool m_bAddNameUnitToLabel = true;       // if true then unitname is added to generated label, else it stays in /chk/ file. At BC3000 Unitname can only be printed by adding it
                                                        // to the label data in the application.
        public int m_nDefLabelWidth = 800;              // Default label width
        /// <summary>
        /// The default width and height and m_nMaxLogoMemory are archived only from E102; older
        /// archives keep these initial values.
        /// </summary>
        public int m_nDefLabelHeight = 1000;            // Default label height
        public int m_nMaxLogoMemory = 1024000;          // Maximum allowed sum of logo memory requirement
        /// <summary>
        /// Archived only from E103; IniMaxTitleNo resets it to 49 for AstraXT and to 200 for every
        /// other model.
        /// </summary>
        public int m_nMaxTitleNo = 200;                 // maximum number of titles label can have -> BC4000 AS1

        // for EMZ4000 and 810-ACCS
        public int m_nMaxUnitWidth_BC4000 = int.MaxValue;

        /// <summary>
        /// Slot index equals the field's key, which is also stored in its EFieldKey flag;
        /// AddNewProp with an explicit key can leave null slots, so readers must test for null.
        /// </summary>
        public SlpArrayList         m_aUnitProperties = new SlpArrayList();     // SlpField list
        /// <summary>
        /// Unit Type List
        /// </summary>
        public SlpArrayList         m_aUnitTypes = new SlpArrayList();          // Unit Type list

        /// <summary>
        /// DoAddPrintId keeps this list ascending by m_nPrintID.
        /// </summary>
        public SlpArrayList         m_aPrintIDs = new SlpArrayList();           // Print Ids for Application Labels

        /// <summary>
        /// Archived from E101 as two Int32 values, X then Y.
        /// </summary>
        public Point                m_LabelOrigin = new Point(0, 0);            // workarea position on paper in mm
        public SlpGrid              m_Grid = new SlpGrid();                     // grid that is used in the workarea


        // constructor
        public SlpSetupLabel()
        {
        }

        // ISlpSetupItem methods
        public void SlpSerialize(SlpArchive ar)
        {
            int  nVersion;

            // nVersion gates the optional blocks below. Load and save run this same sequence, so
            // any new data must go in a new version-gated block at the end, or every later value
            // would be read from the wrong place.
            nVersion = ar.CheckVersion((int) emSlpSetupLabelVersion.E103);

            // Serialize SlpField list
            m_aUnitProperties.SlpSerialize(ar);                         // SlpField list

            // Serialize SlpUnitType list
            m_aUnitTypes.SlpSerialize(ar);                              // Unit Type list

            // Serialize SlpPrintID list
            m_aPrintIDs.SlpSerialize(ar);                               // Print IDs

            if (ar.IsLoading()) {
                for (int index = 0; index < m_aUnitProperties.Count; index++) {
                    SlpField field = (SlpField)m_aUnitProperties[index];
                    if (field != null) {
                        int nType = field.GetFlag((int)emSlpFieldFlags.EFieldType);
                        int nPropKey = field.GetFlag((int)emSlpFieldFlags.EFieldKey);

                        if (field != null) {
                            field.SetFlag((int)emSlpFieldFlags.EFieldType, nType);
                            field.SetFlag((int)emSlpFieldFlags.EFieldKey, nPropKey);
                        }
                    }
                }
            } // end of load specific stuff

            // Serialize scale model
            Int32   nModel = (Int32) m_nModel;
            // An enum field cannot be passed by ref as an Int32, so the model goes through a local
            // and is cast back; on save the cast back leaves it unchanged.
            ar.SerializeInt32(ref nModel);
            m_nModel = (SlpScaleModel) nModel;

            // Serialize unit packet size
            ar.SerializeInt32(ref m_nUnitPacketSize);

            // Serialize # of unit lines per label
            ar.SerializeInt32(ref m_nUnitPerLabel);

            // Serialize label no constraints
            ar.SerializeInt32(ref m_nMinLabelNo);
            ar.SerializeInt32(ref m_nMaxLabelNo);

            // Serialize max label no constraints
            ar.SerializeInt32(ref m_nMaxLabelWidth);
            ar.SerializeInt32(ref m_nMaxLabelHeight);

            // Serialize default title font
            ar.SerializeByte(ref m_nDefaultTitleFont);

            // Serialize if 12 dot printer is supported
            ar.SerializeBoolean(ref m_bIs12DotPrinter);

            // Serialize if unitname gets printed on labels
            ar.SerializeBoolean(ref m_bAddNameUnitToLabel);

            // An archive older than E101 skips this block, so the origin stays (0,0) and the grid
            // keeps its constructed defaults.
            if (nVersion >= (int)emSlpSetupLabelVersion.E101)
            {
                //serialize new workarea options
                int nXorigin = m_LabelOrigin.X;
                // Point's X and Y are properties and cannot be passed by ref, so they are copied
                // to locals; on load a new Point is built from the values read.
                int nYorigin = m_LabelOrigin.Y;
                if (ar.IsLoading())
                {
                    ar.SerializeInt32(ref nXorigin);
                    ar.SerializeInt32(ref nYorigin);
                    m_LabelOrigin = new Point(nXorigin, nYorigin);
                }
                else
                {
                    ar.SerializeInt32(ref  nXorigin);
                    ar.SerializeInt32(ref  nYorigin);
                }
                //serialize the grid configuration
                m_Grid.SlpSerialize(ar);
            }
            // Fields added in E102, archived in this fixed order.
            if (nVersion >= (int)emSlpSetupLabelVersion.E102)
            {
                // Serialize  Default Label width
                ar.SerializeInt32(ref m_nDefLabelWidth);

                // Serialize  Default Label height
                ar.SerializeInt32(ref m_nDefLabelHeight);

                // Serialize  m_nMaxLogoMemory
                ar.SerializeInt32(ref m_nMaxLogoMemory);

                // Serialize  m_bIsUSAAstraSupport
                ar.SerializeBoolean(ref m_bIsUSAAstraSupport);

                // Serialize  m_bIsSwedenAstraSupport
                ar.SerializeBoolean(ref m_bIsSwedenAstraSupport);
            }

            // Fields added in E103.
            if (nVersion >= (int) emSlpSetupLabelVersion.E103)
             {
                // Serialize  m_nMaxTitleNo
                ar.SerializeInt32(ref m_nMaxTitleNo);
            }
        }

        // Operations
        public bool IsEmzScale
        {
            get
            {
                // UNI7 is in this family, but GetMaxDataLength excludes it from its EMZ branch by
                // name.
                return (m_nModel == SlpScaleModel.IPEMZ 
                     || m_nModel == SlpScaleModel.SR2000
                     || m_nModel == SlpScaleModel.FileBasedScale
                     || m_nModel == SlpScaleModel.WPL5000
                     || m_nModel == SlpScaleModel.UNI7
                     || m_nModel == SlpScaleModel.UNI9
                     || m_nModel == SlpScaleModel.WMAI
                     || m_nModel == SlpScaleModel.IZ7000
                     || m_nModel == SlpScaleModel.UNI8
                     || m_nModel == SlpScaleModel.UNI10
                     || m_nModel == SlpScaleModel.WMMICRO);
            }
        }

        public bool    IsAc4000AstraScale
        {
            get
            {
                // True for any model that SlpUtils.IsAcOrBc4000 accepts, or for any model that
                // IsAstraScale accepts.
                return SlpUtils.IsAcOrBc4000(m_nModel) || IsAstraScale;
            }
        }

        public bool    IsEmz4000Scale {
            get
            {
                // Shares IPEMZ, SR2000, FileBasedScale and WPL5000 with IsEmzScale. It adds the
                // models SlpUtils.IsAcOrBc4000 accepts and leaves out the UNI, WMAI, WMMICRO and
                // IZ7000 models.
                return (m_nModel == SlpScaleModel.IPEMZ
                    || m_nModel == SlpScaleModel.SR2000
                    || m_nModel == SlpScaleModel.FileBasedScale
                    || SlpUtils.IsAcOrBc4000(m_nModel) 
                    || m_nModel == SlpScaleModel.WPL5000
                    );
            }
        }

        public bool IsAstraScale
        {
            get
            {
                // AstraXT and AC4000XT by name, plus whatever SlpUtils.IsChinaBc4000 accepts.
                return (m_nModel == SlpScaleModel.AstraXT
                    || m_nModel == SlpScaleModel.AC4000XT
                    || SlpUtils.IsChinaBc4000(m_nModel)
                    );
            }
        }

        public bool IsThailandBc4000 { get { return SlpUtils.IsThailandBc4000(m_nModel); } }

        /// <summary>
        /// Branches are tried in order and the first match wins. An Astra model that
        /// SlpUtils.IsAcOrBc4000 also accepts gets 1024, not 3200. A model matched by no test gets
        /// 3200.
        /// </summary>
        public int GetMaxDataLength()
        {
            int nDataLength;

            if (IsEmzScale && m_nModel != SlpScaleModel.UNI7)
            {
                nDataLength = 2048;
            }
            else if (IsAstraScale)
            {
                nDataLength = 1024;
            }
            else if (SlpUtils.IsAcOrBc4000(m_nModel))
            {
                nDataLength = 3200;
            }
            else if (SlpUtils.IsUni7(m_nModel))
            {
                nDataLength = 2048;
            }
            else if (SlpUtils.IsNet4Scale(m_nModel)) // all SELE 4 scales
            {
                nDataLength = 2048;
            }
            else
            {
                nDataLength = 3200;
            }

            return nDataLength;
        }

        /// <summary>
        /// Conversion factor of absolute position/relative position dot to mm
        /// </summary>
        public float XmmPerDot
        {
            get
            {
                // The 12-dot factor needs both the flag and a listed model. Each listed model is
                // also in IsEmzScale, so with the flag false it gets 0.125. At 0.125 mm per dot
                // there are 8 dots per mm, so the default 800-dot maximum width spans 100 mm.
                if (m_bIs12DotPrinter &&
                        (m_nModel == SlpScaleModel.FileBasedScale   ||
                        m_nModel == SlpScaleModel.UNI9             ||
                        m_nModel == SlpScaleModel.WMAI              ||
                        m_nModel == SlpScaleModel.UNI8              ||
                        m_nModel == SlpScaleModel.UNI10             ||
                        m_nModel == SlpScaleModel.WMMICRO        ||
                        m_nModel == SlpScaleModel.IZ7000))
                {
                    return 0.0830f; // 12 dot printers
                }
                else if (IsEmzScale)
                {
                    return 0.1250f; // 8 dot printer
                }
                else if(m_nModel == SlpScaleModel.BC4000)
                {
                    return 0.1250f;
                }
                
                // Any model matched above neither by the EMZ family nor by BC4000.
                return 0.135f;      // 7dot printers
            }
        }

        /// <summary>
        /// Conversion factor of absolute position/relative position dot to mm for imageLogo
        /// </summary>
        public float XmmPerDotForImage
        {
            get
            {
                // Gives the same factor as XmmPerDot for every model and flag value; the two are
                // separate code, so a change to one does not change the other.
                if (m_bIs12DotPrinter &&
                    (m_nModel == SlpScaleModel.FileBasedScale ||
                    m_nModel == SlpScaleModel.UNI9 ||
                    m_nModel == SlpScaleModel.WMAI ||
                    m_nModel == SlpScaleModel.UNI8 ||
                    m_nModel == SlpScaleModel.UNI10 ||
                    m_nModel == SlpScaleModel.WMMICRO ||
                    m_nModel == SlpScaleModel.IZ7000))
                {
                    return 0.0830f; // 12 dot printers
                }
                else if (IsEmzScale) 
                {
                    return 0.1250f; // 8 dot printer
                }
                else if (m_nModel == SlpScaleModel.BC4000)
                {
                    return 0.1250f;
                }
                
                return 0.135f;      // 7dot printer
            }
        }

        /// <summary>
        /// Conversion factor of absolute position/relative position dot to mm <br/> p.s.AC4000 is regarded as sele4 scale 
        /// </summary>
        public float YmmPerDot
        {
            get
            {
                // Y differs from X for several models. SR2000 gives 0.1375 here against 0.125 in
                // X, IPEMZ and WPL5000 give 0.141, and the fallback gives 0.15 against 0.135.
                if (m_bIs12DotPrinter &&
                    (m_nModel == SlpScaleModel.FileBasedScale ||
                     m_nModel == SlpScaleModel.UNI9 ||
                     m_nModel == SlpScaleModel.WMAI ||
                     m_nModel == SlpScaleModel.UNI8 ||
                     m_nModel == SlpScaleModel.UNI10 ||
                     m_nModel == SlpScaleModel.WMMICRO ||
                     m_nModel == SlpScaleModel.IZ7000))
                {
                    return 0.0830f; // 12 dot printers
                }
                else if (m_nModel == SlpScaleModel.SR2000)
                {
                    return 0.1375f; // 10 dots printers
                }
                else if (m_nModel == SlpScaleModel.IPEMZ)
                {
                    return 0.1410f; // 9 dot printers
                }
                else if (m_nModel == SlpScaleModel.UNI7 ||
                    m_nModel == SlpScaleModel.FileBasedScale ||
                    m_nModel == SlpScaleModel.UNI9 ||
                    m_nModel == SlpScaleModel.WMAI ||
                    m_nModel == SlpScaleModel.UNI8 ||
                    m_nModel == SlpScaleModel.UNI10 ||
                    m_nModel == SlpScaleModel.WMMICRO ||
                    m_nModel == SlpScaleModel.IZ7000)
                {
                    return 0.1250f; // 8 dots printers
                }
                else if (m_nModel == SlpScaleModel.BC4000)
                {
                    return 0.1375f; 
                }
                else if (m_nModel == SlpScaleModel.WPL5000)
                {
                    return 0.1410f; // 9 dot printers
                }

                return 0.1500f;     // 7dot printer 
            }
        }

        /// <summary>
        /// Returns conversion factor of absolute position/relative position dot to mm for image and logo
        /// </summary>
        public float YmmPerDotForImage
        {
            get
            {
                // Gives the same factor as YmmPerDot for every model and flag value, kept in
                // separate code.
                if (m_bIs12DotPrinter &&
                    (m_nModel == SlpScaleModel.FileBasedScale ||
                     m_nModel == SlpScaleModel.UNI9 ||
                     m_nModel == SlpScaleModel.WMAI ||
                     m_nModel == SlpScaleModel.UNI8 ||
                     m_nModel == SlpScaleModel.UNI10 ||
                     m_nModel == SlpScaleModel.WMMICRO ||
                     m_nModel == SlpScaleModel.IZ7000))
                {
                    return 0.0830f; // 12 dot printers
                }
                else if (m_nModel == SlpScaleModel.SR2000)
                {
                    return 0.1375f; // 10 dots printers
                }
                else if (m_nModel == SlpScaleModel.IPEMZ)
                {
                    return 0.1410f; // 9 dot printers
                }
                else if (m_nModel == SlpScaleModel.UNI7 ||
                    m_nModel == SlpScaleModel.FileBasedScale ||
                    m_nModel == SlpScaleModel.UNI9 ||
                    m_nModel == SlpScaleModel.WMAI ||
                    m_nModel == SlpScaleModel.UNI8 ||
                    m_nModel == SlpScaleModel.UNI10 ||
                    m_nModel == SlpScaleModel.WMMICRO ||
                    m_nModel == SlpScaleModel.IZ7000)
                {
                    return 0.1250f; // 8 dots printers
                }
                else if (m_nModel == SlpScaleModel.BC4000)
                {
                    return 0.1375f;
                }
                else if (m_nModel == SlpScaleModel.WPL5000)
                {
                    return 0.1410f; // 9 dot printers
                }

                return 0.1500f;     // 7dot printer 
            }
        }

        /// <summary>
        /// Looks up by key slot. An out-of-range index gives null, and so does an empty slot.
        /// </summary>
        public SlpField GetProperty(int nProp)
        {
            if (nProp >= 0 && nProp < m_aUnitProperties.Count)
            {
                return (SlpField)m_aUnitProperties[nProp];
            }

            return null;
        }

        /// <summary>
        /// Linear search on m_nId that skips null slots; the first match wins.
        /// </summary>
        public SlpField GetProperty(SlpLabelProp slpPropId)
        {
            foreach (SlpField slpField in m_aUnitProperties)
            {
                if (slpField != null)
                {
                    if (slpField.m_nId == (Int32)slpPropId)
                    {
                        return slpField;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Reuses the first null slot, so keys stay compact, and stores the chosen index as the
        /// field's key. For example, [A, null, B] puts the new field at 1 and returns 1; with no
        /// gap it is appended at Count.
        /// </summary>
        public int AddNewProp(SlpField unitProperty)
        {
            for (int i = 0; i < m_aUnitProperties.Count; i++)
            {
                if ((SlpField)m_aUnitProperties[i] == null)
                {
                    m_aUnitProperties[i] = unitProperty;
                    unitProperty.SetFlag((int)emSlpFieldFlags.EFieldKey, i);
                    return i;
                }
            }

            unitProperty.SetFlag((int)emSlpFieldFlags.EFieldKey, m_aUnitProperties.Count);
            m_aUnitProperties.Add(unitProperty);

            return m_aUnitProperties.Count - 1;
        }

        /// <summary>
        /// Marks the field's key as given and pads the list with nulls up to nKey, replacing any
        /// field already there. For example, with Count 2 and nKey 5, nulls fill slots 2 to 5, then
        /// slot 5 gets the field.
        /// </summary>
        public void AddNewProp(SlpField field, int nKey)
        {
            field.SetFlag((int)emSlpFieldFlags.EFieldType, (int)emSlpFieldFlags.EFieldKeyGiven);
            field.SetFlag((int)emSlpFieldFlags.EFieldKey, nKey);
            while(m_aUnitProperties.Count <= nKey)
            {
                m_aUnitProperties.Add(null);
            }
            m_aUnitProperties[nKey] = field;
        }

        /// <summary>
        /// A null field yields 0.
        /// </summary>
        public int GetFieldPropId(SlpField field)
        {
            if (field != null)
                return field.GetFlag((int)emSlpFieldFlags.EFieldKey);

            return 0;
        }

        /// <summary>
        /// Matches against every item code of a unit type, not only its default code; the first
        /// unit type in list order that matches is returned.
        /// </summary>
        public SlpUnitType GetUnitType(int nUnitType)
        {
            foreach (SlpUnitType utype in m_aUnitTypes)
            {
                foreach (SlpFieldValue typeCode in utype.m_aItemCodes)
                {
                    if (typeCode.m_nValue == nUnitType)
                    {
                        return utype;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 1 unless a case below gives 2.
        /// </summary>
        public int GetDefaultPropSize(SlpLabelProp nPropId)
        {
            int nPropSize = 1;

            switch (nPropId)
            {
                case SlpLabelProp.ImageId:
                    {
                        // If ImageId is defined, its range decides: a maximum of 99 keeps 1, a
                        // maximum of 150 gives 2. If it is not defined, country version 0 gives 2.
                        SlpField propImageId = (SlpField)GetProperty(SlpLabelProp.ImageId);

                        if (propImageId != null)
                        {
                            if (propImageId.m_nMaxValue >= 100)
                            {
                                nPropSize = 2;
                            }
                        }
                        else if ((int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion == 0)
                        {
                            nPropSize = 2;
                        }
                        break;
                    }
                case SlpLabelProp.BcHeight:
                    /* fall through */
                case SlpLabelProp.BcWidth:
                    /* fall through */
                case SlpLabelProp.BarHeight:
                    /* fall through */
                case SlpLabelProp.BarWidth:
                    /* fall through */
                case SlpLabelProp.Y:
                    /* fall through */
                case SlpLabelProp.X:
                    /* fall through */
                case SlpLabelProp.Height:
                    /* fall through */
                case SlpLabelProp.Width:
                    /* fall through */
                case SlpLabelProp.TwoByteFiller:
                    /* fall through */
                case SlpLabelProp.UsrDef2Byte:
                    /* fall through */
                case SlpLabelProp.XendPos:
                    /* fall through */
                case SlpLabelProp.YendPos:
                    /* fall through */
                case SlpLabelProp.BarCodeRange:
                    /* fall through */
                case SlpLabelProp.FormatNo:
                    {
                        // These coordinate, size, filler and range properties always take 2.
                        nPropSize = 2;
                        break;
                    }
            }

            return nPropSize;
        }
        

        public void IniMaxTitleNo()
        {
            // Call after m_nModel is set, because the limit depends on it.
            if (m_nModel == SlpScaleModel.AstraXT)
            {
                m_nMaxTitleNo = 49;
            }
            else
            {
                m_nMaxTitleNo = 200;
            }
        }

        public SlpPrintID GetPrintId(int nPrintId)
        {
            // Linear search; with duplicate IDs the earliest in the list is returned, and no match
            // gives null.
            foreach (SlpPrintID printId in m_aPrintIDs)
            {
                if (printId.m_nPrintID == nPrintId)
                {
                    return printId;
                }
            }

            return null;
        }

        public bool IsFiller(SlpLabelProp nPropId)
        {
            // The three filler property kinds.
            return (nPropId == SlpLabelProp.ByteFiller ||
                    nPropId == SlpLabelProp.TwoByteFiller ||
                    nPropId == SlpLabelProp.SubLabelByte);
        }

        public bool IsBitField(SlpLabelProp nPropId)
        {
            // The four property kinds treated as bit fields.
            return (nPropId == SlpLabelProp.DateFlag ||
                    nPropId == SlpLabelProp.TimeFlag ||
                    nPropId == SlpLabelProp.TimeSymbol ||
                    nPropId == SlpLabelProp.UsrDefBitField);
        }

        /// <summary>
        /// Keeps m_aValues ascending by m_nValue if it was ascending before. An equal value is
        /// replaced, a new value goes in before the first larger one, and anything else is
        /// appended. Returns the position: adding 4 to 1,3,5 inserts at 2, and adding 3 replaces at
        /// 1.
        /// </summary>
        private int AddValue2List(SlpField field, SlpFieldValue fieldValue)
        {
            int index = 0;
            bool bDone = false;

            foreach (SlpFieldValue val in field.m_aValues)
            {
                if (fieldValue.m_nValue == val.m_nValue)
                {
                    field.m_aValues[index] = fieldValue;
                    bDone = true;
                    break;
                }
                else if (fieldValue.m_nValue < val.m_nValue)
                {
                    field.m_aValues.Insert(index, fieldValue);
                    bDone = true;
                    break;
                }

                index++;
            }

            if (!bDone)
            {
                field.m_aValues.Add(fieldValue);
            }

            return index;
        }

        /// <summary>
        /// Parses one legacy field record from buffer at nOffset and leaves nOffset just past it.
        /// Each string is a length byte followed by that many bytes decoded with encoding, so it
        /// holds at most 255 bytes. As2Num and Al2Num advance nOffset themselves.
        /// </summary>
        public SlpErrCode LegacySerializeSlpField(
            Encoding    encoding,
            SlpField    slpField,
            byte[]      buffer,                     
            ref int      nOffset
            )
        {
            int         len;
            SlpErrCode  errCode = SlpErrCode.OK;
            String         sTmp = "";

            len = (int)buffer[nOffset++];
            slpField.m_sName = new String(encoding.GetChars(buffer, nOffset, len));
            nOffset += len;

            slpField.m_nDefaultValue = (int)SlpConvert.As2Num(buffer, ref nOffset);
            // Skips two reserved bytes that carry no data.
            nOffset += 2; // reserved;

            slpField.m_nMinValue = (int)SlpConvert.As2Num(buffer, ref nOffset);
            slpField.m_nMaxValue = (int)SlpConvert.As2Num(buffer, ref nOffset);
            slpField.m_nId = (int)SlpConvert.As2Num(buffer, ref nOffset);
            // Position and size properties get one decimal digit.
            if (slpField.m_nId == (int)SlpLabelProp.Y ||
                slpField.m_nId == (int)SlpLabelProp.X ||
                slpField.m_nId == (int)SlpLabelProp.Height ||
                slpField.m_nId == (int)SlpLabelProp.Width ||
                slpField.m_nId == (int)SlpLabelProp.XendPos ||
                slpField.m_nId == (int)SlpLabelProp.YendPos)
            {
                slpField.m_nDecPtDigits = 1;
            }

            slpField.m_bIsBcd = (SlpConvert.As2Num(buffer, ref nOffset) != 0);
            // Every field loaded from a legacy file is shown.
            slpField.m_bIsDisplay = true;

            int        nValues = (int)SlpConvert.As2Num(buffer, ref nOffset);
            // The class name is read only before the first value, so every value of this field is
            // parsed as that one class.
            bool       bClassRead = true;

            for (int i = 0; i < nValues; i++)
            {
                if (bClassRead)
                {
                    len = (int)buffer[nOffset++];
                    sTmp = new String(encoding.GetChars(buffer, nOffset, len));
                    nOffset += len;

                    bClassRead = false;
                }

                // Each value kind has its own record layout, and each value is merged in sorted
                // order through AddValue2List.
                if (sTmp == "CPropValue" || sTmp == "CBmpValue")
                {
                    SlpFieldValue slpFieldValue;
                    slpFieldValue = new SlpFieldValue();
                    len = buffer[nOffset++];
                    slpFieldValue.m_sName = new String(encoding.GetChars(buffer, nOffset, len));
                    nOffset += len;
                    slpFieldValue.m_nValue = SlpConvert.As2Num(buffer, ref nOffset);
                    AddValue2List(slpField, slpFieldValue);
                }
                else if (sTmp == "CFontValue")
                {
                    SlpFontValue slpFontValue;
                    slpFontValue = new SlpFontValue();
                    len = (int)buffer[nOffset++];
                    slpFontValue.m_sName = new String(encoding.GetChars(buffer, nOffset, len));
                    nOffset += len;
                    slpFontValue.m_nValue = (int)SlpConvert.As2Num(buffer, ref nOffset);
                    // Two reserved bytes.
                    nOffset += 2;	// reserved
                    slpFontValue.m_nHeight = (int)SlpConvert.As2Num(buffer, ref nOffset);
                    slpFontValue.m_nWidth = (int)SlpConvert.As2Num(buffer, ref nOffset);
                    // The font flags are read with Al2Num, not As2Num; swapping the reader would
                    // misalign every later value.
                    slpFontValue.m_bAlphaOK = (SlpConvert.Al2Num(buffer, ref nOffset) != 0);
                    slpFontValue.m_bNumberOK = (SlpConvert.Al2Num(buffer, ref nOffset) != 0);
                    slpFontValue.m_bFixedTextOK = (SlpConvert.Al2Num(buffer, ref nOffset) != 0);
                    slpFontValue.m_bLowerCaseOK = (SlpConvert.Al2Num(buffer, ref nOffset) != 0);
                    slpFontValue.m_bIsDoubleByte = (SlpConvert.Al2Num(buffer, ref nOffset) != 0);

                    AddValue2List(slpField, slpFontValue);
                }
                else if (sTmp == "CFontTypeValue")
                {
                    SlpFontTypeValue slpFontTypeValue;
                    slpFontTypeValue = new SlpFontTypeValue();
                    len = buffer[nOffset++];
                    slpFontTypeValue.m_sName = new String(encoding.GetChars(buffer, nOffset, len));
                    nOffset += len;
                    slpFontTypeValue.m_nValue = SlpConvert.As2Num(buffer, ref nOffset);
                    slpFontTypeValue.m_bBold = (SlpConvert.As2Num(buffer, ref nOffset) != 0);
                    slpFontTypeValue.m_bReverse = (SlpConvert.As2Num(buffer, ref nOffset) != 0);
                    slpFontTypeValue.m_bUnderline = (SlpConvert.As2Num(buffer, ref nOffset) != 0);

                    AddValue2List(slpField, slpFontTypeValue);
                }
                else if (sTmp == "COrientValue")
                {
                    SlpOrientValue slpOrientValue = new SlpOrientValue();

                    len = buffer[nOffset++];
                    slpOrientValue.m_sName = new String(encoding.GetChars(buffer, nOffset, len));
                    nOffset += len;
                    slpOrientValue.m_nValue = SlpConvert.As2Num(buffer, ref nOffset); // suppresses warning as well as making this 2bytes long 
                    slpOrientValue.m_nOrientation = (Orientation)SlpConvert.As2Num(buffer, ref nOffset);

                    AddValue2List(slpField, slpOrientValue);   
                }
            }          

            // Nothing above sets an error, so this returns OK.
            return errCode;
        }

        /// <summary>
        /// Reads the whole file into memory and then parses three sections in fixed order: fields,
        /// unit types, print IDs. Each section is a count followed by records. Strings are decoded
        /// with the encoding for the current country version.
        /// </summary>
        public SlpErrCode LoadLegacySetup(String sFileName)
        {
            SlpErrCode  errCode = SlpErrCode.OK;
            FileStream  file = new FileStream(sFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            int         nFields, nUnitTypes, nPrints;
            int         nOffset = 0;
            Encoding    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            int         nBytesRead;

            int         nFileSize = (int)file.Length;
            byte[]      buffer = new byte [nFileSize];

            file.Read(buffer, 0, nFileSize);

            file.Close();

            nBytesRead = 0;

            // first read fields
            nFields = (int)SlpConvert.As2Num(buffer, ref nBytesRead);

            for(; nFields > 0; nFields--)
            {
                // Each field record starts with its key, which AddNewProp uses as the field's
                // slot.
                nOffset = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                SlpField sField = new SlpField((int)emSlpFieldSize.ECompactField);
                LegacySerializeSlpField(encoding, sField, buffer, ref nBytesRead);
                if (sField.m_bIsBcd)
                {
                    // A BCD field's size is twice its default size; for example, an X field has
                    // default size 2 and so gets size 4.
                    sField.m_nSize = 2 * GetDefaultPropSize((SlpLabelProp)sField.m_nId);
                }

                AddNewProp(sField, nOffset);
            }
            // next read unit types

            nUnitTypes = (int)SlpConvert.As2Num(buffer, ref nBytesRead);

            for (; nUnitTypes > 0; nUnitTypes--)
            {
                nOffset = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                SlpUnitType unitType = new SlpUnitType();

                int nLen = buffer[nBytesRead++];
                
                unitType.m_sName = new String(encoding.GetChars(buffer, nBytesRead, nLen));
                nBytesRead += nLen;

                unitType.m_nDefaultCode = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                nBytesRead += 2; // reserved
                int nItemType = (int)SlpConvert.As2Num(buffer, ref nBytesRead);

                // Only legacy codes 0 to 15 are converted; any other code leaves m_nItemType at
                // its default.
                if (0 <= nItemType && nItemType <= 15)
                {
                    unitType.m_nItemType = (SlpItemType)ConvertLegacyItemType(nItemType);
                }

                int i;
                int _nFields = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                for (i = 0; i < _nFields; i++)
                {
                    unitType.m_aProperties.Add((int)SlpConvert.As2Num(buffer, ref nBytesRead));
                }

                bool bDefaultTypeCodePresent = false;                

                _nFields = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                for (i = 0; i < _nFields; i++)
                {
                    SlpFieldValue   slpFieldValue = new SlpFieldValue();

                    nLen = buffer[nBytesRead++];
                    slpFieldValue.m_sName = new String(encoding.GetChars(buffer, nBytesRead, nLen));
                    nBytesRead += nLen;

                    slpFieldValue.m_nValue = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                    unitType.m_aItemCodes.Add(slpFieldValue);

                    if (slpFieldValue.m_nValue == unitType.m_nDefaultCode)
                    {
                        bDefaultTypeCodePresent = true;
                    }
                }

                // Makes sure the default code is among the item codes, named after the unit type,
                // so GetUnitType can find the type by its default code.
                if (!bDefaultTypeCodePresent)
                {
                    SlpFieldValue   slpFieldValue = new SlpFieldValue();
                    
                    slpFieldValue.m_sName = unitType.m_sName;
                    slpFieldValue.m_nValue = unitType.m_nDefaultCode;

                    unitType.m_aItemCodes.Add(slpFieldValue);
                }

                // The return value is not checked; a unit type whose default code already exists
                // is not added.
                DoAddUnitType(unitType);
            }

            nPrints = (int)SlpConvert.As2Num(buffer, ref nBytesRead);

            for (; nPrints > 0; nPrints--)
            {
                nOffset = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                SlpPrintID printId = new SlpPrintID();

                int nLen = buffer[nBytesRead++];
                printId.m_sName = new String(encoding.GetChars(buffer, nBytesRead, nLen));
                nBytesRead += nLen;

                printId.m_nDefaultItemType = (int)SlpConvert.As2Num(buffer, ref nBytesRead);
                printId.m_nPrintID = (int)SlpConvert.As2Num(buffer, ref nBytesRead);

                nLen = buffer[nBytesRead++];
                printId.m_sShortName = new String(encoding.GetChars(buffer, nBytesRead, nLen));
                nBytesRead += nLen;

                // The raw number is cast to the enum without a range check.
                printId.m_nSpecialMeaning = (SlpPrintIdMeaning)SlpConvert.As2Num(buffer, ref nBytesRead);

                // Inserted in ascending order of print ID.
                DoAddPrintId(printId);
            }
           

            return errCode;
        }

        /// <summary>
        /// Inserts before the first larger ID, so equal IDs land after the existing ones and
        /// GetPrintId returns the one added first. Returns the index used: adding 5 to [2,5,9]
        /// inserts at 2, and adding 12 appends at 3.
        /// </summary>
        public int DoAddPrintId(SlpPrintID printId)
        {
            bool bPushed = false;
            int n = 0;

            for (; n < m_aPrintIDs.Count; ++n)
            {
                SlpPrintID pid = (SlpPrintID)m_aPrintIDs[n];

                if (printId.m_nPrintID < pid.m_nPrintID)
                {
                    m_aPrintIDs.Insert(n, printId);
                    bPushed = true;
                    break;
                }
            }

            if (!bPushed)
            {
                m_aPrintIDs.Add(printId);
            }

            return n;
        }

        /// <summary>
        /// Returns -1 and adds nothing if a unit type with the same default code is present;
        /// otherwise inserts before the first larger default code, or appends.
        /// </summary>
        public int DoAddUnitType(SlpUnitType unitType)
        {
            bool bPushed = false;
            int index;

            for (index = 0; !bPushed && index < m_aUnitTypes.Count; index++)
            {
                SlpUnitType type = (SlpUnitType)m_aUnitTypes[index];

                if (type.m_nDefaultCode == unitType.m_nDefaultCode)
                {
                    return -1;
                }
                else if (type.m_nDefaultCode > unitType.m_nDefaultCode)
                {

                    m_aUnitTypes.Insert(index, unitType);
                    bPushed = true;
                }
            }

            if (!bPushed)
            {
                index = m_aUnitTypes.Count;
                m_aUnitTypes.Add(unitType);
            }

            return index;
        }


        private int ConvertLegacyItemType(
            int         nLegacyItemType                   
            )
        {
            // Any code not listed, including 15, gives -1.
            int nItemType = -1;

            int nSeparator      = 6;
            int nCentered       = 7;
            int nDefaultTicked  = 8;
            int nBarcodeLabel   = 9;

            // Codes 0 to 5 keep their value, 7 to 10 become separator (6), 11 becomes centered
            // (7), 6, 12 and 13 become default-ticked (8), and 14 becomes barcode label (9).
            switch (nLegacyItemType)
            {
                case 0:  /* CSLG */  /* fall through */
                case 1:  /* CSLGA */ /* fall through */
                case 2:  /* CSLGN */ /* fall through */
                case 3:  /* CSLGV */ /* fall through */
                case 4:  /* CSLGAN */ /* fall through */
                case 5:  /* CSLGNV */ /* fall through */
                                     {
                                         nItemType = nLegacyItemType;
                                         break;
                                     }
                case 7:  /* CSEPB */  /* fall through */ 
                case 8:  /* CSEPL */  /* fall through */ 
                case 9:  /* CSEPR */  /* fall through */ 
                case 10: /* CSEPS */  /* fall through */
                                     {
                                         nItemType = nSeparator;
                                         break;
                                     }
                case 11: /* CSCEN */  
                                     {
                                         nItemType = nCentered;
                                         break;
                                     }
                case 6:  /* CSTICKED */ /* fall through */
                case 12: /* CSTICKAN */ /* fall through */
                case 13: /* CSTICKNV */
                                     {
                                         nItemType = nDefaultTicked;
                                         break;
                                     }
                case 14: /* CSLGAB */
                                     {
                                         nItemType = nBarcodeLabel;
                                         break;
                                     }
            }
    
            return nItemType;
        }


    }

    // class SlpSetupLabel

}
