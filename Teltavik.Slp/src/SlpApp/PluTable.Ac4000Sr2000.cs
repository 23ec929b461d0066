using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
	public partial class PluTable : SlpDbTable
	{
		/// <summary>
		/// Handles the whole AC4000/BC4000 PLU record in one ordered pass, with price-zone columns
		/// resolved through aZoneValues at the scale's price zone. No call may be inserted, removed
		/// or reordered unless the same change is made in the scale layout, because every later
		/// field would shift by one position. Returns OK, or an error code from the catch block if
		/// anything throws partway through.
		/// </summary>
		public SlpErrCode SerializeScaleDataAc4000( SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues )
		{
			// Stays OK unless the catch block replaces it, so the caller sees success exactly when
			// no step threw.
			SlpErrCode error_code = SlpErrCode.OK;
			try
			{
				// Serialize Scale Data & GUI data binded variables.
				int value_param, date_flags, ignoredate_days, ignoredate_months, ignoredate_years;

				// Every zone-dependent column below is read or written at this zone index, taken
				// from the scale this stream belongs to.
				int currentPriceZone = ar.m_Scale.m_nPriceZone;
				// Read from the row before any value is serialized, so when reading this holds the
				// row's existing ingredient link and not a value from the stream. The writing-only
				// branches that send ingredient_ref or derived preparation/allergen values rely on
				// it.
				int ingredient_ref = GetNumericValue( row, SlpDb.PluTableColumns.IngredientRef );

				// Splits the row's date settings into separate flag, day, month and year values.
				// These are not contiguous in the record: flags follow the price, days and
				// months/years surround the shelf-life position, so they are kept in locals until
				// all four have passed.
				Get4000DateFlags (ar, row, aZoneValues, currentPriceZone, out date_flags, out ignoredate_months, out ignoredate_days, out ignoredate_years);
				// First ...
				SerializeEmzValue( ar, row, SlpDb.PluTableColumns.Use1_UnitPriceZone1 );

				// Price
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPrice, currentPriceZone );
				// The return value replaces the local so that, when reading, the flags received
				// from the scale are what Set4000DateFlags gets later.
				date_flags = SerializeEmzValueDirect( ar, date_flags );

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.PackTare, currentPriceZone );
				// Only a BC4000 running the Taiwan country version carries NetWeightIsW here;
				// every other case passes over the position so PackTare and Valid stay aligned.
				if( ar.m_nCountryVersion == SlpCountryVersion.Taiwan	&& 
					ar.Model == SlpScaleModel.BC4000 )
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.NetWeightIsW, currentPriceZone );
				}
				else
				{
					SkipEmzValue( ar, 1 );			// Skip Net Weight flag.
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Valid, currentPriceZone );
				SkipEmzValue( ar, 1 );			// Skip Two prices toggle.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Use_Std_Shelf_Life, currentPriceZone );
				SkipEmzValue( ar, 1 );			// Skip Use second shelf life toggle.

				ignoredate_days = SerializeEmzValueDirect( ar, ignoredate_days );		// Ignore date days; Only when Use_Std_Shelf_Life = "No".
				
				// Only store current data from Scale if Communications or QuickPrice (SavePLUDatebyTime());
				if( ar.IsWriting && GetNumericZoneValue( row, aZoneValues, SlpDb.PluTableColumns.Use_Std_Shelf_Life, 
					currentPriceZone ) < 2 )
				{
					value_param = 0;
					SerializeEmzValueDirect( ar, value_param ); // Unknown-local field.
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Shelf_Life, currentPriceZone );
				}

				ignoredate_months = SerializeEmzValueDirect( ar, ignoredate_months );	// Ignore date Months; Only when Use_Std_Shelf_Life = "No".
				ignoredate_years = SerializeEmzValueDirect( ar, ignoredate_years );		// Ignore date Years; Only when Use_Std_Shelf_Life = "No".

				if( ar.IsReading )
				{
					// Runs only after ignoredate_years has been received, because the four date
					// values are spread around the shelf-life position and must all be known
					// before the row's date columns can be rebuilt.
					Set4000DateFlags (ar, row, aZoneValues, currentPriceZone, date_flags, ignoredate_months, ignoredate_days, ignoredate_years);
				}

				SkipEmzValue( ar, 4 );			// DateFlags is DWORD or 4 bytes.

				// SLP Database tables are now the same as AC4000's. No response needed.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPriceQQ1, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Net_Weight, currentPriceZone );

				SkipEmzValue(ar, 4); // Minimum AirFlag.
				SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPriceQQ2, currentPriceZone);
				SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.FixedPrice, currentPriceZone);
				SkipEmzValue(ar, 3); // ReservedValue9, WeightAlteration, ReservedValue11.

				// Both branches make six calls for the message and nutrition area. The
				// NZ/Australia branch fills it with ExtraMsg1, ingredients link, nutrition,
				// coupon, ExtraMsg2 and ExtraMsg3. The other branch fills it with ExtraMsg1,
				// ExtraMsg2, ExtraMsg3 or nutrition text, coupon, and two Hong Kong free messages
				// or two skipped positions.
				if( SlpUtils.IsNzAust )
				{
				
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg1 );

					// Sends the ingredients value derived from the ingredient link. The same call
					// runs when reading, but its return value is not stored in the row.
					SerializeEmzValueDirect(
						ar, GetIngredientsValue( ingredient_ref ) );

					// On writing, the nutrition value comes from GetNutrValue. On reading, the
					// received value goes into the Nutritional column.
					if( ar.IsWriting )
					{
						SerializeEmzValueDirect(
							ar, GetNutrValue( row, aZoneValues, currentPriceZone ) );
					}
					else
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Nutritional, currentPriceZone );
					}

					// Two setup variants keep the coupon as a plain zone column; all others send
					// it as a mapped message.
					if( SlpUtils.IsSurefire || SlpUtils.IsCyvoZa )		// MAP5654.
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Coupon, currentPriceZone );
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.Coupon );	// (LegacyAc4100_PluCoupon2)	// From PluGridView.
					}
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg2 );
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg3 );
				}
				else
				{
					// MAP5919
					if( ( ar.m_Scale.m_nModel == SlpScaleModel.BC4000 					) &&
						( ar.IsWriting											        ) &&
						( theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals		) &&
						( theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg1 ) &&
						( GetNutrTextValue( row, aZoneValues, currentPriceZone ) > 0 )
					  )
					{
						SerializeEmzValueDirect( ar, ingredient_ref );
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg1 );
					}

					// Same choice as the ExtraMsg1 position above, made for the ExtraMsg2 position
					// when the vitamins/minerals link points at ExtraMsg2.
					if( ( ar.m_Scale.m_nModel == SlpScaleModel.BC4000 					) &&
						( ar.IsWriting											        ) &&
						( theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals		) &&
						( theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg2 ) &&
						( GetNutrTextValue( row, aZoneValues, currentPriceZone ) > 0 )
					  )
					{
						SerializeEmzValueDirect( ar, ingredient_ref );
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg2 );
					}

					// For a BC4000 on EU comms or the Finland version, the ExtraMsg3 position
					// carries nutrition label text. GetNutrTextValue supplies it when writing, and
					// the RdNutrExtraLblText column receives it when reading.
					if( ( ar.m_Scale.m_nModel == SlpScaleModel.BC4000											) &&
						( SlpUtils.IsEUComms() || theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Finland )			// MAP3274 [6346].
					  )
					{
						if( ar.IsWriting )
						{
							SerializeEmzValueDirect( ar, GetNutrTextValue( row, aZoneValues, currentPriceZone ) );
						}
						else
						{
							SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RdNutrExtraLblText, currentPriceZone );
						}
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg3 );
					}

					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.Coupon );	// (LegacyAc4100_PluCoupon2)	// From PluGridView.
					// Only a BC4000 in Hong Kong/China sends two free-message lines here;
					// everywhere else the two positions are skipped.
					if( ( ar.m_Scale.m_nModel == SlpScaleModel.BC4000											) &&
						( SlpUtils.IsHKChina 																	) )
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.FreeMsg1 );				// Free Message 1 (2 lines) from Hong Kong.
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.FreeMsg2 );
					}
					else
					{
						SkipEmzValue( ar, 2 );
					}
				}

				// This third free-message position sits outside the NZ/Australia branch, so it is
				// handled for every country: a message for a BC4000 in Hong Kong/China, a skip
				// otherwise.
				if( ( ar.m_Scale.m_nModel == SlpScaleModel.BC4000											) &&
					( SlpUtils.IsHKChina 																	) )
				{
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.FreeMsg3 );
				}
				else
				{
					SkipEmzValue( ar, 1 );
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.ActivationFlag, currentPriceZone );

				// Each branch accounts for six values. Examples: Taiwan uses one column plus five
				// skips; Australian BC4000 uses two columns plus four skips; the Australian Costco
				// AC4000 case uses three skips, one column and two skips. The final else skips all
				// six.
				if( ar.m_nCountryVersion == SlpCountryVersion.Taiwan )  // Unknown Fields ...
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_106_128, currentPriceZone ); // Stored into db but not used by gui.
					SkipEmzValue( ar, 5);	// Remaining unknown.
				}
				else if( ar.m_nCountryVersion == SlpCountryVersion.SouthAfrica )  // Unknown ...
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_116_137, currentPriceZone ); // Stored into db but not used by gui.
					SkipEmzValue( ar, 5);	// Remaining unknown.
				}
				else if( ar.m_nCountryVersion == SlpCountryVersion.Australia && ar.Model == SlpScaleModel.BC4000 )  // Unknown ...
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_57_66, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_116_137, currentPriceZone ); // Stored into db but not used by gui.
					SkipEmzValue( ar, 4);	// Remaining unknown.
				}
				else if( ar.m_nCountryVersion == SlpCountryVersion.WesternEurope && ar.Model == SlpScaleModel.BC4000 )  // Unknown ...
				{ 
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_116_137, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_57_66, currentPriceZone );
					SkipEmzValue( ar, 4);	// Remaining unknown.
				}
				else if (SlpUtils.IsAusCostco && ar.Model == SlpScaleModel.AC4000) // MAP5102, AusCostco special
				{
					SkipEmzValue(ar, 3); // Skip original Australian fields.
					SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_171, currentPriceZone);
					SkipEmzValue(ar, 2); // Skip original Australian fields.
				}
				else
				{
					SkipEmzValue( ar, 6);	// Unknown.
				}

				// The second test runs only when the first fails, which for a BC4000 means the
				// country is USA/Canada, South America or Argentina. Use_Scale_Code is serialized
				// only for an AC4000 or for a BC4000 in those regions outside the Australia
				// version.
				if( ar.Model == SlpScaleModel.BC4000 &&
					!SlpUtils.IsUsaCanada && !SlpUtils.IsSthAmerica && !SlpUtils.IsArgentina )
				{
					SkipEmzValue( ar, 1);			// Skip original CW from 5"1".
				}
				else if ( ar.Model == SlpScaleModel.BC4000 &&
						 ar.m_nCountryVersion == SlpCountryVersion.Australia )
				{
					SkipEmzValue( ar, 1);			// Skip original CW from 5"1".
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Use_Scale_Code, currentPriceZone );
				}

				// Passes over two positions directly before the PLU number on every path.
				SkipEmzValue( ar, 2 );

				// PLU Number.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.PLU_No, currentPriceZone );

				// South America skips this position; Argentina always uses it for nutrition.
				// Elsewhere nutrition is sent only when nutrition is enabled outside NZ/Australia,
				// which handled nutrition earlier in the message area.
				if( SlpUtils.IsSthAmerica )
				{
					SkipEmzValue( ar, 1 );		// Unknown.
				}
				else if (SlpUtils.IsArgentina)
				{
					if (ar.IsWriting)
					{
						SerializeEmzValueDirect(ar, GetNutrValue(row, aZoneValues, currentPriceZone));
					}
					else
					{
						SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Nutritional, currentPriceZone);
					}
				}
				else if ( theApp.theSetup.IsNutritionEnabled &&
						!SlpUtils.IsNzAust								// MAP3193
					)
				{
					if( ar.IsWriting )
					{
						SerializeEmzValueDirect(
							ar, GetNutrValue( row, aZoneValues, currentPriceZone ) );
					}
					else
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Nutritional, currentPriceZone );
					}
				}
				else
				{
					SkipEmzValue( ar, 1 );
				}

				// && binds tighter than ||, so the test is (BC4000 and not USA/Canada) or South
				// America or the Australia version or Argentina. Example: an AC4000 with the
				// Australia version skips, while an AC4000 in the USA serializes RefPlu1.
				if( ar.Model == SlpScaleModel.BC4000 && !SlpUtils.IsUsaCanada || SlpUtils.IsSthAmerica || ar.m_nCountryVersion == SlpCountryVersion.Australia || SlpUtils.IsArgentina)						// MAP3193
				{
					SkipEmzValue( ar, 1 );		// Unknown for BC4 Not USA.
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RefPlu1, currentPriceZone );
				}
				// Station is serialized only for USA/Canada; other countries keep the position as
				// a skip.
				if( SlpUtils.IsUsaCanada )
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Station, currentPriceZone );
				}
				else
				{
					SkipEmzValue( ar, 1 );
				}

				// Long-PLU BC4000 countries and every AC4000 use a maximum length of 2049. Any
				// other BC4000 uses nMaxDescLengthAc4000Emz.
				if( IsLongPluBc4000Country() && ar.Model == SlpScaleModel.BC4000 )
				{
					SerializeAc4000Description( ar, row, SlpDb.PluTableColumns.Msg_Matrix_No,
											2049 );
				}
				else if( ar.Model == SlpScaleModel.AC4000 )
				{
					SerializeAc4000Description( ar, row, SlpDb.PluTableColumns.Msg_Matrix_No, 
											2049 );
				}
				else
				{
					SerializeAc4000Description( ar, row, SlpDb.PluTableColumns.Msg_Matrix_No, nMaxDescLengthAc4000Emz );
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Type, currentPriceZone );

				// Declared here but only assigned from the standard tare below.
				int nType;
				if ( ar.IsReading )
				{
					// Type was serialized on the line before, so when reading this is the type
					// just received. It decides which of the next two positions holds Symbol.
					// Example: type 2 outside Canada skips the first and reads Symbol from the
					// second. Type 0 or 3 reads Symbol first and skips the second.
					int type = GetNumericValue( row, SlpDb.PluTableColumns.Type );

					if( ar.m_nCountryVersion == SlpCountryVersion.Canada &&
						  type != 1 )			// Symbol Type like new LLP for any other Plu type.
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
						SkipEmzValue( ar, 1 );							// Unknown.
					}
					else if (type == 0 || type == 3)
					{						
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );	// MAP3242 : Reapply to EU/Asia only.
						SkipEmzValue( ar, 1 );							// Unknown.
					}
					else
					{
						SkipEmzValue( ar, 1 );							// Unknown.
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
					}
				}
				else
				{
					// MAP2241: EU LLP & QQ uses this field when set to Net Weight in UK.
					// AC4000 uses the models always; The SLP works if the AC4000 is writing to the DB as well.
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
					// Sending Symbol in both positions means the scale finds it in whichever
					// position its PLU type uses, matching the type-dependent choice made when
					// reading.
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
				}
				
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.StandardTare, currentPriceZone );
				// Read after StandardTare has been serialized, so when reading it is the received
				// tare type. It selects how the following value is encoded.
				nType = (int) GetNumericZoneValue( row, aZoneValues, SlpDb.PluTableColumns.StandardTare, currentPriceZone );
				// Type zero sends or consumes a plain zero, and StandardTareValue is left
				// unchanged.
				if( nType == 0 )
				{
					SerializeEmzValueDirect( ar, 0 );
				}
				else if( !SlpUtils.IsUsaCanada && SlpUtils.IsPercentMarkdown( nType ) ) // 1: Percentage.
				{
					value_param = 0;
					if( ar.IsWriting )
					{
						value_param = (int) GetNumericZoneValue( row, aZoneValues, SlpDb.PluTableColumns.StandardTareValue, currentPriceZone );
						value_param = value_param / 10;
						SerializeEmzValueDirect ( ar, value_param );
					}
					else
					{
						value_param = SerializeEmzValueDirect( ar, value_param );
						value_param = value_param * 10;
						SetZoneValue( row, aZoneValues, SlpDb.PluTableColumns.StandardTareValue, currentPriceZone, value_param );
					}
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.StandardTareValue, currentPriceZone );
				}

				SkipEmzValue( ar, 1 );					// Unknown.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Air_Flag, currentPriceZone );	
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Sell_By_Type, currentPriceZone );
				
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Commodity_Code, currentPriceZone );

				// The three fixed-pack tare values go through SerializeAc4000Tare rather than the
				// generic zone serializer; the SR2000 method uses the same calls.
				SerializeAc4000Tare(ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare, currentPriceZone);
				SerializeAc4000Tare(ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare_Value, currentPriceZone);
				SerializeAc4000Tare(ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare_Value_UseCW, currentPriceZone);

				SkipEmzValue( ar, 4 );					// Air Bopp, Air Fixed Tare, Blend...
				
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Barcode_ID, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Label_ID, currentPriceZone );
				SkipEmzValue( ar, 1 );					// Unknown.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Export, currentPriceZone );

				// PluImageFilename is a string column, so it goes through the numeric-string
				// serializer and takes no zone argument.
				SerializeEmzNumStringValue( ar, row, SlpDb.PluTableColumns.PluImageFilename );			// MAP3190 : ImageName; Now string. [Emz Sent First], also PluExtraData.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Use_Cust1_Label_Flag, currentPriceZone );
				SkipEmzValue( ar, 1 );					// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Rotation, currentPriceZone );
				SkipEmzValue( ar, 1 );					// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Multiple_Printing_Flag, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Multiple_Printing_Number, currentPriceZone );
				SkipEmzValue( ar, 1 );					// Unknown.

				// A BC4000 with the Australia version skips five positions here, any other
				// Australia-version scale skips one, and only non-Australia scales serialize
				// Container_Filled_With.
				if( ar.Model == SlpScaleModel.BC4000 && ar.m_nCountryVersion == SlpCountryVersion.Australia )
				{
					SkipEmzValue( ar, 5 );		// Skip original Australian fields.
				}
				else if( ar.m_nCountryVersion == SlpCountryVersion.Australia )
				{
					SkipEmzValue( ar, 1 );		// Skip original Australian fields.
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Container_Filled_With, currentPriceZone );
				}

				// Position counts differ by branch: NZ uses five skips then RdNutrMeat; AC4000 in
				// Indonesia or the Philippines skips nine; USA/Canada uses six skips then two wine
				// grape columns; Taiwan uses nine skips then two transport/month columns; the rest
				// skip six.
				if( ar.m_nCountryVersion == SlpCountryVersion.NZ )
				{
					SkipEmzValue( ar, 5 );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RdNutrMeat, currentPriceZone );
				}
				else
				{
					if( ar.Model == SlpScaleModel.AC4000 &&
						( ar.m_nCountryVersion == SlpCountryVersion.Indonesia ||
						  ar.m_nCountryVersion == SlpCountryVersion.Phillipines ) )
					{
						SkipEmzValue( ar, 9 );
					}
					else if( SlpUtils.IsUsaCanada )
					{
						SkipEmzValue( ar, 6 );
						SerializeEmzValue ( ar, row, aZoneValues, SlpDb.PluTableColumns.Wine_Grape, currentPriceZone );
						SerializeEmzValue ( ar, row, aZoneValues, SlpDb.PluTableColumns.Wine_Grape2, currentPriceZone );
					}
					else if (ar.m_nCountryVersion == SlpCountryVersion.Taiwan )
					{
						SkipEmzValue( ar, 9 );
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.FixedTransport, currentPriceZone );
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.FixedMonth, currentPriceZone );
					}
					else
					{
						SkipEmzValue( ar, 6 );
					}
				}
				// An EU-comms BC4000 adds stacking code and LLP validation after two skipped
				// positions; other scales end this area without them.
				if(ar.Model == SlpScaleModel.BC4000 && SlpUtils.IsEUComms(ar)) // MAP3968
				{
					SkipEmzValue(ar, 2); // Skip original unknown fields.
					SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Stacking_Code, currentPriceZone);
					SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.LLPValidation, currentPriceZone);
				}
				
				// Varies per country ...
				if( SlpUtils.IsSthAmerica )
				{
					if( ar.Model == SlpScaleModel.AC4000 )
					{
						SkipEmzValue( ar, 2 );
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.MasterDescription, currentPriceZone );
					}
					else if( ar.Model == SlpScaleModel.BC4000 && 
							   theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Mexico )
					{ // MAP5568 : Mexico from Direccion General de Normas [DGN].
						SkipEmzValue( ar, 1 );
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.MasterDescription, currentPriceZone );
					}
					else
					{
						SkipEmzValue( ar, 3 );
					}
				}
				// MAP3082 : Reapply.
				if( SlpUtils.IsArgentina )
				{
					SkipEmzValue( ar, 1 );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.MasterDescription, currentPriceZone );	// Argentina from SBA.
				}
				// The Australian Costco AC4000 record ends with a skipped position, preparation
				// and allergen, then cost and market price. When writing, preparation and allergen
				// are derived from the ingredient link rather than taken from row columns.
				if(SlpUtils.IsAusCostco && ar.Model == SlpScaleModel.AC4000) // MAP5102, AusCostco special
				{
					SkipEmzValue(ar, 1); // Unknown.
					if (ar.IsWriting)
					{
						SerializeEmzValueDirect(ar, GetPreparationValue(ingredient_ref));
						SerializeEmzValueDirect(ar, GetAllergenValue(ingredient_ref));
					}
					else
					{
						SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Preparation, currentPriceZone);
						SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Allergen, currentPriceZone);
					}
					SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Cost_price, currentPriceZone);
					SerializeEmzValue(ar, row, aZoneValues, SlpDb.PluTableColumns.Market_price, currentPriceZone);
				}
			}
			catch( Exception ex )
			{
				// The exception is swallowed after logging, so any remaining fields of the record
				// are not processed. A failure while reading is reported as bad data from the
				// scale, and a failure while writing as an internal error.
				theApp.m_EventLog.LogException( ex );
				if( ar.IsReading )
				{
					error_code = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					error_code = SlpErrCode.InternalSoftError;
				}
			}
			return error_code;
		}

		// MAP5534
		public SlpErrCode SerializeScaleDataSr2000( SlpCommsSerialize ar, DataRow row, ArrayList aZoneValues )
		{
			// Handles the SR2000 PLU record in one ordered pass, following the same conventions as
			// the AC4000 method but with its own field order. This includes reference-date values
			// and a fixed set of price and nutrition positions. It returns OK or the error code
			// chosen in the catch block.
			SlpErrCode error_code = SlpErrCode.OK;
			try
			{
				// Serialize Scale Data & GUI data bounded variables.
				int value_param, date_flags, ignoredate_days, ignoredate_months, ignoredate_years,
					refdate_days, refdate_months, useref_date, refdate_flags, sellbyref_date;

				int currentPriceZone = ar.m_Scale.m_nPriceZone;
				// As in the AC4000 method, this is the row's existing ingredient link, read before
				// anything is received. It is used only in branches that run when writing.
				int ingredient_ref = GetNumericValue( row, SlpDb.PluTableColumns.IngredientRef );

				// First ...
				SerializeEmzValue( ar, row, SlpDb.PluTableColumns.Use1_UnitPriceZone1 );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPrice, currentPriceZone );	// Price

				// Unlike the AC4000 helper, this takes the scale id and also yields reference-date
				// values. The record order is flags, days, months, Valid, use-reference flag,
				// reference days, reference months, reference flags, shelf life, years and sell-by
				// reference, so all of them stay in locals until SetSrDateFlags.
				GetSrDateFlags( ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone, out date_flags, out ignoredate_days, out ignoredate_months,
					out ignoredate_years, out refdate_days, out refdate_months, out useref_date, out refdate_flags, out sellbyref_date );
				date_flags = SerializeEmzValueDirect( ar, date_flags );
				ignoredate_days = SerializeEmzValueDirect( ar, ignoredate_days );
				ignoredate_months = SerializeEmzValueDirect( ar, ignoredate_months );

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Valid, currentPriceZone );

				useref_date = SerializeEmzValueDirect( ar, useref_date );
				refdate_days = SerializeEmzValueDirect( ar, refdate_days );
				refdate_months = SerializeEmzValueDirect( ar, refdate_months );
				refdate_flags = SerializeEmzValueDirect( ar, refdate_flags );

				// Only store current data from Scale if Communications or QuickPrice (SavePLUDatebyTime()).
				if( ar.IsWriting && GetNumericZoneValue( row, aZoneValues, SlpDb.PluTableColumns.Use_Std_Shelf_Life, 
					currentPriceZone ) < 2 )
				{
					value_param = 0;
					SerializeEmzValueDirect( ar, value_param ); // Unknown-local field.
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Shelf_Life, currentPriceZone );
				}

				ignoredate_years = SerializeEmzValueDirect( ar, ignoredate_years );
				sellbyref_date = SerializeEmzValueDirect( ar, sellbyref_date );
				// Called only after sellbyref_date, the last of the nine date values, has been
				// received.
				if( ar.IsReading )
				{
					SetSrDateFlags( ar.m_Scale.m_nId, row, aZoneValues, ar.m_Scale.m_nPriceZone, date_flags, ignoredate_days, ignoredate_months,
						ignoredate_years, refdate_days, refdate_months, useref_date, refdate_flags, sellbyref_date );
				}

				SkipEmzValue( ar, 4 );			// DateFlags is DWORD or 4 bytes.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPriceQQ1, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Net_Weight, currentPriceZone );

				SkipEmzValue( ar, 4 );

				// Only Australian Costco writing derives preparation and allergen from the
				// ingredient link. Reading, and writing for anyone else, uses the row's
				// Preparation and Allergen columns.
				if( SlpUtils.IsAusCostco && ar.IsWriting ) // MAP5102, AusCostco special
				{
					SerializeEmzValueDirect( ar, GetPreparationValue( ingredient_ref ) );
					SerializeEmzValueDirect( ar, GetAllergenValue( ingredient_ref ) );
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Preparation, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Allergen, currentPriceZone );
				}
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Cost_price, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Market_price, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.WeightAlteration, currentPriceZone );
				SkipEmzValue( ar, 3 );			// Unknown.

				SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.Coupon );	// (LegacySr2100_PluCoupon)	// From PluGridView.

				SkipEmzValue( ar, 3 );			// Unknown.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.ActivationFlag, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_106_128, currentPriceZone );	// Stored into db but not used by gui.

				SkipEmzValue( ar, 8 );			// Unknown.

				// PLU Number.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.PLU_No, currentPriceZone );

				// Nutrition is sent here only when enabled outside NZ/Australia. NZ/Australia
				// sends it later next to the ingredients link, so this position is skipped for
				// them.
				if( theApp.theSetup.IsNutritionEnabled &&
					!SlpUtils.IsNzAust								// MAP3193
					)
				{
					if( ar.IsWriting )
					{
						SerializeEmzValueDirect(
							ar, GetNutrValue( row, aZoneValues, currentPriceZone ) );
					}
					else
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Nutritional, currentPriceZone );
					}
				}
				else
				{
					SkipEmzValue( ar, 1 );
				}

				SkipEmzValue( ar, 1 );			// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Station, currentPriceZone );
				SerializeEmzValue ( ar, row, aZoneValues, SlpDb.PluTableColumns.Wine_Grape, currentPriceZone );
				SerializeEmzValue ( ar, row, aZoneValues, SlpDb.PluTableColumns.Wine_Grape2, currentPriceZone );

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.UnitPriceQQ2, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.FixedPrice, currentPriceZone );

				// NZ sends RdNutrMeat, a country version whose numeric value is zero sends
				// Unknown_82, and all others send currency, country and wine country. Each branch
				// covers six positions.
				if( ar.m_nCountryVersion == SlpCountryVersion.NZ )
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RdNutrMeat, currentPriceZone );
					SkipEmzValue( ar, 5 );
				}
				else if( (int) ar.m_nCountryVersion == 0 )
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Unknown_82, currentPriceZone );
					SkipEmzValue( ar, 5 );
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.CurrencyFlag, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RdCountry, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.WineCountry, currentPriceZone );
					SkipEmzValue( ar, 3 );
				}

				// The SR2000 description always uses a maximum length of 2049, whatever the
				// country.
				SerializeSr2000Description( ar, row, SlpDb.PluTableColumns.Msg_Matrix_No, 2049 );

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Type, currentPriceZone );

				// Same type-dependent placement of Symbol as in the AC4000 method: type 0 or 3, or
				// Canada with any type other than 1, reads Symbol first; other types read it
				// second. Writing sends Symbol into both positions.
				if ( ar.IsReading )
				{
					int type = GetNumericValue( row, SlpDb.PluTableColumns.Type );

					if( ar.m_nCountryVersion == SlpCountryVersion.Canada &&
						type != 1 )			// Symbol Type like new LLP for any other Plu type.
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
						SkipEmzValue( ar, 1 );							// Unknown.
					}
					else if( type == 0 || type == 3 )
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
						SkipEmzValue( ar, 1 );							// Unknown.
					}
					else
					{
						SkipEmzValue( ar, 1 );							// Unknown.
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
					}
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Symbol, currentPriceZone );
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.StandardTare, currentPriceZone );
				// Tests the row's StandardTare column directly, not the zone value the AC4000
				// method uses. Zero sends or consumes a plain zero, and any other type serializes
				// StandardTareValue unscaled, with no percentage conversion.
				if( GetNumericValue( row, SlpDb.PluTableColumns.StandardTare ) == 0 )
				{
					SerializeEmzValueDirect( ar, 0 );
				}
				else
				{
					SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.StandardTareValue, currentPriceZone );
				}

				SkipEmzValue( ar, 1 );					// Unknown.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Air_Flag, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Sell_By_Type, currentPriceZone );

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Commodity_Code, currentPriceZone );

				SerializeAc4000Tare( ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare, currentPriceZone );
				SerializeAc4000Tare( ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare_Value, currentPriceZone );
				SerializeAc4000Tare( ar, row, aZoneValues, SlpDb.PluTableColumns.Fixed_Pack_Tare_Value_UseCW, currentPriceZone );

				SkipEmzValue( ar, 4 );					// Air Bopp, Air Fixed Tare, Blend...

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Barcode_ID, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Label_ID, currentPriceZone );
				SkipEmzValue( ar, 1 );					// Unknown.
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Export, currentPriceZone );

				SerializeEmzNumStringValue( ar, row, SlpDb.PluTableColumns.PluImageFilename );			// MAP3190 : ImageName; Now string. [Emz Sent First], also PluExtraData.

				SkipEmzValue( ar, 2 );					// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Rotation, currentPriceZone );

				// When writing with vitamins/minerals linked to ExtraMsg1 and a nutrition text
				// value above zero, the ExtraMsg1 position carries the ingredient link. Unlike the
				// AC4000 method, this applies regardless of model.
				if( ar.IsWriting && theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals &&
					theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg1 &&
					GetNutrTextValue( row, aZoneValues, currentPriceZone ) > 0 )
				{
					SerializeEmzValueDirect( ar, ingredient_ref );
				}
				else
				{
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg1 );
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Multiple_Printing_Flag, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Multiple_Printing_Number, currentPriceZone );

				SkipEmzValue( ar, 1 );					// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Container_Filled_With, currentPriceZone );

				SkipEmzValue( ar, 6 );					// Unknown.

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.MasterDescription, currentPriceZone );

				// Both branches make two calls. NZ/Australia sends the ingredients link and
				// nutrition; everyone else sends ExtraMsg2 or the ingredient link, then nutrition
				// label text or ExtraMsg3.
				if( SlpUtils.IsNzAust )
				{
					// MAP3193 : Serialize Ingredients Link.
					SerializeEmzValueDirect(
						ar, GetIngredientsValue( ingredient_ref ) );

					if( ar.IsWriting )
					{
						SerializeEmzValueDirect(
							ar, GetNutrValue( row, aZoneValues, currentPriceZone ) );
					}
					else
					{
						SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Nutritional, currentPriceZone );
					}
				}
				else
				{
					if( ar.IsWriting && theApp.theSetup.m_GeneralSettings.m_bEnableVitaminsMinerals &&
						theApp.theSetup.m_GeneralSettings.m_nVitaminsMineralsLink == SlpDataTableId.ExtraMsg2 &&
						GetNutrTextValue( row, aZoneValues, currentPriceZone ) > 0 )
					{
						SerializeEmzValueDirect( ar, ingredient_ref );
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg2 );
					}

					// With EU comms or the Finland version, this position carries nutrition label
					// text, which is sent from GetNutrTextValue and received into
					// RdNutrExtraLblText.
					if( SlpUtils.IsEUComms() || theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Finland )			// MAP3274 [6346].
					{
						if( ar.IsWriting )
						{
							SerializeEmzValueDirect( ar, GetNutrTextValue( row, aZoneValues, currentPriceZone ) );
						}
						else
						{
							SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RdNutrExtraLblText, currentPriceZone );
						}
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg3 );
					}
				}

				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.Use_Scale_Code, currentPriceZone );
				SerializeEmzValue( ar, row, aZoneValues, SlpDb.PluTableColumns.RefPlu1, currentPriceZone );

				// Here because of BPO+ : MAP3190 : Changed for AC4000 & MapBc 3121.
				if( SlpUtils.IsNzAust )
				{
					// For ZalviMex the ExtraMsg2 slot is written as zero, and on reading the
					// received value is dropped.
					if( SlpUtils.IsZalviMex )
					{
						SerializeEmzValueDirect( ar, 0 );		// Unknown 0
					}
					else
					{
						SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg2 );
					}
					SerializeMappedMsgNoEmz( ar, row, aZoneValues, MsgTextType.ExtraMsg3 );
					SkipEmzValue( ar, 2 );				// Unknown n "\0\0\0\0"
				}
				else
				{
					SkipEmzValue( ar, 4 );
				}
			}
			catch( Exception ex )
			{
				// As in the AC4000 method, the rest of the record is abandoned after the exception
				// is logged, and the error code depends on the direction.
				theApp.m_EventLog.LogException( ex );
				if( ar.IsReading )
				{
					error_code = SlpErrCode.ScaleReceiveDataInvalid;
				}
				else
				{
					error_code = SlpErrCode.InternalSoftError;
				}
			}
			return error_code;
		}
	}
}
