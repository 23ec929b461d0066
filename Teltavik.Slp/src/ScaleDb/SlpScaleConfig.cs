/*
 * Holds one scale's configuration: two raw byte areas, a keyed block of general field values and a
 * list of cassette data blocks. Their sizes and field layout come from an SlpSetupScaleConfig.
 * SlpSerialize reads or writes all of this to a local archive, and LoadFromFile uses it to load
 * from disk. ConvertFormat translates between this in-memory form and the scale comms byte layout
 * by walking the setup's comms field list in order. The ConvertFromScale and ConvertToScale
 * overloads only build the comms serializer, creating a scale from a model when none is passed.
 * ConvertFormat needs m_ScaleConfigSetup to be set first, either by the setup constructor or by a
 * previous load.
 */
using System;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp;

namespace Teltavik.Slp.ScaleDb
{
    [Serializable]
    public class SlpScaleConfig : ISlpSetupItem
    {
        #region member variables
        /// <summary>
        /// Raw ROM switch bytes. When writing to the scale, the length must equal the setup's
        /// m_nRomSwitchSize or ConvertFormat fails.
        /// </summary>
        public byte[] m_aRomSwitches = null;
        /// <summary>
        /// Raw PLU file bytes. When writing to the scale, the length must equal the setup's
        /// m_nPluFileSize or ConvertFormat fails.
        /// </summary>
        public byte[] m_aPluFile = null;
        /// <summary>
        /// Values of the general config fields, keyed by field id. GetMachineType reads key 83 from
        /// here.
        /// </summary>
        public SlpDataBlock m_Data = new SlpDataBlock();
        /// <summary>
        /// Holds one SlpDataBlock per cassette slot, in comms order. It is rebuilt from scratch
        /// each time data is read from the scale.
        /// </summary>
        public SlpArrayList m_aCassette = new SlpArrayList();
        public SlpSetupScaleConfig m_ScaleConfigSetup = null;
        #endregion

        #region construction
        /// <summary>
        /// Leaves the setup and both arrays null, so SlpSerialize or LoadFromFile must fill them
        /// before ConvertFormat or saving is used.
        /// </summary>
        public SlpScaleConfig()
        {
        }

        public SlpScaleConfig(SlpSetupScaleConfig scaleConfigSetup)
        {
            m_ScaleConfigSetup = scaleConfigSetup;
            // Both arrays are allocated at the sizes the setup gives and start zero-filled.
            m_aRomSwitches = new byte[m_ScaleConfigSetup.m_nRomSwitchSize];
            m_aPluFile = new byte[m_ScaleConfigSetup.m_nPluFileSize];
        }

        public SlpScaleConfig(string sFileName)
        {
            // Any non-OK result becomes an exception, including a missing file. LoadFromFile has
            // already logged any exception raised while reading.
            if (LoadFromFile(sFileName) != SlpErrCode.OK)
            {
                throw new Exception("Error loading scale config from file");
            }
        }
        #endregion

        #region serialization
        public void SlpSerialize(SlpArchive ar)
        {
            int i;
            int nRomSwitchSize = 0;
            int nPluFileSize = 0;

            // The version is checked before anything else is read or written.
            ar.CheckVersion(100);

            // A local is passed because a ref argument must match the parameter type ISlpSetupItem
            // exactly, and the result is then cast back to the concrete setup type.
            ISlpSetupItem item = m_ScaleConfigSetup;
            ar.SerializeSetupItem(ref item);
            m_ScaleConfigSetup = (SlpSetupScaleConfig)item;

            // When loading, both lengths are read first and the arrays are allocated to them, so
            // the byte loops below can fill them in place. When saving, the lengths are taken from
            // the current arrays. Both branches keep the same order: ROM size, then PLU size.
            if (ar.IsLoading())
            {
                ar.SerializeInt32(ref nRomSwitchSize);
                m_aRomSwitches = new byte[nRomSwitchSize];
                ar.SerializeInt32(ref nPluFileSize);
                m_aPluFile= new byte[nPluFileSize];
            }
            else
            {
                // Saving needs both arrays to be non-null, and the parameterless constructor
                // leaves them null.
                nRomSwitchSize = m_aRomSwitches.Length;
                nPluFileSize = m_aPluFile.Length;
                ar.SerializeInt32(ref nRomSwitchSize);
                ar.SerializeInt32(ref nPluFileSize);
            }

            // Bytes are serialized one at a time. A zero length reads or writes nothing and leaves
            // an empty array.
            for (i = 0; i < nRomSwitchSize; i++)
            {
                ar.SerializeByte(ref m_aRomSwitches[i]);
            }

            for (i = 0; i < nPluFileSize; i++)
            {
                ar.SerializeByte(ref m_aPluFile[i]);
            }

            // The data block and the cassette list come last, so reading must follow the same
            // order the writer used.
            m_Data.SlpSerialize(ar);
            m_aCassette.SlpSerialize(ar);
        }
        #endregion

