/*
 * Reads or writes one PLU record for a scale through the same code path: with ar.IsReading each
 * call copies the next value from the stream into the row, and otherwise it writes the row value
 * out. The order of Serialize and Skip calls is therefore the record layout and must not change
 * unless both directions change with it. SerializeScaleDataEmz and SerializeScaleDataWM4000 walk
 * the PLU fields, then pass the main row and up to four child price rows to a price-master
 * routine. SerializeScaleDataWM4000EU only switches the WM4000 record's ExtraMsg3 slot.
 * GetEMZFieldIndex remaps prompt fields for Taiwan and Hong Kong, and CheckEmzFields fills zero
 * fields with defaults before a WM4000 send.
 */
using System;
using System.Collections;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpApp
{
	public partial class PluTable : SlpDbTable
	{
		/// <summary>
		/// Serializes one child price row in the WM4000 price-master layout, using the non-zone
		/// accessors of the price table's client table; nShFlag decides whether field 96 is sent on
		/// write.
		/// </summary>
		private void SerializePriceMasterWM4000(SlpCommsSerialize ar, SlpDbServerTable priceTable, DataRow row, int nShFlag)
		{
			SlpDbTable clientPriceTable = priceTable.m_clientTable;
			// Field 2 is read first because, on reading, its value picks which of the next two
			// slots holds field 62.
			clientPriceTable.SerializeEmzValue(ar, row, 2);
			if (ar.IsReading)
			{
				int nLabelType = GetNumericValue(row, 2);
				// On reading, one of the two slots is discarded: Canada with any label type but 1,
				// or any country with label type 0 or 3, takes field 62 from the first slot;
				// otherwise it comes from the second.
				if ((ar.m_nCountryVersion == SlpCountryVersion.Canada) && (nLabelType != 1))
				{
					clientPriceTable.SerializeEmzValue(ar, row, 62);
					clientPriceTable.SkipEmzValue(ar, 1);
				}
				else if ((nLabelType == 0) || (nLabelType == 3))
				{
					clientPriceTable.SerializeEmzValue(ar, row, 62);
					clientPriceTable.SkipEmzValue(ar, 1);
				}
				else
				{
					clientPriceTable.SkipEmzValue(ar, 1);
					clientPriceTable.SerializeEmzValue(ar, row, 62);
				}
			}
			else
			{
				// On writing, field 62 goes into both slots, so the scale finds it wherever the
				// label type points.
				clientPriceTable.SerializeEmzValue(ar, row, 62);
				clientPriceTable.SerializeEmzValue(ar, row, 62);
			}
			clientPriceTable.SerializeEmzValue(ar, row, 3);
			// The price type just serialized chooses the content of the next slot: 0 for type 0, a
			// scaled percent markdown, or field 66 as is.
			int nPriceType = clientPriceTable.GetNumericValue(row, 3);
			if (nPriceType == 0)
			{
				clientPriceTable.SerializeEmzValueDirect(ar, 0);
			}
			else if (SlpUtils.IsPercentMarkdown(nPriceType))
			{
				int nPercentMarkdown = 0;
				if (ar.IsWriting)
				{
					nPercentMarkdown = GetNumericValue(row, 66);
					// Integer division by ten, so a stored 155 goes out as 15 and the last digit
					// is lost.
					nPercentMarkdown = nPercentMarkdown / 10;
					clientPriceTable.SerializeEmzValueDirect(ar, nPercentMarkdown);
				}
				else
				{	// reading
					nPercentMarkdown = clientPriceTable.SerializeEmzValueDirect(ar, nPercentMarkdown);
					// Reading undoes the send scaling: a received 15 becomes 150 in field 66.
					nPercentMarkdown *= 10;
					clientPriceTable.SetValue(row, 66, nPercentMarkdown);
				}
			}
			else
			{
				clientPriceTable.SerializeEmzValue(ar, row, 66);
			}
			// The current value is fetched first so a skipped slot still leaves sPackageType
			// holding the row's own value.
			string sPackageType = clientPriceTable.GetStringValue(row, 42);
			if (IsSkipScaleSend(ar, 42))
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}
			else
			{
				// Field 42 travels as a string, with 3 passed as the length argument.
				sPackageType = clientPriceTable.SerializeEmzStringValueDirect(ar, sPackageType, 3);
			}
			if (ar.IsReading)
			{
				try
				{
					// A package type that Convert.ToInt32 cannot parse throws, the exception is
					// swallowed, and field 42 keeps its previous value.
					clientPriceTable.SetValue(row, 42, Convert.ToInt32(sPackageType));
				}
				catch
				{ }
			}
			clientPriceTable.SkipEmzValue(ar, 1);
			clientPriceTable.SerializeEmzValue(ar, row, 17);
			clientPriceTable.SerializeEmzValue(ar, row, 64);
			clientPriceTable.SerializeEmzValue(ar, row, 69);
			clientPriceTable.SerializeEmzValue(ar, row, 70);
			clientPriceTable.SerializeEmzValue(ar, row, 43);
			clientPriceTable.SkipEmzValue(ar, 4);
			clientPriceTable.SerializeEmzValue(ar, row, 6);
			clientPriceTable.SerializeEmzValue(ar, row, 16);
			clientPriceTable.SkipEmzValue(ar, 1);
			clientPriceTable.SerializeEmzValue(ar, row, 47);
			clientPriceTable.SerializeEmzNumStringValue(ar, row, 92);
			clientPriceTable.SkipEmzValue(ar, 2);
			clientPriceTable.SerializeEmzValue(ar, row, 89);
			clientPriceTable.SkipEmzValue(ar, 1);
			clientPriceTable.SerializeEmzValue(ar, row, 53);
			clientPriceTable.SerializeEmzValue(ar, row, 54);

			// With the NoSendTrayNo setting, the tray number slot is left empty on write; reading
			// always takes field 79.
			if (ar.IsWriting && SlpUtils.GetSetting(SlpSettingId.NoSendTrayNo))
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}
			else
			{
				clientPriceTable.SerializeEmzValue(ar, row, 79);
			}

			// Fields 11, 38 and 30 are written only when above zero, otherwise their slot is
			// skipped; reading always stores what arrives.
			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 11) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, 11);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 38) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, 38);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			clientPriceTable.SerializeEmzValue(ar, row, 29);
			clientPriceTable.SerializeEmzValue(ar, row, 14);

			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 30) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, 30);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			// Field 65 has a slot in every record but carries data only for Canada.
			if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
			{
				clientPriceTable.SerializeEmzValue(ar, row, 65);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			clientPriceTable.SerializeEmzValue(ar, row, 98);
			clientPriceTable.SerializeEmzValue(ar, row, 55);
			if (ar.IsWriting)
			{
				// The caller passes the zone value of field 95 as nShFlag; only when it equals 2
				// is field 96 sent, otherwise the slot is written as 0.
				if (nShFlag != 2)
				{
					clientPriceTable.SerializeEmzValueDirect(ar, 0);
				}
				else
				{
					clientPriceTable.SerializeEmzValue(ar, row, 96);
				}
			}
			else
			{	// reading
				clientPriceTable.SerializeEmzValue(ar, row, 96);
			}
			clientPriceTable.SerializeEmzValue(ar, row, 77);
		}

		/// <summary>
		/// Same slot sequence as SerializePriceMasterWM4000, but for the main PLU row: most fields
		/// go through the zone overloads so nZone picks the zone copy from aZoneValues.
		/// </summary>
		private void SerializePriceMaster1WM4000(SlpCommsSerialize ar, ArrayList aZoneValues, SlpDbServerTable priceTable, DataRow row, int nShFlag, int nZone)
		{
			SlpDbTable clientPriceTable = priceTable.m_clientTable;
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 2, nZone);
			if (ar.IsReading)
			{
				int nLabelType = GetNumericValue(row, 2);
				if ((ar.m_nCountryVersion == SlpCountryVersion.Canada) && (nLabelType != 1))
				{
					clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 62, nZone);
					clientPriceTable.SkipEmzValue(ar, 1);
				}
				else if ((nLabelType == 0) || (nLabelType == 3))
				{
					clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 62, nZone);
					clientPriceTable.SkipEmzValue(ar, 1);
				}
				else
				{
					clientPriceTable.SkipEmzValue(ar, 1);
					clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 62, nZone);
				}
			}
			else
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 62, nZone);
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 62, nZone);
			}
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 3, nZone);
			int nPriceType = clientPriceTable.GetNumericValue(row, 3);
			// Example: price type 0 puts 0 in the slot; a type that IsPercentMarkdown accepts
			// sends field 66 divided by ten; any other type sends field 66 itself.
			if (nPriceType == 0)
			{
				clientPriceTable.SerializeEmzValueDirect(ar, 0);
			}
			else if (SlpUtils.IsPercentMarkdown(nPriceType))
			{
				int nPercentMarkdown = 0;
				if (ar.IsWriting)
				{
					nPercentMarkdown = GetNumericValue(row, 66);
					nPercentMarkdown = nPercentMarkdown / 10;
					clientPriceTable.SerializeEmzValueDirect(ar, nPercentMarkdown);
				}
				else
				{	// reading
					nPercentMarkdown = clientPriceTable.SerializeEmzValueDirect(ar, nPercentMarkdown);
					nPercentMarkdown *= 10;
					clientPriceTable.SetValue(row, 66, nPercentMarkdown);
				}
			}
			else
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 66, nZone);
			}
			string sPackageType = clientPriceTable.GetStringValue(row, 42);
			if (IsSkipScaleSend(ar, 42))
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}
			else
			{
				sPackageType = clientPriceTable.SerializeEmzStringValueDirect(ar, sPackageType, 3);
			}
			if (ar.IsReading)
			{
				try
				{
					// As in the child routine, a non-numeric package type leaves field 42
					// unchanged on reading.
					clientPriceTable.SetValue(row, 42, Convert.ToInt32(sPackageType));
				}
				catch
				{ }
			}
			clientPriceTable.SkipEmzValue(ar, 1);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 17, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 64, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 69, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 70, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 43, nZone);
			clientPriceTable.SkipEmzValue(ar, 4);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 6, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 16, nZone);
			clientPriceTable.SkipEmzValue(ar, 1);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 47, nZone);
			clientPriceTable.SerializeEmzNumStringValue(ar, row, 92);
			clientPriceTable.SkipEmzValue(ar, 2);  // Unused fields
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 89, nZone);
			clientPriceTable.SkipEmzValue(ar, 1);  // Unused field
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 53, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 54, nZone);

			if (ar.IsWriting && SlpUtils.GetSetting(SlpSettingId.NoSendTrayNo))
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}
			else
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 79, nZone);
			}

			// This check reads the row value of field 11 and not its zone copy.
			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 11) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 11, nZone);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 38) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 38, nZone);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 29, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 14, nZone);

			if (ar.IsReading || (clientPriceTable.GetNumericValue(row, 30) > 0))
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 30, nZone);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
			{
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 65, nZone);
			}
			else
			{
				clientPriceTable.SkipEmzValue(ar, 1);
			}

			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 98, nZone);
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 55, nZone);
			// nShFlag here is the zone value of field 95 passed by SerializeScaleDataWM4000.
			if (ar.IsWriting)
			{
				if (nShFlag != 2)
				{
					clientPriceTable.SerializeEmzValueDirect(ar, 0);
				}
				else
				{
					clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 96, nZone);
				}
			}
			else
			{	// reading
				clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 96, nZone);
			}
			clientPriceTable.SerializeEmzValue(ar, row, aZoneValues, 77, nZone);
		}

		// IN: n_index =>  Nutrition, Ingredients, Preparation method, Allergen Type1, Type2, Type3, Item Code, Country Of Origin, Grade, Farming Method
		// OUT: EMZ_field_index (Index starts zero): -1 => not match
		private int GetEMZFieldIndex(int n_index)
		{
			// Maps a PLU field number onto one of the extra message or coupon prompt fields 74 to
			// 77, only for Taiwan and Hong Kong; any other country gets -1.
			if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan) &&
				(theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.HongKong))
			{	// Only for Taiwan and Hong Kong
				return -1;
			}

			// Each setting is a 1-based position in arUserSetIndex, so it must lie in 0 to 9;
			// position 0 maps to field 0, which no caller asks for.
			int nExMsg1 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg1;
			int nExMsg2 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg2;
			int nExMsg3 = theApp.theSetup.m_GeneralSettings.m_nNumExMsg3;
			int nExMsgCoupon = theApp.theSetup.m_GeneralSettings.m_nNumCoupon;

			// User set setting Sr2000Depend.xml => Pos index starts 1
			// Therefore, add vacant for alignment.
			// In ScaleDb PluTable.cs : Field Num => 73,80 - 88
			int[] arUserSetIndex = { 0, 84, 85, 86, 87, 88, 73, 83, 80, 81 };

			// Checks run in the order message 1, 2, 3, coupon, so when two settings pick the same
			// position the earlier prompt wins. Example: m_nNumExMsg1 = 2 gives arUserSetIndex[2]
			// = 85, so field 85 maps to 74.
			if (n_index == arUserSetIndex[nExMsg1])
			{
				return 74;  // Extra label 1 prompt
			}
			else if (n_index == arUserSetIndex[nExMsg2])
			{
				return 75;  // Extra label 2 prompt
			}
			else if (n_index == arUserSetIndex[nExMsg3])
			{
				return 76;  // Extra label 3 prompt
			}
			else if (n_index == arUserSetIndex[nExMsgCoupon])
			{
				return 77;  // Coupon prompt
			}

			return -1;
		}

		/// <summary>
		/// Serializes a full PLU record in the general EMZ layout; returns OK, or on any exception
		/// ScaleReceiveDataInvalid when reading and InternalSoftError when writing.
		/// </summary>
		public SlpErrCode SerializeScaleDataEmz(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aPriceRows)
		{
			SlpErrCode ret = SlpErrCode.OK;

			try
			{
				int nSellByDay, nSellByWeek, nSellByMonth, nSellByYear, nUseByDay, nUseByWeek, nUseByMonth, nUseByYear, nFrankNFrank, nNoOfUseByDays;
				int nZone = ar.m_Scale.m_nPriceZone;
				// The PLU number is kept for building defaults in any price row created further
				// down.
				long id = GetNumericValue(row, 0);
				SerializeEmzValue(ar, row, 0);
				SerializeEmzValue(ar, row, aZoneValues, 67, nZone);

				// Date flags are first unpacked from the row into locals, so every local holds the
				// row's value even where its slot is skipped, and reading can pass them all back
				// together.
				GetEmzDateFlags(row, aZoneValues, ar.m_Scale.m_nPriceZone, out nSellByDay, out nSellByWeek, out nSellByMonth, out nFrankNFrank, out nUseByDay, out nUseByWeek, out nNoOfUseByDays, out nUseByMonth, out nSellByYear);

				nSellByDay = SerializeEmzValueDirect(ar, nSellByDay);
				nSellByWeek = SerializeEmzValueDirect(ar, nSellByWeek);
				nSellByMonth = SerializeEmzValueDirect(ar, nSellByMonth);
				SerializeEmzValue(ar, row, aZoneValues, 46, nZone);
				nNoOfUseByDays = SerializeEmzValueDirect(ar, nNoOfUseByDays);
				nUseByDay = SerializeEmzValueDirect(ar, nUseByDay);
	
				if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.HongKong) &&
					(theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan))
				{
					nUseByWeek = SerializeEmzValueDirect(ar, nUseByWeek);
				}
				else
				{
					SkipEmzValue(ar, 1);
				}

				nUseByMonth = SerializeEmzValueDirect(ar, nUseByMonth);
				// When zone field 8 is below 3, a write puts 0 in the use-by year slot instead of
				// field 45; reading always stores into field 45.
				if (ar.IsWriting && (GetNumericZoneValue(row, aZoneValues, 8, nZone) < 3))
				{
					nUseByYear = 0;
					SerializeEmzValueDirect(ar, nUseByYear);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 45, nZone);
				}

				// Hong Kong and Taiwan skip both slots, so the row keeps its frank and
				// sell-by-year values when reading.
				if ((theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.HongKong) &&
					(theApp.theSetup.m_GeneralSettings.m_nCountryVersion != SlpCountryVersion.Taiwan))
				{
					nFrankNFrank = SerializeEmzValueDirect(ar, nFrankNFrank);
					nSellByYear = SerializeEmzValueDirect(ar, nSellByYear);
				}
				else
				{
					SkipEmzValue(ar, 2);
				}

				// Flags are set back only after all date slots are read, since SetEmzDateFlags
				// takes them as one set.
				if (ar.IsReading)
				{
					SetEmzDateFlags(row, aZoneValues, ar.m_Scale.m_nPriceZone, nSellByDay, nSellByWeek, nSellByMonth, nFrankNFrank, nUseByDay, nUseByWeek, nNoOfUseByDays, nUseByMonth, nSellByYear);
				}

				SerializeEmzValue(ar, row, aZoneValues, 20, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 21, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 22, nZone);

				// Excecption fields
				if (ar.IsWriting && SlpUtils.GetSetting(SlpSettingId.PrintFlagToIngreNutri))
				{
#region Send 'Ingredients and nutrition' flag instead of 're-print shelf label flag'
					// if (pagelabel == 1) => enable 'Ingredients and nutrition.
					int nID = GetNumericValue(row, 0);
					// The slot gets 1 when the PLU has an ingredients or nutrition link above zero
					// and 2 otherwise, in place of the second label flag.
					if (GetIngredientsValue(nID) > 0 || GetNutrValue(row, aZoneValues, nZone) > 0)
					{
						SerializeEmzValueDirect(ar, 1);
					}
					else
					{
						SerializeEmzValueDirect(ar, 2);
					}
#endregion
				}
				else
				{
					SerializeEmz2ndLabelFlag(ar, row, aZoneValues, 175, nZone);
				}

				SerializeEmzValue(ar, row, aZoneValues, 59, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 60, nZone);

				if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)
				{
					SerializeEmzValue(ar, row, aZoneValues, 184, nZone);
				}
				else
				{
					// COO/Grade/Farming Method have own position in Sr2000Depend
					int nSr2000Def = GetEMZFieldIndex(73);
					// A positive result means Taiwan or Hong Kong has moved this field to a prompt
					// field; otherwise the field goes in its own slot.
					if (nSr2000Def > 0)
					{
						SerializeEmzValue(ar, row, aZoneValues, nSr2000Def, nZone);
					}
					else
					{
						SerializeEmzValue(ar, row, aZoneValues, 73, nZone);
					}
				}

				int ingridx = GetEMZFieldIndex(80);
				if (ingridx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, ingridx, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 80, nZone);
				}

				int orignidx = GetEMZFieldIndex(81);
				if (orignidx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, orignidx, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 81, nZone);
				}

				SerializeEmzValue(ar, row, aZoneValues, 82, nZone);

