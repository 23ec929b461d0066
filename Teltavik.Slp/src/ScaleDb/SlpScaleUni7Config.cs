/*
 * Holds one scale's configuration image in the Uni7 layout. It keeps a setup object that fixes
 * section sizes and the comms field order, a data block of general fields, and nine byte arrays
 * for key locks, PLU override, data distribution and preset reports. SlpSerialize stores and
 * restores the whole object in an application archive, and LoadFromFile and the file-name
 * constructor drive it from disk. ConvertFromScale and ConvertToScale wrap a caller's buffer in a
 * comms serializer and pass it to ConvertFormat. ConvertFormat walks the setup's comms field list
 * and moves each section between that buffer and the fields. m_ScaleConfigSetup must be set before
 * any conversion, and before writing to a scale the array lengths must match the setup's sizes.
 */
using System;
using System.IO;
using SlpApp = Teltavik.Slp.SlpApp;
using SlpArchive = Teltavik.Slp.Setup.SlpArchive;
using SlpErrCode = Teltavik.Slp.Setup.SlpErrCode;
using SlpScaleModel = Teltavik.Slp.Setup.SlpScaleModel;
using ISlpSetupItem = Teltavik.Slp.Setup.ISlpSetupItem;
using SlpField = Teltavik.Slp.Setup.SlpField;

namespace Teltavik.Slp.ScaleDb
{
	/// <summary>
	/// Carries the .NET Serializable attribute, but the record this class reads and writes itself
	/// is the archive layout defined in SlpSerialize.
	/// </summary>
	[Serializable]
	public class SlpScaleUni7Config : ISlpSetupItem
    {
        /// <summary>
        /// Leaves the setup reference, the arrays and the filler cache null; the loading path of
        /// SlpSerialize assigns them, and ConvertFormat creates the cache on demand.
        /// </summary>
        public SlpScaleUni7Config() { }
		/// <summary>
		/// Any non-OK status from LoadFromFile becomes one generic exception, so a missing file and
		/// a failed read look the same to the caller; only the failed-read case has already been
		/// written to the event log.
		/// </summary>
		public SlpScaleUni7Config(string sFileName)
		{
			SlpErrCode nResult = LoadFromFile(sFileName);
			if (nResult != SlpErrCode.OK)
			{
				throw new Exception("Error loading scale config from file");
			}
		}
		/// <summary>
		/// Each array is sized from the matching setup size and starts zero-filled, so the length
		/// checks on the write side of ConvertFormat pass until a load resizes them.
		/// </summary>
		public SlpScaleUni7Config(SlpSetupUni7ScaleConfig uni7ConfigSetup)
		{
			m_ScaleConfigSetup = uni7ConfigSetup;

			m_aDataDistributionData = new byte[m_ScaleConfigSetup.m_nDataDisDataSize];
			m_aDataDistributionMachine = new byte[m_ScaleConfigSetup.m_nDataDisMachineSize];
			m_aKeyLockDisplayKey = new byte[m_ScaleConfigSetup.m_nKeyLockDisplaySize];
			m_aKeyLockFuncKey = new byte[m_ScaleConfigSetup.m_nKeyLockFunctionSize];
			m_aKeyLockStrokeKey = new byte[m_ScaleConfigSetup.m_nKeyLockStrokeSize];
			m_aPluOverride = new byte[m_ScaleConfigSetup.m_nPluSize];
			m_aPresetReportCumu = new byte[m_ScaleConfigSetup.m_nPresetReportCumuSize];
			m_aPresetReportDaily = new byte[m_ScaleConfigSetup.m_nPresetReportDailySize];
			m_aPresetReportWeekly = new byte[m_ScaleConfigSetup.m_nPresetReportWeeklySize];

			// Scratch buffer that Filler fields hand to CopyFiller; it is not part of the archive
			// record, so SlpSerialize recreates it on load.
			m_aAllDataCache = new byte[8192];
        }
        /// <summary>
        /// Reports problems as a status rather than throwing. A missing file returns FileNotExist
        /// before anything is opened and nothing is logged; any exception during the read is logged
        /// through the application event log and mapped to SetupLoadError.
        /// </summary>
        public SlpErrCode LoadFromFile(string sFileName)
        {
            SlpErrCode nResult = SlpErrCode.OK;

            if (File.Exists(sFileName) == false)
            {
                return SlpErrCode.FileNotExist;
            }
            try
            {
                // The archive sits on a read-only file stream, so SlpSerialize below is expected
                // to take its loading branch and fill this object from the file.
                SlpArchive ar = new SlpArchive(new BinaryReader(new FileStream(sFileName, FileMode.Open, FileAccess.Read)));
                this.SlpSerialize(ar);
                ar.Close();
            }
            catch (System.Exception exception)
            {
                SlpApp.theApp.m_EventLog.LogException(exception);
                nResult = SlpErrCode.SetupLoadError;
            }
            return nResult;
        }