        #region external
        //*****************************************************
        // retrieves the m_MachineType data, which defines a machine database class
        // to be overlaid atop this class, depending upon the exact make and model
        // of scale this configuration data is for.  If the m_Data field is
        // not in the ScaleConfig data stream, then other ways to determine the
        // type are used.
        //*****************************************************
        public int GetMachineType()
        {
            // The stored object is unboxed with an int cast, so it must be a boxed int or an
            // InvalidCastException results. When the key is absent, the result is 0.
            if (m_Data.m_aData.ContainsKey(83))
            {
                return (int)m_Data.GetObjectValue(83);
            }

            return 0;       // non-plp type
        }

        public SlpErrCode LoadFromFile(string sFileName)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            // A missing file returns FileNotExist without logging anything.
            if (!System.IO.File.Exists(sFileName))
            {
                return SlpErrCode.FileNotExist;
            }

            try
            {
                SlpArchive ar = new SlpArchive(new System.IO.BinaryReader(
                    new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    );
                SlpSerialize(ar);
                ar.Close();
            }
            catch (Exception e)
            {
                // Any failure while opening or reading is logged and reported as SetupLoadError.
                // Fields already read by then keep their new values.
                SlpApp.theApp.m_EventLog.LogException(e);
                nErr = SlpErrCode.SetupLoadError;
            }

            return nErr;
        }

        //*****************************************************
        /// <summary>convert to native database format from scale comms format
        ///
        /// </summary>
        /// <param name="aScaleData"></param>
        /// <param name="nDataSize"></param>
        /// <param name="scale">need this for multi-threaded use</param>
        /// <returns></returns>
        //*****************************************************
        public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScale scale)
        {
            // The true flag makes ConvertFormat read fields out of aScaleData into this object.
            // The country version from the global settings is passed to the serializer.
            SlpCommsSerialize ar = new SlpCommsSerialize(
                aScaleData,
                nDataSize,
                true,                                       // reading...
                scale,
                null,                                       // comms log
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion
            );

            return ConvertFormat(ar);
        }

        //*****************************************************
        /// <summary>convert to native database format from scale comms format
        ///
        /// </summary>
        /// <param name="aScaleData"></param>
        /// <param name="nDataSize"></param>
        /// <param name="nModel"></param>
        /// <returns></returns>
        //*****************************************************
        public SlpErrCode ConvertFromScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
        {
            // A temporary scale is built from the model with an empty host name, only so the
            // serializer has a scale to work with.
            Slp4000Scale scale = new Slp4000Scale(
                new Slp4000ScaleDef(nModel),
                "",                                         // host name
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize // comms log size
            );

            return ConvertFromScale(aScaleData, nDataSize, scale);
        }