#region Prompt
				// For Alreza in Australia the preparation and allergen slots are written from
				// looked-up values instead of fields 84 and 85, unless a Taiwan or Hong Kong remap
				// applies first.
				int prepidx = GetEMZFieldIndex(84);
				if (prepidx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, prepidx, nZone);
				}
				else if (SlpUtils.IsAusAlreza && (ar.IsWriting))
				{
					int wID = GetNumericValue(row, 0);
					SerializeEmzValueDirect(ar, GetPreparationValue(wID));
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 84, nZone);
				}

				int allergen1idx = GetEMZFieldIndex(85);
				if (allergen1idx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, allergen1idx, nZone);
				}
				else if (SlpUtils.IsAusAlreza && (ar.IsWriting))
				{
					int wID = GetNumericValue(row, 0);
					SerializeEmzValueDirect(ar, GetAllergenValue(wID));
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 85, nZone);
				}

				int allergen2idx = GetEMZFieldIndex(86);
				if (allergen2idx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, allergen2idx, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 86, nZone);
				}

				int allergen3idx = GetEMZFieldIndex(87);
				if (allergen3idx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, allergen3idx, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 87, nZone);
				}

				int field88idx = GetEMZFieldIndex(88);
				if (field88idx > 0)
				{
					SerializeEmzValue(ar, row, aZoneValues, field88idx, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 88, nZone);
				}
