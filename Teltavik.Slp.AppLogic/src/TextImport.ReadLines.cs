/*
 * Reads delimited import text line by line, splitting each line into fields by the configured
 * import field list and filling parallel lists of data records and operations, plus price zones,
 * zone flags or price masters when those columns appear. Command fields change the operation for
 * the current line, price zone, flag and master fields are parsed as integers, and EMZ price
 * fields are gathered into per-table rows. When both zone and flag lists exist, each record is
 * placed through PrioritySortInsert rather than appended. The first bad line stops the read with
 * TextFormatError and a TextImportException holding its line number and text. GetScaleList
 * separately splits enabled scales into two id lists by model.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    public partial class TextImport
    {
        /// <summary>
        /// aRecords and aOps must be non-null because Add is called on them. The price zone, flag
        /// and master lists may be null: each is created only when its column is met, and whether
        /// it is null picks the storage path below. The EMZ dictionary is always replaced.
        /// </summary>
        protected SlpErrCode ReadImportLines(StreamReader streamReader, ref ArrayList aRecords, ref ArrayList aPriceZones, ref ArrayList aPriceZoneFlags, ref ArrayList aPriceMasters,
            ref Dictionary<SlpDataTableId, ArrayList> dicRecordsForEmzPriceList, ref ArrayList aOps, out TextImportException e)
        {
            SlpErrCode slpErr = SlpErrCode.OK;	// returned error code
            char[] cCurrentImportLine;
            ArrayList aStartIdxs;
            ArrayList aLengths;
            ImportField impField;

            int nLn = 0;
            e = null;
            string sLine, sVal;
            DataOpType tiOpType;
            ArrayList aCurRecord = null;

            // Any dictionary passed in is discarded and rebuilt with one empty list per EMZ table.
            dicRecordsForEmzPriceList = new Dictionary<SlpDataTableId, ArrayList>();
            dicRecordsForEmzPriceList.Add(SlpDataTableId.T0608_PrcZneEmzPlu1, new ArrayList());
            dicRecordsForEmzPriceList.Add(SlpDataTableId.T17704_PrcMstPrcChgEMZ, new ArrayList());
            dicRecordsForEmzPriceList.Add(SlpDataTableId.T17710_LabPrcChgEMZ, new ArrayList());
            dicRecordsForEmzPriceList.Add(SlpDataTableId.T30157_PrcZneHotKey, new ArrayList());

            if (m_ImportSettings.m_bColumnTitles) nLn = 1;
            sLine = GetFirstLine(streamReader);
            nLn++;
            // Command columns decrement m_nLabelWidthIdx while a line is parsed, so the configured
            // index is saved here and restored at the start of every line.
            int nLabelFileIdx = m_nLabelWidthIdx;

            while (sLine != null)
            {
                m_nLabelWidthIdx = nLabelFileIdx;
                int nPriceZoneColumn = 0;
                int nPriceZone = 0;
                int nPriceZoneFlag = 0;
                int nPriceMaster = 0;
                // These per-line rows collect EMZ price values, one row per EMZ table, and are
                // copied into the outgoing dictionary only when the line completes.
                Dictionary<SlpDataTableId, ArrayList> dicPriceListRows = new Dictionary<SlpDataTableId, ArrayList>();
                dicPriceListRows.Add(SlpDataTableId.T0608_PrcZneEmzPlu1, new ArrayList());
                dicPriceListRows.Add(SlpDataTableId.T17704_PrcMstPrcChgEMZ, new ArrayList());
                dicPriceListRows.Add(SlpDataTableId.T17710_LabPrcChgEMZ, new ArrayList());
                dicPriceListRows.Add(SlpDataTableId.T30157_PrcZneHotKey, new ArrayList());

                try
                {
                    cCurrentImportLine = sLine.ToCharArray();

                    // ParseLine yields the start index and length of each field. A line that fails
                    // to parse ends the whole import.
                    if (!ParseLine(cCurrentImportLine, out aStartIdxs, out aLengths))
                    {
                        slpErr = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(slpErr), nLn, sLine);
                        return slpErr;
                    }

                    // The configured operation holds unless a command field on this line overrides
                    // it.
                    tiOpType = m_ImportSettings.m_TextImportOpType;
                    ArrayList aDataValues = new ArrayList();

                    // Stops at whichever is shorter, the parsed fields or the import fields.
                    // GetStringValue takes ii by ref and may advance it past more than one column.
                    for (int ii = 0; ii < aStartIdxs.Count && ii < m_aImpFields.Count; ii++)
                    {
                        bool bOk = false;
                        impField = (ImportField)m_aImpFields[ii];

                        if ((impField != null) && impField.m_bIsCommand)
                        {	// field is a command, e.g. ~A -> Add
                            sVal = GetStringValue(ref ii, cCurrentImportLine, aStartIdxs, aLengths, null);
                            tiOpType = GetOperation(sVal, tiOpType);

                            // adjust label width field (if present)
                            if (m_nLabelWidthIdx >= 0)
                                if (m_nLabelWidthIdx > ii) m_nLabelWidthIdx--;
                        }
                        else if (impField != null)
                        {
                            sVal = GetStringValue(ref ii, cCurrentImportLine, aStartIdxs, aLengths, aDataValues);

                            // A leading quote makes the first and last characters drop, so "abc"
                            // becomes abc.
                            if (sVal.StartsWith("\"")) sVal = sVal.Substring(1, sVal.Length - 2);

                            // In this format a doubled quote collapses to one, so a""b becomes
                            // a"b; otherwise any remaining single quotes are removed.
                            if (m_ImportSettings.m_TextFormat == TextFormat.CsvWordPad)
                            {
                                if (sVal.Contains("\"\""))
                                {
                                    sVal = sVal.Replace("\"\"", "\"");
                                }
                                else if (sVal.Contains("\""))
                                {
                                    sVal = sVal.Replace("\"", "");
                                }
                            }

                            // if layout no. in data and setting 'use setup default' -> use setup default label format
                            if (SlpUtils.GetSetting(SlpSettingId.MLT_IS_CONFIGURABLE)
                                && SlpUtils.GetSetting(SlpSettingId.MLT_AV_LABEL_FORMAT)
                                && m_nImportData == SlpDataTableId.PLU
                                && impField.m_DbField != null
                                && impField.m_DbField.m_nFieldId == SlpFieldId.F0608_LabLayNo)
                            {
                                sVal = m_SlpClient.m_DbDef.m_nLabelFormatNo.ToString();
                            }

                            if (impField.IsDataField)
                            {
                                AddToRecordValues(impField, sVal, ref aDataValues);

                                if (m_nImportData == SlpDataTableId.PLU)
                                {
                                    // The column index of the PLU number is kept for
                                    // PrioritySortInsert and as the index into aDataValues for the
                                    // EMZ row key.
                                    if (impField.m_DbField.m_nFieldId == SlpFieldId.F0608_PluNo) nPriceZoneColumn = ii;
                                }
                            }
                            else if (impField.m_bIsPriceZone)
                            {
                                // A value that is not an integer aborts the import with
                                // TextFormatError.
                                int n = SlpConvert.String2Int(sVal, 0, out bOk);

                                if (bOk)
                                {
                                    nPriceZone = n;
                                }
                                else
                                {
                                    slpErr = SlpErrCode.TextFormatError;
                                    e = new TextImportException(SlpUtils.GetErrorMessage(slpErr), nLn, sLine);
                                    return slpErr;
                                }

                                // Once created, this list stays non-null for all later lines and
                                // switches how records are stored below.
                                if (aPriceZones == null) aPriceZones = new ArrayList();
                            }
                            else if (impField.m_bIsPriceZoneFlag)
                            {
                                int n = SlpConvert.String2Int(sVal, 0, out bOk);

                                if (bOk)
                                {
                                    nPriceZoneFlag = n;
                                }
                                else
                                {
                                    slpErr = SlpErrCode.TextFormatError;
                                    e = new TextImportException(SlpUtils.GetErrorMessage(slpErr), nLn, sLine);
                                    return slpErr;
                                }

                                if (aPriceZoneFlags == null) aPriceZoneFlags = new ArrayList();
                            }
                            else if (impField.m_bIsPriceMaster)
                            {
                                int n = SlpConvert.String2Int(sVal, 0, out bOk);

                                if (bOk)
                                {
                                    nPriceMaster = n;
                                }
                                else
                                {
                                    slpErr = SlpErrCode.TextFormatError;
                                    e = new TextImportException(SlpUtils.GetErrorMessage(slpErr), nLn, sLine);
                                    return slpErr;
                                }

                                if (aPriceMasters == null) aPriceMasters = new ArrayList();
                            }
                            else if (impField.m_bIsEmzPriceField)
                            {
                                // RAW EMZ IMPORT                               
                                aCurRecord = dicPriceListRows[(SlpDataTableId)impField.m_Table.m_nTableIdx];

                                // The value is appended to the row of the table that owns this
                                // field, the table index being cast to SlpDataTableId.
                                AddToRecordValues(impField, sVal, ref aCurRecord);
                            }
                        }
                    }

                    // With both zone and flag lists present, PrioritySortInsert places the record,
                    // its operation, zone and flag together.
                    if (aPriceZones != null && aPriceZoneFlags != null)
                    {
                        PrioritySortInsert(nPriceZoneColumn, aDataValues, tiOpType, nPriceZone, nPriceZoneFlag,
                            aRecords, aOps, aPriceZones, aPriceZoneFlags);
                    }
                    else
                    {
                        aRecords.Add(aDataValues);
                        aOps.Add(tiOpType);

                        // Price zones take precedence, so a price master value is added only when
                        // no zone list exists.
                        if (aPriceZones != null) { aPriceZones.Add(nPriceZone); }
                        else if (aPriceMasters != null) { aPriceMasters.Add(nPriceMaster); }
                    }

                    // EMZ rows are collected only when EMZ fields are imported and neither price
                    // zones nor price masters are.
                    if (m_bIncludeEmzPriceField
                        && !m_ImportSettings.m_bIncludePriceZone
                        && !m_ImportSettings.m_bIncludePriceMaster)
                    {
                        SlpDataTableId tableId = SlpDataTableId.none;

                        // Relies on the four EMZ table ids being consecutive integers from
                        // T0608_PrcZneEmzPlu1 to T30157_PrcZneHotKey. Each row gets the PLU value
                        // inserted at position 0 as its key before being stored.
                        for (int i = (int)SlpDataTableId.T0608_PrcZneEmzPlu1; i <= (int)SlpDataTableId.T30157_PrcZneHotKey; i++)
                        {
                            tableId = (SlpDataTableId)i;
                            dicPriceListRows[tableId].Insert(0, aDataValues[nPriceZoneColumn]);
                            dicRecordsForEmzPriceList[tableId].Add(dicPriceListRows[tableId]);
                        }
                    }

                    // The next line is read only after this one succeeded, so the catch below
                    // reports the line that failed.
                    sLine = streamReader.ReadLine();
                    nLn++;
                }
                catch (Exception ex)
                {
                    // Any exception while handling a line is wrapped with the inner exception, the
                    // line number and the line text.
                    e = new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.TextFormatError), ex, nLn, sLine);
                    return SlpErrCode.TextFormatError;
                }
            }

            // Reached only at end of stream, and then slpErr is still OK, because every error path
            // returns early.
            return slpErr;
        }

        /// <summary>
        /// Clears both lists and refills them with ids of enabled scales only; the five models
        /// named below go to m_aNet4ScaleList and every other model to m_aOtherScaleList.
        /// </summary>
        private void GetScaleList()
        {
            m_aNet4ScaleList.Clear();
            m_aOtherScaleList.Clear();

            for (int i = 0; i < SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs.Count; i++)
            {
                SlpScaleDef scale = (SlpScaleDef)SlpApp.theApp.theSetup.m_ScaleSettings.m_aScaleDefs[i];

                if (scale.m_bIsEnabled)
                {
                    if ((scale.m_nModel == SlpScaleModel.iXL) || (scale.m_nModel == SlpScaleModel.UDC4k) || (scale.m_nModel == SlpScaleModel.LABEL_APPLICATOR) || (scale.m_nModel == SlpScaleModel.SLA) || (scale.m_nModel == SlpScaleModel.DataOut))
                    {
                        m_aNet4ScaleList.Add(scale.m_nId);
                    }
                    else
                    {
                        m_aOtherScaleList.Add(scale.m_nId);
                    }
                }
            }
        }
    }
}