        //*****************************************************
        /// <summary>convert from native database format to scale comms format
        ///
        /// </summary>
        /// <param name="aScaleData"></param>
        /// <param name="nDataSize"></param>
        /// <param name="scale">need this for multi-threaded use</param>
        /// <returns></returns>
        //*****************************************************
        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScale scale)
        {
            // The false flag makes ConvertFormat write this object's fields into aScaleData.
            SlpCommsSerialize ar = new SlpCommsSerialize(
                aScaleData,
                nDataSize,
                false,                                      // writing...
                scale,
                null,                                       // comms log
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion
            );

            return ConvertFormat(ar);
        }

        //*****************************************************
        /// <summary>convert from native database format to scale comms format
        ///
        /// </summary>
        /// <param name="aScaleData"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        //*****************************************************
        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel)
        {
            // The model is turned into a temporary scale with an empty host name, and the call is
            // then delegated to the overload that takes a scale.
            Slp4000Scale scale = new Slp4000Scale(
                new Slp4000ScaleDef(nModel),
                "",                                         // host name
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize // comms log size
            );

            return ConvertToScale(aScaleData, nDataSize, scale);
        }

        //*****************************************************
        /// <summary>convert from native database format to scale comms format
        ///
        /// </summary>
        /// <param name="aScaleData"></param>
        /// <param name="nDataSize"></param>
        /// <returns></returns>
        //*****************************************************
        public SlpErrCode ConvertToScale(byte[] aScaleData, int nDataSize, SlpScaleModel nModel, out SlpCommsSerialize commsSerialize)
        {
            Slp4000Scale scale = new Slp4000Scale(
                new Slp4000ScaleDef(nModel),
                "",                                         // host name
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize // comms log size
            );

            // Same write as the other overloads, but the serializer is kept so it can be handed
            // back to the caller after the write.
            SlpCommsSerialize ar = new SlpCommsSerialize(
                aScaleData,
                nDataSize,
                false,                                      // writing...
                scale,
                null,                                       // comms log
                SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion
            );

            SlpErrCode nErr = ConvertFormat(ar);

            // The serializer is returned even when the conversion failed, so the caller should
            // check nErr first.
            commsSerialize = ar;

            return nErr;
        }
        #endregion

        #region implementation
        public SlpErrCode ConvertFormat(SlpCommsSerialize ar)
        {
            SlpErrCode nErr = SlpErrCode.OK;

            try
            {
                if (ar.IsReading)
                {
                    // The arrays are allocated only if missing, so they exist even when the setup
                    // has no RomSwitch or PluFile field. When such a field is present,
                    // ReadBinValue replaces the array anyway.
                    if (m_aRomSwitches == null)
                    {
                        m_aRomSwitches = new byte[m_ScaleConfigSetup.m_nRomSwitchSize];
                    }

                    if (m_aPluFile == null)
                    {
                        m_aPluFile = new byte[m_ScaleConfigSetup.m_nPluFileSize];
                    }
                }

                // Fields are handled in the setup's list order, which is the byte order in the
                // comms data. Each read or write moves ar forward. A field type with no matching
                // case is passed over and consumes no bytes.
                foreach (ScaleConfigCommsField cf in m_ScaleConfigSetup.m_aConfigCommsFields)
                {
                    switch (cf.m_nFieldType)
                    {
                        case ConfigFieldType.General:
                            // A comms field id that is missing from the setup's general fields
                            // throws. The catch below turns this into an error code.
                            SlpField field = m_ScaleConfigSetup.m_aGeneralFields.GetSlpField(cf.m_nFieldId);
                            if (field != null)
                            {
                                m_Data.SerializeField(ar, field.m_nId, field);
                            }
                            else
                            {
                                throw new Exception(string.Format("Config data comms field ID ({0}) not defined in setup ", cf.m_nFieldId));
                            }
                            break;

                        case ConfigFieldType.RomSwitch:
                            if (ar.IsWriting)
                            {
                                // The size is checked before writing. For example, if the setup
                                // expects 16 bytes and the array holds 12, this throws and the
                                // result is InternalSoftError.
                                if (m_aRomSwitches.Length == m_ScaleConfigSetup.m_nRomSwitchSize)
                                    ar.WriteBinValue(m_aRomSwitches);
                                else
                                    throw new Exception(string.Format("Actual ROM switch data size ({0}) does not match setup {1}", m_aRomSwitches.Length, m_ScaleConfigSetup.m_nRomSwitchSize));
                            }
                            else
                            {
                                m_aRomSwitches = ar.ReadBinValue(m_ScaleConfigSetup.m_nRomSwitchSize);
                            }
                            break;

                        case ConfigFieldType.PluFile:
                            if (ar.IsWriting)
                            {
                                if (m_aPluFile.Length == m_ScaleConfigSetup.m_nPluFileSize)
                                    ar.WriteBinValue(m_aPluFile);
                                else
                                    throw new Exception(string.Format("Actual PLU config file data size ({0}) does not match setup {1}", m_aPluFile.Length, m_ScaleConfigSetup.m_nPluFileSize));
                            }
                            else
                            {
                                // On read, exactly the size from the setup is taken, whatever the
                                // array held before.
                                m_aPluFile = ar.ReadBinValue(m_ScaleConfigSetup.m_nPluFileSize);
                            }
                            break;

                        case ConfigFieldType.Filler:
                            // Skips cf.m_nSize bytes, with zero as the pad value.
                            ar.SkipFiller(0, cf.m_nSize);                       //zero pad
                            break;

                        case ConfigFieldType.Cassette:
                            if (ar.IsReading)
                            {
                                // Reading discards any earlier cassettes, so the list ends up with
                                // exactly m_nNumCassettes entries.
                                m_aCassette = new SlpArrayList();
                            }
                            // Exactly m_nNumCassettes slots are always consumed. When writing and
                            // the list is shorter, each missing slot is padded.
                            for (int nCassetteIndex = 0; nCassetteIndex < m_ScaleConfigSetup.m_nNumCassettes; nCassetteIndex++)
                            {
                                SlpDataBlock db;
                                if (ar.IsReading)
                                {
                                    db = new SlpDataBlock();
                                    m_aCassette.Add(db);
                                }
                                else
                                {
                                    if (nCassetteIndex < m_aCassette.Count)
                                    {
                                        db = (SlpDataBlock) m_aCassette[nCassetteIndex];
                                    }
                                    else
                                    {
                                        db = null;
                                    }
                                }
                                if (db != null)
                                {
                                    // The start offset is recorded so the unused tail of the slot
                                    // can be worked out after its fields are processed.
                                    int nStartOffset = ar.m_nOffset;
                                    // Cassette fields are looked up in m_aCassetteFields, not the
                                    // general field list. An id missing there throws in the same
                                    // way as for general fields.
                                    foreach (ScaleConfigCommsField cassetteCommsField in m_ScaleConfigSetup.m_aCassetteCommsFields)
                                    {
                                        SlpField field2 = m_ScaleConfigSetup.m_aCassetteFields.GetSlpField(cassetteCommsField.m_nFieldId);
                                        if (field2 != null)
                                        {
                                            db.SerializeField(ar, field2.m_nId, field2);
                                        }
                                        else
                                        {
                                            throw new Exception(string.Format("Config cassette data comms field ID ({0}) not defined in setup ", cassetteCommsField.m_nFieldId));
                                        }
                                    }
                                // skip over unused area in cassette setup area
                                    ar.SkipFiller(0, m_ScaleConfigSetup.m_nCassetteDataSize - (ar.m_nOffset - nStartOffset));
                                }
                                else
                                {
                                    // Each slot occupies m_nCassetteDataSize bytes. If the fields
                                    // used 40 of 64 bytes, 24 more are skipped here. An empty slot
                                    // skips all 64.
                                    ar.SkipFiller(0, m_ScaleConfigSetup.m_nCassetteDataSize);       // skip over unused cassette config area
                                }

                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged, then reported as ScaleReceiveDataInvalid when reading or
                // InternalSoftError when writing. Fields converted before the failure keep their
                // new values.
                SlpApp.theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    nErr = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    nErr = SlpErrCode.InternalSoftError;
            }

            return nErr;
        }

        /// <summary>
        /// Only fields listed in the setup's cassette comms fields are stored. The method returns
        /// silently when the field isn't listed or no cassettes exist.
        /// </summary>
        public void UpdateCassetteData(SlpField field, int nValue)
        {
            // if the field is a cassette field - update the data
            bool bCassetteFieldValueChanged = false;
            foreach (Object cassetteField in m_ScaleConfigSetup.m_aCassetteCommsFields)
            {
                if (((ScaleConfigCommsField)cassetteField).m_nFieldId == field.m_nId)
                {
                    bCassetteFieldValueChanged = true;
                }
            }

            if ((bCassetteFieldValueChanged == false) || (m_aCassette.Count < 1))
            {
                return;
            }

            // Only the first cassette block is ever updated here.
            SlpDataBlock db = (SlpDataBlock) m_aCassette[0];        // SLP4100 Always fixed at 1

            db.SetValue(field.m_nId, nValue);
        }
        #endregion
    }
}