#endregion

				SkipEmzValue(ar, 5);
				SerializeEmzValue(ar, row, aZoneValues, 58, nZone);
				SkipEmzValue(ar, 1);

				SkipEmzValue(ar, 1);

				if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
				{
					SerializeEmzValue(ar, row, aZoneValues, 48, nZone);
				}
				else
				{
					SkipEmzValue(ar, 1);
				}

				SkipEmzValue(ar, 1);

				SerializeEmzValue(ar, row, aZoneValues, 19, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 23, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 24, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 25, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 10, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 12, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 27, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 7, nZone);

#region Nutrition Table
				// With nutrition enabled, a write sends the value from GetNutrValue while a read
				// stores the slot in field 78; disabled, the slot is skipped both ways.
				if (theApp.theSetup.IsNutritionEnabled == true)
				{
					if (ar.IsWriting)
					{
						SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, nZone));
					}
					else
					{	// reading
						SerializeEmzValue(ar, row, aZoneValues, 78, nZone);
					}
				}
				else
				{
					SkipEmzValue(ar, 1);
				}
#endregion

				SerializeEmzValue(ar, row, aZoneValues, 55, nZone);

				SkipEmzValue(ar, 1);

#region Description
				// Hong Kong allows the longer description length.
				if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)
				{
					SerializeEmzStringValue(ar, row, 94, nMaxDescLongLengthEmz);
				}
				else
				{
					SerializeEmzStringValue(ar, row, 94, nMaxDescLengthAc4000Emz);
				}