        /// <summary>
        /// A single method serves both directions. The record layout is the version stamp, the
        /// setup item, nine Int32 counts, nine runs of bytes, then m_Data. Both branches use the
        /// same count order and the byte loops are shared, so any reordering or new section must
        /// change both sides together, or older files will no longer read.
        /// </summary>
        public void SlpSerialize(SlpArchive ar)
        {
            ar.CheckVersion(100);

            ISlpSetupItem item;

            // SerializeSetupItem works on the interface by ref and may hand back a different
            // instance when loading, so the result is cast and stored back into the field.
            item = this.m_ScaleConfigSetup;
            ar.SerializeSetupItem(ref item);
            this.m_ScaleConfigSetup = (SlpSetupUni7ScaleConfig)item;


            // The counts start at zero. The loading branch fills them from the archive and the
            // saving branch fills them from the current array lengths.
            int nDataDistributionData = 0;
            int nDataDistributionMachine = 0;
            int nKeyLockDisplayKey = 0;
            int nKeyLockFuncKey = 0;
            int nKeyLockStrokeKey = 0;
            int nPluOverride = 0;
            int nPresetReportCumu = 0;
            int nPresetReportDaily = 0;
            int nPresetReportWeekly = 0;

            if (ar.IsLoading())
            {
                // The count order is function, stroke, display, PLU, daily, weekly, cumulative,
                // then data-distribution data and machine. This differs from the field declaration
                // order and must stay identical to the saving branch below.
                ar.SerializeInt32(ref nKeyLockFuncKey);
                ar.SerializeInt32(ref nKeyLockStrokeKey);
                ar.SerializeInt32(ref nKeyLockDisplayKey);
                ar.SerializeInt32(ref nPluOverride);
                ar.SerializeInt32(ref nPresetReportDaily);
                ar.SerializeInt32(ref nPresetReportWeekly);
                ar.SerializeInt32(ref nPresetReportCumu);

                ar.SerializeInt32(ref nDataDistributionData);
                ar.SerializeInt32(ref nDataDistributionMachine);

                // Arrays are resized to the counts stored in the file, not to the setup sizes. If
                // a stored count differs from the setup, the write side of ConvertFormat will
                // throw for that section later.
                this.m_aDataDistributionData = new byte[nDataDistributionData];
                this.m_aDataDistributionMachine = new byte[nDataDistributionMachine];
                this.m_aKeyLockDisplayKey = new byte[nKeyLockDisplayKey];
                this.m_aKeyLockFuncKey = new byte[nKeyLockFuncKey];
                this.m_aKeyLockStrokeKey = new byte[nKeyLockStrokeKey];
                this.m_aPluOverride = new byte[nPluOverride];
                this.m_aPresetReportCumu = new byte[nPresetReportCumu];
                this.m_aPresetReportDaily = new byte[nPresetReportDaily];
                this.m_aPresetReportWeekly = new byte[nPresetReportWeekly];

                // The cache is not stored in the record, so a loaded object gets a fresh one here.
                m_aAllDataCache = new byte[8192];

            }
            else
            {
                // Reads the lengths of the current arrays, so every array must be non-null before
                // saving; an object built with the parameterless constructor has to be loaded
                // first.
                nDataDistributionData = this.m_aDataDistributionData.Length;
                nDataDistributionMachine = this.m_aDataDistributionMachine.Length;
                nKeyLockDisplayKey = this.m_aKeyLockDisplayKey.Length;
                nKeyLockFuncKey = this.m_aKeyLockFuncKey.Length;
                nKeyLockStrokeKey = this.m_aKeyLockStrokeKey.Length;
                nPluOverride = this.m_aPluOverride.Length;
                nPresetReportCumu = this.m_aPresetReportCumu.Length;
                nPresetReportDaily = this.m_aPresetReportDaily.Length;
                nPresetReportWeekly = this.m_aPresetReportWeekly.Length;

                ar.SerializeInt32(ref nKeyLockFuncKey);
                ar.SerializeInt32(ref nKeyLockStrokeKey);
                ar.SerializeInt32(ref nKeyLockDisplayKey);
                ar.SerializeInt32(ref nPluOverride);
                ar.SerializeInt32(ref nPresetReportDaily);
                ar.SerializeInt32(ref nPresetReportWeekly);
                ar.SerializeInt32(ref nPresetReportCumu);

                ar.SerializeInt32(ref nDataDistributionData);
                ar.SerializeInt32(ref nDataDistributionMachine);
            }

            // In both directions each loop bound equals the array length set above, so indexes
            // stay in range. For example, a function-key count of 3 gives three SerializeByte
            // calls for indices 0 to 2 before the stroke-key bytes begin.
            for (int nFunctionKey = 0; nFunctionKey < nKeyLockFuncKey; ++nFunctionKey)
            {
                ar.SerializeByte(ref this.m_aKeyLockFuncKey[nFunctionKey]);
            }
            for (int nStrokeKey = 0; nStrokeKey < nKeyLockStrokeKey; ++nStrokeKey)
            {
                ar.SerializeByte(ref this.m_aKeyLockStrokeKey[nStrokeKey]);
            }
            for (int nDisplayKey = 0; nDisplayKey < nKeyLockDisplayKey; ++nDisplayKey)
            {
                ar.SerializeByte(ref this.m_aKeyLockDisplayKey[nDisplayKey]);
            }
            for (int nPlu = 0; nPlu < nPluOverride; ++nPlu)
            {
                ar.SerializeByte(ref this.m_aPluOverride[nPlu]);
            }
            for (int nReportDaily = 0; nReportDaily < nPresetReportDaily; ++nReportDaily)
            {
                ar.SerializeByte(ref this.m_aPresetReportDaily[nReportDaily]);
            }
            for (int nReportWeekly = 0; nReportWeekly < nPresetReportWeekly; ++nReportWeekly)
            {
                ar.SerializeByte(ref this.m_aPresetReportWeekly[nReportWeekly]);
            }
            for (int nReportCumu = 0; nReportCumu < nPresetReportCumu; ++nReportCumu)
            {
                ar.SerializeByte(ref this.m_aPresetReportCumu[nReportCumu]);
            }

            // The two data-distribution sections come last among the byte runs, matching their
            // place at the end of the counts.
            for (int nDataDistributionDataIndex = 0; nDataDistributionDataIndex < nDataDistributionData; ++nDataDistributionDataIndex)
            {
                ar.SerializeByte(ref this.m_aDataDistributionData[nDataDistributionDataIndex]);
            }
            for (int nDataDistributionMachineIndex = 0; nDataDistributionMachineIndex < nDataDistributionMachine; ++nDataDistributionMachineIndex)
            {
                ar.SerializeByte(ref this.m_aDataDistributionMachine[nDataDistributionMachineIndex]);
            }

            // The general-field data block is the final part of the record and handles its own
            // format.
            this.m_Data.SlpSerialize(ar);
        }

