/*
 * Converts a PLU row and its WPL child rows to and from the WPL5000 scale record. The record is a
 * flat sequence of values, and one routine handles both directions, chosen by ar.IsReading or
 * ar.IsWriting. SerializeScaleDataWpl5000 walks the PLU fields with price-zone values, then the
 * main delivery-truck block and three more, the description, the main price-master record and
 * fourteen further price-master slots. Each branch must consume the same number of values, using
 * skips or fixed defaults, so later positions stay aligned. The setup's m_nWPLMode and record
 * counts decide which blocks carry real data, and date flags are derived from rows before writing
 * and stored back after reading.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.Serialization;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    public partial class PluTable : SlpDbTable
    {

        #region WPL5000
        /// <summary>
        /// Handles one 11-value delivery-truck block, so SerializeDeliveryDefault(ar, 11) can stand
        /// in for it. The caller passes true with the PLU table and row itself, and false with a
        /// delivery-truck child table and its row; bFirst goes on to the date-flag helpers.
        /// </summary>
        private void SerializeDeliveryTruck(SlpCommsSerialize ar, SlpDbServerTable deliveryTruckTable, DataRow row, bool bFirst)
        {
            SlpDbTable deliveryTruckDbTable = deliveryTruckTable.m_clientTable;

            // Flags start at 0, so on reading any flag without a slot here reaches
            // SetWPL5000DateFlags as 0. byteDayMAddST and byteYear never have a slot in this
            // block.
            int byteDate = 0, byteDayMInST = 0, byteDayMAddST = 0, byteDateMInST = 0, byteDateMAddST = 0, byteDayOAddST = 0, byteYear = 0, byteDayOInST = 0, byteDateOInST = 0;

            // Flags are computed from the row only when writing; when reading they come from the
            // received values below.
            if (ar.IsWriting)
                GetWPL5000DeliveryDateFlags(row, bFirst, out byteDate, out byteDayMInST, out byteDateMInST, out byteDayMAddST, out byteDateMAddST, out byteYear, out byteDayOInST, out byteDateOInST, out byteDayOAddST);

            // The return value is kept so that after a read each variable holds the received flag.
            byteDate = SerializeEmzValueDirect(ar, byteDate);
            byteDayMInST = SerializeEmzValueDirect(ar, byteDayMInST);
            byteDateMInST = SerializeEmzValueDirect(ar, byteDateMInST);

            deliveryTruckDbTable.SerializeEmzValue(ar, row, 46);


            if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 2)
            {
              // Mode 2 leaves the remaining seven positions empty. That is the same width as the
              // else branch (four flags, column 45 and two skipped slots), so the block stays 11
              // values long.
              SkipEmzValue(ar, 7);
            }
            else
            {
                byteDayOInST = SerializeEmzValueDirect(ar, byteDayOInST);
                byteDateMAddST = SerializeEmzValueDirect(ar, byteDateMAddST);
                SkipEmzValue(ar, 1);
                byteDateOInST = SerializeEmzValueDirect(ar, byteDateOInST);

                deliveryTruckDbTable.SerializeEmzValue(ar, row, 45);
                SkipEmzValue(ar, 1);
                byteDayOAddST = SerializeEmzValueDirect(ar, byteDayOAddST);
            }

            // The received flags are written back into the row. In mode 2 only the first three
            // were received, and the rest stay 0.
            if (ar.IsReading)
                SetWPL5000DateFlags(row, null, 0, byteDate, byteDayMInST, byteDateMInST, byteDayMAddST, byteDateMAddST, byteYear, byteDayOInST, byteDateOInST, byteDayOAddST, bFirst);
        }

        /// <summary>
        /// Handles one 60-value price-master record; callers skip 60 values in place of an unused
        /// record, so every branch here must keep that total. With isFirst the caller passes the
        /// PLU table and PLU row; otherwise a price-master child table and its row, and first-only
        /// fields become empty slots.
        /// </summary>
        private void SerializePriceMasterWpl5000(SlpCommsSerialize ar, SlpDbServerTable wplPriceTable, DataRow row, bool isFirst)
        {
            SlpDbTable wplPriceDbTable = wplPriceTable.m_clientTable;

            wplPriceDbTable.SerializeEmzValue(ar, row, 2);
            int nPluFrameType = 0;
            // Frame type comes from column 2 for the first record and from column 1 for the
            // others. When reading the first record, column 2 was just filled from the received
            // data, so its new value decides the layout below.
            if (isFirst)
                nPluFrameType = GetNumericValue(row, 2);
            else
                nPluFrameType = GetNumericValue(row, 1);
            // Both directions use the same two slots. Frame type 0 puts column 62 first and leaves
            // the second slot empty, and any other type swaps them. Reading skips through the
            // price table, writing through this table.
            if (ar.IsReading)
            {
                if (nPluFrameType == 0)
                {
                    wplPriceDbTable.SerializeEmzValue(ar, row, 62);	// Unit Price & Weight Shaking
                    wplPriceDbTable.SkipEmzValue(ar, 1);
                }
                else
                {
                    wplPriceDbTable.SkipEmzValue(ar, 1);
                    wplPriceDbTable.SerializeEmzValue(ar, row, 62);	// Unit Price & Weight Shaking
                }
            }
            else
            {
                if (nPluFrameType == 0)
                {
                    wplPriceDbTable.SerializeEmzValue(ar, row, 62);	// Unit Price & Weight Shaking
                    SkipEmzValue(ar, 1);
                }
                else
                {
                    SkipEmzValue(ar, 1);
                    wplPriceDbTable.SerializeEmzValue(ar, row, 62);	// Unit Price & Weight Shaking
                }
            }

            wplPriceDbTable.SerializeEmzValue(ar, row, 3);
            wplPriceDbTable.SerializeEmzValue(ar, row, 66);
            wplPriceDbTable.SerializeEmzStringValue(ar, row, 42, 5);
            wplPriceDbTable.SkipEmzValue(ar, 1);
            wplPriceDbTable.SerializeEmzValue(ar, row, 17);
            // Tare columns go through the AC4000 tare routine when the client table is a PluTable,
            // and through WplPriceMasterTable.SerializeTareField otherwise. Any other table type
            // would fail the cast.
            if (wplPriceTable.m_clientTable is PluTable)
            {
              SerializeAc4000Tare(ar, row, null, 64, 0);     // Unit Price & Weight Shaking
              SerializeAc4000Tare(ar, row, null, 69, 0);     // Unit Price & Weight Shaking
              SerializeAc4000Tare(ar, row, null, 70, 0);     // Unit Price & Weight Shaking
            }
            else
            {
              ((WplPriceMasterTable)wplPriceDbTable).SerializeTareField(ar, row, 64);       // Unit Price & Weight Shaking
              ((WplPriceMasterTable)wplPriceDbTable).SerializeTareField(ar, row, 69);       // Unit Price & Weight Shaking
              ((WplPriceMasterTable)wplPriceDbTable).SerializeTareField(ar, row, 70);       // Unit Price & Weight Shaking
            }
            // Only the first record carries the column 43 tare; the others keep its slot empty.
            if (isFirst)
            {
              if (wplPriceTable.m_clientTable is PluTable)
                SerializeAc4000Tare(ar, row, null, 43, 0);     // Unit Price & Weight Shaking
              else
                ((WplPriceMasterTable)wplPriceDbTable).SerializeTareField(ar, row, 43); // Unit Price & Weight Shaking
            }
            else
                wplPriceDbTable.SkipEmzValue(ar, 1);
            wplPriceDbTable.SkipEmzValue(ar, 4);
            wplPriceDbTable.SerializeEmzValue(ar, row, 6);
            wplPriceDbTable.SerializeEmzValue(ar, row, 16);
            wplPriceDbTable.SerializeEmzValue(ar, row, 32);
            wplPriceDbTable.SerializeEmzValue(ar, row, 47);
            wplPriceDbTable.SerializeEmzNumStringValue(ar, row, 92);
            wplPriceDbTable.SkipEmzValue(ar, 2);
            wplPriceDbTable.SerializeEmzValue(ar, row, 89);

            wplPriceDbTable.SerializeEmzValue(ar, row, 83);
            wplPriceDbTable.SerializeEmzValue(ar, row, 53);
            wplPriceDbTable.SerializeEmzValue(ar, row, 54);
            // The column 79 language value is carried only by the first record.
            if (isFirst)
              wplPriceDbTable.SerializeEmzValue(ar, row, 79);       // WPL language
            else
              wplPriceDbTable.SkipEmzValue(ar, 1);
            wplPriceDbTable.SkipEmzValue(ar, 5);
            if (isFirst)
            {
                wplPriceDbTable.SerializeEmzValue(ar, row, 138);
                wplPriceDbTable.SerializeEmzValue(ar, row, 152);
                wplPriceDbTable.SkipEmzValue(ar, 1);
                wplPriceDbTable.SerializeEmzValue(ar, row, 139);
            }
            else
                wplPriceDbTable.SkipEmzValue(ar, 4);
            wplPriceDbTable.SkipEmzValue(ar, 3);
            // Columns 140 to 144 fill these five slots only for frame type 3; other types leave
            // them empty.
            if (nPluFrameType != 3)
                SkipEmzValue(ar, 5);
            else
            {
                wplPriceDbTable.SerializeEmzValue(ar, row, 140);
                wplPriceDbTable.SerializeEmzValue(ar, row, 141);
                wplPriceDbTable.SerializeEmzValue(ar, row, 142);
                wplPriceDbTable.SerializeEmzValue(ar, row, 143);
                wplPriceDbTable.SerializeEmzValue(ar, row, 144);
            }

            // Modes 0 and 1 end the record with 14 empty slots and column 183. That is the same 15
            // values as the longer branch: columns 84 to 86, eight flag and column values, three
            // first-only values and column 183.
            if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 0 || theApp.theSetup.m_GeneralSettings.m_nWPLMode == 1)
            {
              wplPriceDbTable.SkipEmzValue(ar, 14);
              wplPriceDbTable.SerializeEmzNumStringValue(ar, row, 183);
              return;
            }
            else
            {
              wplPriceDbTable.SerializeEmzValue(ar, row, 84);     // Preparation & Allergen Information language
              wplPriceDbTable.SerializeEmzValue(ar, row, 85);     // Preparation & Allergen Information language
              wplPriceDbTable.SerializeEmzValue(ar, row, 86);     // Preparation & Allergen Information language
            }

            // On reading, flags with no slot here (byteDate, byteDayMInST, byteDateMInST,
            // byteDateOInST) reach SetWPL5000PriceDateFlags as 0.
            int byteDate = 0, byteDayMInST = 0, byteDayMAddST = 0, byteDateMInST = 0, byteDateMAddST = 0, byteDayOAddST = 0, byteDateOAddST = 0, byteDayOInST = 0, byteDateOInST = 0;

            if (ar.IsWriting)
            {
                // The first record takes its flags from GetWm4000DateFlags, using this scale's id
                // and price zone; the other records use GetWPL5000PriceDateFlags on their own row.
                if (isFirst)
                    GetWm4000DateFlags(ar.m_Scale.m_nId, row, null, ar.m_Scale.m_nPriceZone, out byteDate, out byteDayMInST, out byteDateMInST, out byteDayMAddST, out byteDateMAddST, out byteDateOInST, out byteDateOAddST, out byteDayOAddST, out byteDayOInST);
                else
                    GetWPL5000PriceDateFlags(row, out byteDate, out byteDayMInST, out byteDateMInST, out byteDayMAddST, out byteDateMAddST, out byteDateOInST, out byteDateOAddST, out byteDayOAddST, out byteDayOInST);
            }

            byteDateOAddST = SerializeEmzValueDirect(ar, byteDateOAddST);
            byteDateMAddST = SerializeEmzValueDirect(ar, byteDateMAddST);
            byteDayOAddST = SerializeEmzValueDirect(ar, byteDayOAddST);

            wplPriceDbTable.SerializeEmzValue(ar, row, 45);
            byteDayMAddST = SerializeEmzValueDirect(ar, byteDayMAddST);
            wplPriceDbTable.SerializeEmzValue(ar, row, 145);
            byteDayOInST = SerializeEmzValueDirect(ar, byteDayOInST);
            wplPriceDbTable.SerializeEmzValue(ar, row, 146);

            // Columns 59, 60 and 147 belong to the first record only; the others keep three empty
            // slots.
            if (isFirst)
            {
                wplPriceDbTable.SerializeEmzValue(ar, row, 59);
                wplPriceDbTable.SerializeEmzValue(ar, row, 60);
                wplPriceDbTable.SerializeEmzValue(ar, row, 147);
            }
            else
                wplPriceDbTable.SkipEmzValue(ar, 3);

            // The read-back runs once all flag slots of this block have been received, before
            // column 183.
            if (ar.IsReading)
                SetWPL5000PriceDateFlags(row, null, 0, byteDate, byteDayMInST, byteDateMInST, byteDayMAddST, byteDateMAddST, byteDateOInST, byteDateOAddST, byteDayOAddST, byteDayOInST, isFirst);

            if (isFirst)      // Preparation & Allergen Information language
            {
                wplPriceDbTable.SerializeEmzNumStringValue(ar, row, 183);
            }
            else
            {
                wplPriceDbTable.SkipEmzValue(ar, 1);
            }
        }
        /// <summary>
        /// Returns an error code instead of throwing: an exception is logged and mapped to
        /// ScaleReceiveDataInvalid when reading or InternalSoftError when writing. Positions are
        /// fixed, so adding or removing a call shifts every later field. aWPLRows must be indexed
        /// like ar.m_Table.m_aChildTables, because the loops take the table and the row with the
        /// same index.
        /// </summary>
        public SlpErrCode SerializeScaleDataWpl5000(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aWPLRows)
        {
            SlpErrCode sec = SlpErrCode.OK;

            try
            {
                int nPriceZone = ar.m_Scale.m_nPriceZone;

                // Column 0 is serialized without zone values.
                SerializeEmzValue(ar, row, 0);

                SerializeEmzValue(ar, row, aZoneValues, 67, nPriceZone);	// [One Device / Gbl Canada] Variable Information part 2 (First No.45-48)
                SkipEmzValue(ar, 11);

                SerializeEmzValue(ar, row, aZoneValues, 20, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 21, nPriceZone);

                SkipEmzValue(ar, 2);
                SerializeEmzValue(ar, row, aZoneValues, 59, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 60, nPriceZone);

                // Nutritional Information language
                SerializeEmzValue(ar, row, aZoneValues, 73, nPriceZone);	// Expand Item No=>'097' * Expand Tray available=1-6
                SerializeEmzValue(ar, row, aZoneValues, 80, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 81, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 82, nPriceZone);


                // With IsAusAlreza set, writing takes the preparation and allergen values from
                // GetPreparationValue and GetAllergenValue, keyed by the PLU number in column 0.
                // Reading still stores the received values in columns 84 and 85.
                if (Teltavik.Slp.Utils.SlpUtils.IsAusAlreza && ar.IsWriting)
                {
                    int nPluNo = this.GetNumericValue(row, 0);

                    SerializeEmzValueDirect(ar, this.GetPreparationValue(nPluNo));
                    SerializeEmzValueDirect(ar, this.GetAllergenValue(nPluNo));
                }
                else
                {
                    SerializeEmzValue(ar, row, aZoneValues, 84, nPriceZone);
                    SerializeEmzValue(ar, row, aZoneValues, 85, nPriceZone);
                }


                SerializeEmzValue(ar, row, aZoneValues, 86, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 87, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 88, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 55, nPriceZone);

                // Writing sends the value computed by GetNutrValue in this slot, while reading
                // stores the received value in column 78.
                if (ar.IsWriting)
                    SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, nPriceZone));
                else
                    SerializeEmzValue(ar, row, aZoneValues, 78, nPriceZone);

                SerializeEmzValue(ar, row, aZoneValues, 148, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 149, nPriceZone);
                SkipEmzValue(ar, 10);

                // In mode 2 this slot is written as the literal "0," (values are comma-terminated
                // text) and skipped on reading. Otherwise writing uses column 130 with zone
                // values, and reading stores it through SerializeEmzStringNumValue.
                if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 2)
                {
                  if (ar.IsWriting)
                    ar.WriteValue("0,");
                  else
                    SkipEmzValue(ar, 1);
                }
                else
                {
                    if (ar.IsWriting)
                        SerializeEmzValue(ar, row, aZoneValues, 130, nPriceZone);	// Freeze Expiry Date
                    else
                        SerializeEmzStringNumValue(ar, row, 130);
                }

                SerializeEmzValue(ar, row, aZoneValues, 131, nPriceZone);
                SkipEmzValue(ar, 4);
                SerializeEmzValue(ar, row, aZoneValues, 132, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 38, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 133, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 135, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 134, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 36, nPriceZone);
                SkipEmzValue(ar, 1);
                SerializeEmzValue(ar, row, aZoneValues, 106, nPriceZone);
                SkipEmzValue(ar, 1);
                SerializeEmzValue(ar, row, aZoneValues, 107, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 108, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 109, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 110, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 111, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 112, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 113, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 114, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 115, nPriceZone);
                SerializeEmzValue(ar, row, aZoneValues, 116, nPriceZone);
                // The main delivery-truck block uses the PLU table and row itself; in mode 2 the
                // default block is written instead.
                if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 2)
                    SerializeDeliveryDefault(ar, 11);
                else
                    SerializeDeliveryTruck(ar, ar.m_Table, row, true);

                // Three more delivery-truck blocks follow. In mode 0, child tables 19 to 21 carry
                // data while nIndex - 18 is below m_nWPLDeliveryTruckRec, so the count includes
                // the main block. With a count of 2, only table 19 is sent, and tables 20 and 21
                // get defaults.
                if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 2 || theApp.theSetup.m_GeneralSettings.m_nWPLMode == 1)
                {
                    SerializeDeliveryDefault(ar, 11);
                    SerializeDeliveryDefault(ar, 11);
                    SerializeDeliveryDefault(ar, 11);
                }
                else
                {
                    for (int nIndex = 19; nIndex < 22; nIndex++)
                    {
                        SlpDbServerTable deliveryTruckTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nIndex];
                        DataRow deliveryTruckRow = (DataRow)aWPLRows[nIndex];

                        if ((nIndex - 18) < theApp.theSetup.m_GeneralSettings.m_nWPLDeliveryTruckRec)
                            SerializeDeliveryTruck(ar, deliveryTruckTable, deliveryTruckRow, false);
                        else
                            SerializeDeliveryDefault(ar, 11);
                    }
                }

                SerializeEmzValue(ar, row, aZoneValues, 136, nPriceZone);

                // In mode 2 the slot for column 147 stays empty.
                if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 2)
                    SkipEmzValue(ar, 1);
                else
                    SerializeEmzValue(ar, row, aZoneValues, 147, nPriceZone);

                SerializeEmzValue(ar, row, aZoneValues, nMaxDescLengthAc3000Nz, nPriceZone);
                SerializeEmzNumStringValue(ar, row, 151);
                SerializeWPL5000Description(ar, row, 94, nMaxDescLengthWpl5000);	// WPL5000 Product Name is limited to 519 bytes
                // The main price-master record is built from the PLU row itself.
                SerializePriceMasterWpl5000(ar, ar.m_Table, row, true);

                // Fourteen further 60-value price-master records follow in every mode. Mode 1
                // skips all of them (14 * 60 = 840 values). Mode 0 carries up to four (child
                // tables 5 to 8) and skips the last ten as 600 values. Other modes use child
                // tables 5 to 18.
                if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 1)
                {
                  SkipEmzValue(ar, 14 * 60);
                }
                else if (theApp.theSetup.m_GeneralSettings.m_nWPLMode == 0)
                {
                    for (int nIndex = 5; nIndex < 9; nIndex++)
                    {
                        // The count includes the main record. With m_nWPLPriceMasterRec at 3,
                        // tables 5 and 6 are sent (1 and 2 are below 3), and table 7 becomes 60
                        // skipped values.
                        if ((nIndex - 4) < theApp.theSetup.m_GeneralSettings.m_nWPLPriceMasterRec)
                        {
                            SlpDbServerTable wplPriceTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nIndex];
                            DataRow wplPriceRow = (DataRow)aWPLRows[nIndex];

                            SerializePriceMasterWpl5000(ar, wplPriceTable, wplPriceRow, false);
                        }
                        else
                            SkipEmzValue(ar, 60);
                    }

                    SkipEmzValue(ar, 600);
                }
                else
                {
                    for (int nIndex = 5; nIndex < 19; nIndex++)
                    {
                        if ((nIndex - 4) < theApp.theSetup.m_GeneralSettings.m_nWPLPriceMasterRec)
                        {
                            SlpDbServerTable wplPriceTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nIndex];
                            DataRow wplPriceRow = (DataRow)aWPLRows[nIndex];

                            SerializePriceMasterWpl5000(ar, wplPriceTable, wplPriceRow, false);
                        }
                        else
                            SkipEmzValue(ar, 60);
                    }
                }
            }
            catch (Exception exc)
            {
                theApp.m_EventLog.LogException(exc);

                if (ar.IsReading)
                    sec = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    sec = SlpErrCode.InternalSoftError;
            }

            return sec;
        }
        /// <summary>
        /// Stands in for an absent delivery-truck block. On reading it skips nLen values. On
        /// writing it always emits eleven positions, nine literals and two skipped, whatever nLen
        /// is, which matches the 11 every caller passes.
        /// </summary>
        private void SerializeDeliveryDefault(SlpCommsSerialize ar, int nLen)
        {
            if (ar.IsReading)
            {
                SkipEmzValue(ar, nLen);
                return;
            }

            ar.WriteValue("1,");
            ar.WriteValue("0,");
            ar.WriteValue("0,");
            ar.WriteValue("0,");
            ar.WriteValue("1,");
            ar.WriteValue("2,");
            ar.SkipValue(1);
            ar.WriteValue("1,");
            ar.WriteValue("0,");
            ar.SkipValue(1);
            ar.WriteValue("0,");
        }
        #endregion
    }
}
