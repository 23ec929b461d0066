/*
 * Holds grid and zoom settings and the per-model UNI7 scale configuration, and moves them to and
 * from an SlpArchive. Each class implements ISlpSetupItem through an SlpSerialize method that
 * walks its fields in a fixed order, so that order is the archive layout. Any change to the layout
 * needs a version check like the one guarding m_bIsUserForUni3. SlpSetupUni7ScaleConfigList keeps
 * a list of SlpSetupUni7ScaleConfig entries, finds one by linear search on model, and its
 * Add...Field helpers insert SlpFieldValue entries into a config's lists in ascending m_nValue
 * order.
 */
using Teltavik.Slp.Setup;
using System;

namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Grid spacing, zoom and grid display and snap settings. The defaults give a 10 by 10 grid at
    /// zoom 100, with the grid shown and snapping off.
    /// </summary>
    [Serializable]
    public class SlpGrid : ISlpSetupItem
    {
        public int          m_nGridHeight   = 10;
        public int          m_nGridWidth    = 10;
        public int          m_nZoomX        = 100;
        public int          m_nZoomY        = 100;
        public bool         m_bDispGrid     = true;
        public bool         m_bSnapToGrid   = false;

        public SlpGrid()
        {
        }

        /// <summary>
        /// Passes each of the six settings by ref, so one call serves both reading and writing, and
        /// the order below is the archive layout. The value CheckVersion(100) returns is discarded,
        /// and no field here depends on it.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            _ = ar.CheckVersion(100);
            ar.SerializeInt32(ref m_nGridHeight);
            ar.SerializeInt32(ref m_nGridWidth);
            ar.SerializeInt32(ref m_nZoomX);
            ar.SerializeInt32(ref m_nZoomY);
            ar.SerializeBoolean(ref m_bDispGrid);
            ar.SerializeBoolean(ref m_bSnapToGrid);
        }

        /// <summary>
        /// Copies all six settings from src one by one; src must not be null.
        /// </summary>
        public void Copy(SlpGrid src)
        {
            m_nGridHeight = src.m_nGridHeight;
            m_nGridWidth = src.m_nGridWidth;
            m_nZoomX = src.m_nZoomX;
            m_nZoomY = src.m_nZoomY;
            m_bDispGrid = src.m_bDispGrid;
            m_bSnapToGrid = src.m_bSnapToGrid;
        }
    }

    /// <summary>
    /// One communications field entry: a type, an id and a size, archived as three Int32 values in
    /// that order.
    /// </summary>
    [Serializable]
    public class ScaleConfigUni7CommsField : ISlpSetupItem
    {
        public ConfigUni7FieldType  m_nFieldType    = 0;
        public int                  m_nFieldId      = 0;
        public int                  m_nSize         = 0;

        public ScaleConfigUni7CommsField()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            // The enum goes through an int local because SerializeInt32 takes a ref int. The cast
            // back stores whatever number the archive held, even one the enum does not name.
            int nType = (int)m_nFieldType;
            ar.SerializeInt32(ref nType);
            m_nFieldType = (ConfigUni7FieldType)nType;
            ar.SerializeInt32(ref m_nFieldId);
            ar.SerializeInt32(ref m_nSize);
        }
    }

    /// <summary>
    /// Configuration for one scale model: field lists and size values, tagged with the model and
    /// the m_bIsUserForUni3 flag that SlpSetupUni7ScaleConfigList matches on.
    /// </summary>
    [Serializable]
    public class SlpSetupUni7ScaleConfig : ISlpSetupItem
    {
        public SlpScaleModel            m_nModel                        = SlpScaleModel.UNI7;
        /// <summary>
        /// Present only in archives above version 100; otherwise it keeps its current value, which
        /// is false on a new object.
        /// </summary>
        public bool                     m_bIsUserForUni3;

        public SlpFieldColumnList       m_aFieldColumns                 = new SlpFieldColumnList();
        public SlpArrayList             m_aConfigCommsFields            = new SlpArrayList();
        public SlpFieldList             m_aGeneralFields                = new SlpFieldList();
        public SlpArrayList             m_aKeyLockDisplayFields         = new SlpArrayList();
        public SlpArrayList             m_aKeyLockFunctionFields        = new SlpArrayList();
        public SlpArrayList             m_aKeyLockStrokeFields          = new SlpArrayList();
        public SlpArrayList             m_aPluFields                    = new SlpArrayList();
        public SlpArrayList             m_aDataDistributionDataFields   = new SlpArrayList();
        public SlpArrayList             m_aDataDistributionMachineFields = new SlpArrayList();
        public SlpArrayList             m_aDataDistributionMachineData   = new SlpArrayList();
        public SlpArrayList             m_aPresetReportCumuFields       = new SlpArrayList();
        public SlpArrayList             m_aPresetReportDailyFields      = new SlpArrayList();
        public SlpArrayList             m_aPresetReportWeeklyFields     = new SlpArrayList();
        /// <summary>
        /// Size values, archived together ahead of all the lists rather than beside their lists.
        /// </summary>
        public int                      m_nKeyLockDisplaySize           = 101;
        public int                      m_nKeyLockFunctionSize          = 401;
        public int                      m_nKeyLockStrokeSize            = 21;
        public int                      m_nPluSize                      = 80;
        public int                      m_nDataDisDataSize              = 99;
        public int                      m_nDataDisMachineSize           = 256;
        public int                      m_nDataDisMachineGroupSize      = 32;
        public int                      m_nPresetReportCumuSize         = 80;
        public int                      m_nPresetReportDailySize        = 80;
        public int                      m_nPresetReportWeeklySize       = 32;
        
        /// <summary>
        /// A name plus four SlpField members for one machine entry, with its own SlpSerialize.
        /// </summary>
        [Serializable]
        public struct m_aDataDisMachineChild
        {
            /// <summary>
            /// The int argument is not read. Use this constructor rather than
            /// default(m_aDataDisMachineChild), because only this one gives the four SlpField
            /// members instances, and SlpSerialize calls methods on each of them.
            /// </summary>
            public m_aDataDisMachineChild(int x)
            {
                _sName = "";
                MachineNo = new SlpField();
                SendFlag = new SlpField();
                UserDefine = new SlpField();
                MachineAddr = new SlpField();
            }
            public string _sName;
            public SlpField MachineNo;
            public SlpField SendFlag;
            public SlpField MachineAddr;
            public SlpField UserDefine;

            public void Clone()
            {
            }
            /// <summary>
            /// Archive order is name, MachineNo, SendFlag, UserDefine, MachineAddr, which differs
            /// from the declaration order; new members must not disturb it.
            /// </summary>
            public void SlpSerialize(SlpArchive ar)
            {
                ar.SerializeString(ref _sName);
                MachineNo.SlpSerialize(ar);
                SendFlag.SlpSerialize(ar);
                UserDefine.SlpSerialize(ar);
                MachineAddr.SlpSerialize(ar);
            }
        }

        public SlpSetupUni7ScaleConfig()
        {
        }

        /// <summary>
        /// Version 101 layout: model as Int32, nine size values, eleven lists, then the flag.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            // nVersion comes from CheckVersion for this archive and decides whether the trailing
            // flag is present.
            int nVersion = ar.CheckVersion(101);
            int nModel = (int)m_nModel;
            ar.SerializeInt32(ref nModel);
            m_nModel = (SlpScaleModel)nModel;
            ar.SerializeInt32(ref m_nKeyLockDisplaySize);
            ar.SerializeInt32(ref m_nKeyLockFunctionSize);
            ar.SerializeInt32(ref m_nKeyLockStrokeSize);
            ar.SerializeInt32(ref m_nPluSize);
            ar.SerializeInt32(ref m_nDataDisDataSize);
            ar.SerializeInt32(ref m_nDataDisMachineSize);
            ar.SerializeInt32(ref m_nPresetReportCumuSize);
            ar.SerializeInt32(ref m_nPresetReportDailySize);
            ar.SerializeInt32(ref m_nPresetReportWeeklySize);
            m_aConfigCommsFields.SlpSerialize(ar);
            m_aGeneralFields.SlpSerialize(ar);
            m_aKeyLockDisplayFields.SlpSerialize(ar);
            m_aKeyLockFunctionFields.SlpSerialize(ar);
            m_aKeyLockStrokeFields.SlpSerialize(ar);
            m_aPluFields.SlpSerialize(ar);
            m_aDataDistributionDataFields.SlpSerialize(ar);
            m_aDataDistributionMachineFields.SlpSerialize(ar);
            m_aPresetReportCumuFields.SlpSerialize(ar);
            m_aPresetReportDailyFields.SlpSerialize(ar);
            m_aPresetReportWeeklyFields.SlpSerialize(ar);

            // Archives at version 100 or below end after the lists.
            if (nVersion > 100)
            {
                ar.SerializeBoolean(ref m_bIsUserForUni3);
            }
        }
    }

    /// <summary>
    /// Holds the scale configurations and puts field values into their lists in order.
    /// </summary>
    [Serializable]
    public class SlpSetupUni7ScaleConfigList : ISlpSetupItem
    {
        public SlpArrayList m_aScaleConfigSetups = new SlpArrayList();

        public SlpSetupUni7ScaleConfigList()
        {
        }

        /// <summary>
        /// Only the configuration list is archived, under version 100.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            _ = ar.CheckVersion(100);
            m_aScaleConfigSetups.SlpSerialize(ar);
        }

        /// <summary>
        /// Returns the first setup in list order whose model matches, whatever its
        /// m_bIsUserForUni3, or null if none matches. When two setups of one model differ only in
        /// that flag, the earlier one is always returned.
        /// </summary>
        public SlpSetupUni7ScaleConfig GetSetupForScale(SlpScaleModel nModel)
        {
            foreach (SlpSetupUni7ScaleConfig setup in m_aScaleConfigSetups)
            {
                if (setup.m_nModel == nModel)
                {
                    return setup;
                }
            }
            return null;
        }

        /// <summary>
        /// Like the one-argument overload, but the setup's own m_bIsUserForUni3 must also equal the
        /// argument; returns null when no setup matches both.
        /// </summary>
        public SlpSetupUni7ScaleConfig GetSetupForScale(SlpScaleModel nModel, bool m_bIsUserForUni3)
        {
            foreach (SlpSetupUni7ScaleConfig setup in m_aScaleConfigSetups)
            {
                if (setup.m_nModel == nModel && m_bIsUserForUni3 == setup.m_bIsUserForUni3)
                {
                    return setup;
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts fieldValue before the first entry whose m_nValue is greater or equal and returns
        /// the index it took, so a list already in ascending order stays so. With values 3, 7, 9,
        /// adding 7 stops at index 1, lands ahead of the old 7 and returns 1; adding 12 finds no
        /// stop, is appended and returns 3.
        /// </summary>
        public int AddKeyLockDisplayField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aKeyLockDisplayFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aKeyLockDisplayFields)
                {
                    // An equal value also stops the scan, so a new entry goes before existing
                    // entries with the same value.
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        // The loop ends straight after this insert, so the list is not walked
                        // again once it has changed.
                        config.m_aKeyLockDisplayFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                // No entry was as large, so the value is appended; nDest then equals the old
                // count, which is the new entry's index.
                if (!bAdded)
                {
                    _ = config.m_aKeyLockDisplayFields.Add(fieldValue);
                }
            }
            else
            {
                // Empty list: the value becomes index 0, matching nDest.
                _ = config.m_aKeyLockDisplayFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert as AddKeyLockDisplayField, on m_aKeyLockFunctionFields.
        /// </summary>
        public int AddKeyLockFunctionField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aKeyLockFunctionFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aKeyLockFunctionFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aKeyLockFunctionFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aKeyLockFunctionFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aKeyLockFunctionFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aKeyLockStrokeFields.
        /// </summary>
        public int AddKeyLockStrokeField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aKeyLockStrokeFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aKeyLockStrokeFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aKeyLockStrokeFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aKeyLockStrokeFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aKeyLockStrokeFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aPluFields.
        /// </summary>
        public int AddPluOverwriteField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aPluFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aPluFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aPluFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aPluFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aPluFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aDataDistributionDataFields.
        /// </summary>
        public int AddDataDistributionDataField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aDataDistributionDataFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aDataDistributionDataFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aDataDistributionDataFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aDataDistributionDataFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aDataDistributionDataFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aPresetReportCumuFields.
        /// </summary>
        public int AddPresetReportCumuField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aPresetReportCumuFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aPresetReportCumuFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aPresetReportCumuFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aPresetReportCumuFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aPresetReportCumuFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aPresetReportDailyFields.
        /// </summary>
        public int AddPresetReportDailyField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aPresetReportDailyFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aPresetReportDailyFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aPresetReportDailyFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aPresetReportDailyFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aPresetReportDailyFields.Add(fieldValue);
            }
            return nDest;
        }

        /// <summary>
        /// Same ordered insert, on m_aPresetReportWeeklyFields.
        /// </summary>
        public int AddPresetReportWeeklyField(SlpSetupUni7ScaleConfig config, SlpFieldValue fieldValue)
        {
            int nDest = 0;
            if (config.m_aPresetReportWeeklyFields.Count > 0)
            {
                bool bAdded = false;
                foreach (SlpFieldValue fieldItem in config.m_aPresetReportWeeklyFields)
                {
                    if (fieldItem.m_nValue >= fieldValue.m_nValue)
                    {
                        config.m_aPresetReportWeeklyFields.Insert(nDest, fieldValue);
                        bAdded = true;
                        break;
                    }
                    else
                    {
                        nDest++;
                    }
                }
                if (!bAdded)
                {
                    _ = config.m_aPresetReportWeeklyFields.Add(fieldValue);
                }
            }
            else
            {
                _ = config.m_aPresetReportWeeklyFields.Add(fieldValue);
            }
            return nDest;
        }
    }
}