#endregion

				// The main row's own price master follows the PLU fields, taken from the zone
				// values.
				SerializePriceMaster(ar, ar.m_Table, row, aZoneValues, nZone);

				// With no price rows, or with a single price master configured, the four extra
				// price masters are skipped as 34 values each.
				if ((aPriceRows == null) || theApp.theSetup.IsSinglePriceMaster)
				{
					for (int nPrice = 0; nPrice < 4; ++nPrice)
					{
						SkipEmzValue(ar, 34);
					}
				}
				else
				{
					// aPriceRows and the table's child tables are indexed from 1 to 4, so both
					// need at least five entries.
					for (int nPrice = 1; nPrice < 5; ++nPrice)
					{
						SlpDbServerTable priceTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nPrice];
						DataRow priceRow = (DataRow)aPriceRows[nPrice];
						bool bSerialize;
						if (priceRow != null)
						{
							// On writing, a price row is sent only when its field 1 is above zero;
							// reading always fills it.
							bSerialize = ar.IsReading || (priceTable.m_clientTable.GetNumericValue(priceRow, 1) > 0);
						}
						else if (ar.IsReading)
						{
							// A price row missing on reading is created with defaults for this PLU
							// number and stored back into aPriceRows for the caller.
							priceRow = priceTable.GetDataTable().NewRow();
							priceTable.m_clientTable.SetDefaults(priceRow, id);
							aPriceRows[nPrice] = priceRow;
							bSerialize = true;
						}
						else
						{
							bSerialize = false;
						}

						if (bSerialize == true)
						{
							SerializePriceMaster(ar, priceTable, priceRow, null, nZone);
							if (ar.IsReading)
							{
								// Field 1 is set to 1 after a read so the row counts as in use on
								// the next write.
								priceTable.m_clientTable.SetValue(priceRow, 1, 1);
							}
						}
						else
						{
							SkipEmzValue(ar, 34);
						}
					}
				}
			}
			catch (Exception ex)
			{
// The row may already be partly updated when an exception is caught here.
theApp.m_EventLog.LogException(ex);
				if (ar.IsReading)
				{
					ret = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					ret = SlpErrCode.InternalSoftError;
				}
			}

			return ret;
		}

		/// <summary>
		/// Replaces a zero in fields 25, 11, 38 or 30 with the default from the PLU field setup, or
		/// 1 when no field definition exists.
		/// </summary>
		public bool CheckEmzFields(DataRow row)
		{
			bool bChanged = false;
			int[] nFieldCodes = { 25, 11, 38, 30 };
			for (int nCode = 0; nCode < nFieldCodes.Length; ++nCode)
			{
				int nValue = GetNumericValue(row, nFieldCodes[nCode]);
				if (nValue == 0)
				{
					SlpField pluField = theApp.theSetup.m_aPluFields.GetSlpField(nFieldCodes[nCode]);
					if (pluField != null)
					{
						// If the configured default is itself 0, the field stays 0 but bChanged is
						// still set.
						nValue = (int)pluField.m_nDefaultValue;
					}
					else
					{
						nValue = 1;
					}
					SetValue(row, nFieldCodes[nCode], nValue);
					bChanged = true;
				}
			}
			// True when at least one field was assigned, whatever value it got.
			return bChanged;
		}

		/// <summary>
		/// This uses the same contract as SerializeScaleDataEmz but with the WM4000 layout, which
		/// has fewer country branches and takes the date flags per scale.
		/// </summary>
		/// <summary>
		/// The WM4000 record of the EU countries and Finland. No file shows its layout; it is
		/// taken to be the WM4000 record in which, as on the BC4000 in EU or Finland mode, the
		/// ExtraMsg3 slot carries the nutrition text link (GetNutrTextValue).
		/// </summary>
		public SlpErrCode SerializeScaleDataWM4000EU(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aPriceRows)
		{
			// Same record as SerializeScaleDataWM4000 with bEuNutrText set.
			return SerializeScaleDataWM4000(ar, row, aZoneValues, aPriceRows, true);
		}

		/// <summary>
		/// Serializes a PLU record in the WM4000 layout; error handling, return codes and the
		/// price-row handling match SerializeScaleDataEmz.
		/// </summary>
		public SlpErrCode SerializeScaleDataWM4000(SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues, ArrayList aPriceRows, bool bEuNutrText = false)
		{
			SlpErrCode ret = SlpErrCode.OK;

			try
			{
				int nSellByDay, nSellByWeek, nSellByMonth, nSellByYear, nUseByDay, nUseByWeek, nUseByMonth, nUseByYear, nFrankNFrank, nNoOfUseByDays;
				int nZone = ar.m_Scale.m_nPriceZone;
				long id = GetNumericValue(row, 0);
// Update 2nd label flag only when it is empty.
if (ar.IsWriting == true)
{
	// Run before writing so fields 11, 38 and 30 of the main row are usually above zero and get
	// sent by SerializePriceMaster1WM4000.
	CheckEmzFields(row);
}
				SerializeEmzValue(ar, row, 0);
				SerializeEmzValue(ar, row, aZoneValues, 67, nZone);

				// Unlike the EMZ path, the date flags are read and stored per scale through the
				// scale id.
				GetWm4000DateFlags(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone, out nSellByDay, out nSellByWeek, out nSellByMonth, out nFrankNFrank, out nUseByDay, out nUseByWeek, out nNoOfUseByDays, out nUseByMonth, out nSellByYear);

				nSellByDay = SerializeEmzValueDirect(ar, nSellByDay);
				nSellByWeek = SerializeEmzValueDirect(ar, nSellByWeek);
				nSellByMonth = SerializeEmzValueDirect(ar, nSellByMonth);
				SerializeEmzValue(ar, row, aZoneValues, 46, nZone);
				nNoOfUseByDays = SerializeEmzValueDirect(ar, nNoOfUseByDays);
				nUseByDay = SerializeEmzValueDirect(ar, nUseByDay);
				nUseByWeek = SerializeEmzValueDirect(ar, nUseByWeek);
				nUseByMonth = SerializeEmzValueDirect(ar, nUseByMonth);
				// When zone field 8 is below 3, writing sends 0 for use-by year; otherwise field
				// 45.
				if (ar.IsWriting && (GetNumericZoneValue(row, aZoneValues, 8, nZone) < 3))
				{
					nUseByYear = 0;
					SerializeEmzValueDirect(ar, nUseByYear);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 45, nZone);
				}
				nFrankNFrank = SerializeEmzValueDirect(ar, nFrankNFrank);
				nSellByYear = SerializeEmzValueDirect(ar, nSellByYear);
				if (ar.IsReading)
				{
					SetWm4000DateFlags(ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone, nSellByDay, nSellByWeek, nSellByMonth, nFrankNFrank, nUseByDay, nUseByWeek, nNoOfUseByDays, nUseByMonth, nSellByYear);
				}

				// These four slots hold fields 20 to 22 and the second label flag in the EMZ
				// layout; here they are skipped.
				SkipEmzValue(ar, 4);
				SerializeEmzValue(ar, row, aZoneValues, 59, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 60, nZone);

				int nID = GetNumericValue(row, 0);
				// Only for New Zealand or Australia is the ingredients link written; on reading
				// the value is returned but not stored.
				if (SlpUtils.IsNzAust)
				{
					SerializeEmzValueDirect(ar, GetIngredientsValue(nID));
				}
				else
				{
					SkipEmzValue(ar, 1);
				}

				SkipEmzValue(ar, 3);

				if (SlpUtils.IsAusAlreza && ar.IsWriting)
				{
					nID = GetNumericValue(row, 0);
					SerializeEmzValueDirect(ar, GetPreparationValue(nID));
					SerializeEmzValueDirect(ar, GetAllergenValue(nID));
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 84, nZone);
					SerializeEmzValue(ar, row, aZoneValues, 85, nZone);
				}

				SerializeEmzValue(ar, row, aZoneValues, 86, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 87, nZone);
				SerializeEmzValue(ar, row, aZoneValues, 88, nZone);

				// Each branch covers 13 slots in total: NZ puts field 105 in the sixth, Canada
				// field 104 in the seventh, Alreza field 171 in the twelfth.
				if (ar.m_nCountryVersion == SlpCountryVersion.NZ)
				{
					SkipEmzValue(ar, 5);
					SerializeEmzValue(ar, row, aZoneValues, 105, nZone);
					SkipEmzValue(ar, 7);
				}
				else if (ar.m_nCountryVersion == SlpCountryVersion.Canada)
				{
					SkipEmzValue(ar, 6);
					SerializeEmzValue(ar, row, aZoneValues, 104, nZone);
					SkipEmzValue(ar, 6);
				}
				else if (SlpUtils.IsAusAlreza)
				{
					SkipEmzValue(ar, 11);
					SerializeEmzValue(ar, row, aZoneValues, 171, nZone);
					SkipEmzValue(ar, 1);
				}
				else
				{
					SkipEmzValue(ar, 13);
				}

				SerializeEmzValue(ar, row, aZoneValues, 25, nZone);
				// nID still holds the PLU number read before the ingredients slot.
				if(ar.IsWriting && SlpUtils.GetSetting(SlpSettingId.PrintFlagToIngreNutri))
				{
					#region Send 'Ingredients and nutrition' flag instead of 're-print shelf label flag'
					// if (pagelabel == 1) => enable 'Ingredients and nutrition.
					if (GetIngredientsValue(nID) > 0 || GetNutrValue(row, aZoneValues, nZone) > 0)
					{
						SerializeEmzValueDirect(ar, 1);
					}
					else
					{
						SerializeEmzValueDirect(ar, 2);	
					}
					#endregion
				}
				else
				{
					// The second label flag is serialized with 10 here, where the EMZ path passes
					// 175.
					SerializeEmz2ndLabelFlag(ar, row, aZoneValues, 10, nZone);
				}

				SerializeEmzValue(ar, row, aZoneValues, 12, nZone);
				SkipEmzValue(ar, 1);  // PLU2OUTLABEL1

				SerializeEmzValue(ar, row, aZoneValues, 7, nZone);