        /// <summary>
        /// Wraps the caller's buffer and size in a comms serializer. It passes true where the
        /// ConvertToScale overloads pass false, which sets the direction that ConvertFormat later
        /// reads from ar.IsWriting. Exceptions from ConvertFormat are not caught here.
        /// </summary>
        public SlpErrCode ConvertFromScale(byte[] aScaleData,
                                           int nDataSize,
                                           SlpScale scale)
        {
            Utils.SlpCommsSerialize ar = new Teltavik.Slp.Utils.SlpCommsSerialize(aScaleData,
                                                                                 nDataSize,
                                                                                 true,
                                                                                 scale,
                                                                                 null,
                                                                                 SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            return ConvertFormat(ar);
        }
        /// <summary>
        /// Builds a temporary Slp4000Scale from the model's definition and the global comms log
        /// limit, then delegates to the overload that takes a scale.
        /// </summary>
        public SlpErrCode ConvertFromScale(byte[] aScaleData,
                                           int nDataSize,
                                           SlpScaleModel nModel)
        {
            Slp4000Scale scale = new Slp4000Scale(new Setup.Slp4000ScaleDef(nModel),
                                                  "",
                                                  SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
            return ConvertFromScale(aScaleData, nDataSize, (SlpScale)scale);
        }
        /// <summary>
        /// Same wrapping as ConvertFromScale but with the opposite direction flag. The caller only
        /// receives a status; the overload with an out parameter also exposes the serializer after
        /// the write.
        /// </summary>
        public SlpErrCode ConvertToScale(byte[] aScaleData,
                                         int nDataSize,
                                         SlpScale scale)
        {
            Utils.SlpCommsSerialize ar = new Teltavik.Slp.Utils.SlpCommsSerialize(aScaleData,
                                                                                 nDataSize,
                                                                                 false,
                                                                                 scale,
                                                                                 null,
                                                                                 SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            return ConvertFormat(ar);
        }
        /// <summary>
        /// commsSerialize is assigned only after ConvertFormat returns, so if a field check throws,
        /// the exception propagates and the caller gets no serializer.
        /// </summary>
        public SlpErrCode ConvertToScale(byte[] aScaleData,
                                         int nDataSize,
                                         SlpScaleModel nModel,
                                         out Utils.SlpCommsSerialize commsSerialize)
        {
            Slp4000Scale scale = new Slp4000Scale(new Setup.Slp4000ScaleDef(nModel),
                                                  "",
                                                  SlpApp.theApp.theSetup.m_GeneralSettings.m_nMaxCommsLogSize);
            Utils.SlpCommsSerialize ar = new Teltavik.Slp.Utils.SlpCommsSerialize(aScaleData,
                                                                                 nDataSize,
                                                                                 false,
                                                                                 scale,
                                                                                 null,
                                                                                 SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
            SlpErrCode nResult = ConvertFormat(ar);
            commsSerialize = ar;

            return nResult;
        }

        /// <summary>
        /// Works in both directions. The order of sections in the comms buffer is the order of
        /// m_aConfigCommsFields, which is independent of the archive order used by SlpSerialize. A
        /// field type not handled below sets SetupSaveError, but the loop still processes the
        /// remaining fields. An undefined general field id or a section length mismatch throws
        /// instead, after earlier fields in the list have already been processed.
        /// </summary>
        public SlpErrCode ConvertFormat(Utils.SlpCommsSerialize ar)
        {
            SlpErrCode nResult = SlpErrCode.OK;

            // loop thru fields
            foreach (ScaleConfigUni7CommsField Uni7CommsField in m_ScaleConfigSetup.m_aConfigCommsFields)
            {
                switch (Uni7CommsField.m_nFieldType)
                {
                    case ConfigUni7FieldType.General:
                        // General fields are looked up by the comms field's id among the setup's
                        // general fields, and m_Data performs the conversion using the found
                        // field's definition.
                        SlpField slpField = m_ScaleConfigSetup.m_aGeneralFields.GetSlpField(Uni7CommsField.m_nFieldId);
                        if (slpField != null)
                        {
                            m_Data.SerializeFieldUni7(ar, slpField.m_nId, slpField);
                        }
                        else
                        {
                            throw new Exception(string.Format("Config data comms field ID ({0}) not defined in setup ", Uni7CommsField.m_nFieldId));
                        }
                        break;

                    case ConfigUni7FieldType.KeyLock_DisplayKey:
                        // On write, the section goes out through WriteBinAsciiValue only when the
                        // array length equals the setup size; otherwise the whole conversion stops
                        // with an exception.
                        if (ar.IsWriting)
                        {
                            if (m_aKeyLockDisplayKey.Length == m_ScaleConfigSetup.m_nKeyLockDisplaySize)
                            {
                                ar.WriteBinAsciiValue(m_aKeyLockDisplayKey);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual KeyLockDisplay config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nKeyLockDisplaySize, m_aKeyLockDisplayKey.Length));
                            }
                        }
                        else
                        {
                            // The allocation is replaced by the block ReadBinValue returns, which
                            // has the setup's size. The loop runs to the array's current length,
                            // and idx is passed by ref so successive width-1 Ascii2Num calls move
                            // through the block. For example, with a setup size of 16 and an array
                            // length of 16, 16 bytes are read and 16 entries filled. The read side
                            // compares no sizes.
                            byte[] aData = new byte[m_aKeyLockDisplayKey.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nKeyLockDisplaySize);
                            for (int n = 0; n < m_aKeyLockDisplayKey.Length; n++)
                            {
                                m_aKeyLockDisplayKey[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.KeyLock_FunctionKey:
                        // Same write check and read conversion as the display keys, using the
                        // function-key setup size.
                        if (ar.IsWriting)
                        {
                            if (m_aKeyLockFuncKey.Length == m_ScaleConfigSetup.m_nKeyLockFunctionSize)
                            {
                                ar.WriteBinAsciiValue(m_aKeyLockFuncKey);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual KeyLockFunction config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nKeyLockFunctionSize, m_aKeyLockFuncKey.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aKeyLockFuncKey.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nKeyLockFunctionSize);
                            for (int n = 0; n < m_aKeyLockFuncKey.Length; n++)
                            {
                                m_aKeyLockFuncKey[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.KeyLock_StrokeKey:
                        // Same pattern as the display keys, using the stroke-key setup size.
                        if (ar.IsWriting)
                        {
                            if (m_aKeyLockStrokeKey.Length == m_ScaleConfigSetup.m_nKeyLockStrokeSize)
                            {
                                ar.WriteBinAsciiValue(m_aKeyLockStrokeKey);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual KeyLock_StrokeKey config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nKeyLockStrokeSize, m_aKeyLockStrokeKey.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aKeyLockStrokeKey.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nKeyLockStrokeSize);
                            for (int n = 0; n < m_aKeyLockStrokeKey.Length; n++)
                            {
                                m_aKeyLockStrokeKey[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.PluOverwrite:
                        // Same pattern as the display keys, sized by the setup's PLU size.
                        if (ar.IsWriting)
                        {
                            if (m_aPluOverride.Length == m_ScaleConfigSetup.m_nPluSize)
                            {
                                ar.WriteBinAsciiValue(m_aPluOverride);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual PluOverwrite config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nPluSize, m_aPluOverride.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aPluOverride.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nPluSize);
                            for (int n = 0; n < m_aPluOverride.Length; n++)
                            {
                                m_aPluOverride[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.DataDist_Data:
                        // Same pattern as the display keys, sized by the setup's data-distribution
                        // data size.
                        if (ar.IsWriting)
                        {
                            if (m_aDataDistributionData.Length == m_ScaleConfigSetup.m_nDataDisDataSize)
                            {
                                ar.WriteBinAsciiValue(m_aDataDistributionData);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual DataDistribution config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nDataDisDataSize, m_aDataDistributionData.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aDataDistributionData.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nDataDisDataSize);
                            for (int n = 0; n < m_aDataDistributionData.Length; n++)
                            {
                                m_aDataDistributionData[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.DataDist_Machine:
                        // Unlike the other sections, this one is moved as raw bytes without ASCII
                        // conversion or a length check. On read the array is replaced by what
                        // ReadBinValue(256) returns, so its length afterwards does not follow
                        // m_nDataDisMachineSize, and SlpSerialize will store that new length.
                        if (ar.IsWriting)
                        {
                            ar.WriteBinValue(m_aDataDistributionMachine);
                        }
                        else
                        {
                            m_aDataDistributionMachine = ar.ReadBinValue(256);
                        }
                        break;
                    case ConfigUni7FieldType.PresetReport_Cumulative:
                        // Same pattern as the display keys, sized by the setup's cumulative-report
                        // size.
                        if (ar.IsWriting)
                        {
                            if (m_aPresetReportCumu.Length == m_ScaleConfigSetup.m_nPresetReportCumuSize)
                            {
                                ar.WriteBinAsciiValue(m_aPresetReportCumu);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual PresetReportCumulative config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nPresetReportCumuSize, m_aPresetReportCumu.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aPresetReportCumu.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nPresetReportCumuSize);
                            for (int n = 0; n < m_aPresetReportCumu.Length; n++)
                            {
                                m_aPresetReportCumu[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.PresetReport_Daily:
                        // Same pattern as the display keys, sized by the setup's daily-report
                        // size.
                        if (ar.IsWriting)
                        {
                            if (m_aPresetReportDaily.Length == m_ScaleConfigSetup.m_nPresetReportDailySize)
                            {
                                ar.WriteBinAsciiValue(m_aPresetReportDaily);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual PresetReportDaily config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nPresetReportDailySize, m_aPresetReportDaily.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aPresetReportDaily.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nPresetReportDailySize);
                            for (int n = 0; n < m_aPresetReportDaily.Length; n++)
                            {
                                m_aPresetReportDaily[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.PresetReport_Weekly:
                        // Same pattern as the display keys, sized by the setup's weekly-report
                        // size.
                        if (ar.IsWriting)
                        {
                            if (m_aPresetReportWeekly.Length == m_ScaleConfigSetup.m_nPresetReportWeeklySize)
                            {
                                ar.WriteBinAsciiValue(m_aPresetReportWeekly);
                            }
                            else
                            {
                                throw new Exception(string.Format("Actual PresetReportWeekly config file data size ({0}) does not match setup {1}", m_ScaleConfigSetup.m_nPresetReportWeeklySize, m_aPresetReportWeekly.Length));
                            }
                        }
                        else
                        {
                            byte[] aData = new byte[m_aPresetReportWeekly.Length];
                            int idx = 0;
                            aData = ar.ReadBinValue(m_ScaleConfigSetup.m_nPresetReportWeeklySize);
                            for (int n = 0; n < m_aPresetReportWeekly.Length; n++)
                            {
                                m_aPresetReportWeekly[n] = (byte)Utils.SlpConvert.Ascii2Num(System.Text.Encoding.Default, aData, ref idx, 1);
                            }
                        }
                        break;
                    case ConfigUni7FieldType.Filler:
                        // Creates the cache when this object was made with the parameterless
                        // constructor and never loaded. The cache goes by ref, so CopyFiller may
                        // replace it, and the field's m_nSize sets how much filler is handled.
                        if (m_aAllDataCache == null)
                        {
                            m_aAllDataCache = new byte[8192];
                        }
                        ar.CopyFiller(ref m_aAllDataCache, Uni7CommsField.m_nSize);
                        break;
                    default:
                        // Only records the status and keeps going, so the return value shows that
                        // at least one field type was not handled, not which one.
                        nResult = SlpErrCode.SetupSaveError;
                        break;
                }
            }

            return nResult;
        }

        /// <summary>
        /// Supplies the section sizes and the comms field list that ConvertFormat follows. It is
        /// serialized first in the archive record.
        /// </summary>
        public SlpSetupUni7ScaleConfig m_ScaleConfigSetup;
        /// <summary>
        /// Holds the general field values that ConvertFormat converts field by field and that
        /// SlpSerialize stores after the byte sections.
        /// </summary>
        public SlpDataBlock m_Data = new SlpDataBlock();
        public SlpDataBlock m_Machine = new SlpDataBlock();

        /// <summary>
        /// Each section array gets its length from the setup in the constructor or from the stored
        /// count on load. Apart from the data-distribution machine section, a write to a scale
        /// requires that length to equal the matching setup size.
        /// </summary>
        public byte[] m_aKeyLockDisplayKey;
        public byte[] m_aKeyLockFuncKey;
        public byte[] m_aKeyLockStrokeKey;
        public byte[] m_aPluOverride;
        public byte[] m_aDataDistributionData;
        public byte[] m_aDataDistributionMachine;
        public byte[] m_aPresetReportCumu;
        public byte[] m_aPresetReportDaily;
        public byte[] m_aPresetReportWeekly;

        /// <summary>
        /// Private scratch buffer for Filler fields. It is not saved in the archive record.
        /// </summary>
        private byte[] m_aAllDataCache;
    }
}