#region Nutrition Table
				if(theApp.theSetup.IsNutritionEnabled == true)
				{
					if (ar.IsWriting)
					{
						SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, nZone));
					}
					else
					{	// reading
						SerializeEmzValue(ar, row, aZoneValues, 78, nZone);
					}
				}
				else
				{
					SkipEmzValue(ar, 1);
				}
#endregion

				SerializeEmzValue(ar, row, aZoneValues, 9, nZone);

				SerializeEmzValue(ar, row, aZoneValues, 74, nZone);

				// For Zalvi Mexico the ExtraMsg2 slot is always sent as 0; a read takes the value
				// without storing it.
				if(SlpUtils.IsZalviMex)
				{
					SerializeEmzValueDirect(ar, 0);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 75, nZone);
				}

				// On reading, the slot is stored in the CUSTOMTEXT field; on writing, the value
				// comes from GetNutrTextValue.
				if (bEuNutrText)
				{
					if (ar.IsWriting)
						SerializeEmzValueDirect(ar, GetNutrTextValue(row, aZoneValues, nZone));
					else
						SerializeEmzValue(ar, row, aZoneValues, (int)PLU_FIELDS.CUSTOMTEXT, nZone);
				}
				else
				{
					SerializeEmzValue(ar, row, aZoneValues, 76, nZone);
				}
				// The description is serialized with 2049 as its length argument.
				SerializeSr2000Description(ar, row, 94, 2049);

				// Zone value of field 95, used by both price-master routines to decide whether
				// field 96 is sent.
				int nZon = GetNumericZoneValue(row, aZoneValues, 95, nZone);

				SerializePriceMaster1WM4000(ar, aZoneValues, ar.m_Table, row, nZon, nZone);

				if((aPriceRows == null) || theApp.theSetup.IsSinglePriceMaster)
				{
					for(int nPrice=0; nPrice<4; ++nPrice)
					{
						SkipEmzValue(ar, 34);
					}
				}
				else
				{
					for(int nPrice=1; nPrice<5; ++nPrice)
					{
						SlpDbServerTable priceTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[nPrice];
						DataRow priceRow = (DataRow)aPriceRows[nPrice];
						bool bSerialize;
						if(priceRow != null)
						{
							bSerialize = ar.IsReading || (priceTable.m_clientTable.GetNumericValue(priceRow, 1) > 0);
						}
						else if(ar.IsReading)
						{
							priceRow = priceTable.GetDataTable().NewRow();
							priceTable.m_clientTable.SetDefaults(priceRow, id);
							aPriceRows[nPrice] = priceRow;
							bSerialize = true;
						}
						else
						{
							bSerialize = false;
						}

						if(bSerialize == true)
						{
							// For Canada on reading, a price master whose first byte at the
							// current offset equals 44 is skipped as 34 values, and the row is not
							// marked as in use.
							if (ar.IsReading && (ar.m_aData[ar.m_nOffset] == 44) && (ar.m_nCountryVersion == SlpCountryVersion.Canada))
							{
								SkipEmzValue(ar, 34);
							}
							else
							{
								SerializePriceMasterWM4000(ar, priceTable, priceRow, nZon);
								if(ar.IsReading)
								{
									priceTable.m_clientTable.SetValue(priceRow, 1, 1);
								}
							}
						}
						else
						{								
							SkipEmzValue(ar, 34);
						}
					}
				}
			}
			catch (Exception ex)
			{
// As in SerializeScaleDataEmz, the error code depends only on the direction of transfer.
theApp.m_EventLog.LogException(ex);
				if (ar.IsReading)
				{
					ret = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					ret = SlpErrCode.InternalSoftError;
				}
			}

			return ret;
		}
	}
}
