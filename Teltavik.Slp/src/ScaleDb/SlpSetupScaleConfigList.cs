/*
 * Holds the per-model scale configuration setups and builds or loads their field tables.
 * GetSetupForScale picks a setup by model from m_aScaleConfigSetups, which SlpSerialize passes to
 * the archive after a version check. The Add helpers append SlpField entries to a config's PLU
 * file, general or cassette lists, and AddGenField and AddCommsFiller also append entries to
 * m_aConfigCommsFields, so the order of those calls sets the order of the comms table;
 * MakeDummySetup relies on this to lay out a full default table. LoadLegacySetup reads a legacy
 * binary file, parses each field record with LegacySerializeSlpField, and merges the results into
 * a config's rom switch and PLU lists in ascending order.
 */
using System;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpSetupScaleConfigList: ISlpSetupItem
	{
		/// <summary>
		/// Setups searched by model in GetSetupForScale; each element must be an
		/// SlpSetupScaleConfig, since the foreach there casts every element to that type.
		/// </summary>
		public SlpArrayList m_aScaleConfigSetups = new SlpArrayList();

		public SlpSetupScaleConfigList()
		{
		}

		#region ISlpSetupItem members

		public void SlpSerialize(SlpArchive ar)
		{
			// The version check comes before the list, so reads and writes must keep this same
			// order of calls.
			ar.CheckVersion(100);
			
			m_aScaleConfigSetups.SlpSerialize(ar);
		}
		#endregion

		/// <summary>
		/// Linear search that returns the first setup whose model matches, or null when none does,
		/// so callers must check for null. With duplicate models only the earliest one in the list
		/// is ever found.
		/// </summary>
		public SlpSetupScaleConfig GetSetupForScale(SlpScaleModel nModel)
		{
			foreach(SlpSetupScaleConfig config in m_aScaleConfigSetups)
			{
				if (config.m_nModel == nModel)
				{
					return config;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Keeps the config's PLU file list in ascending m_nValue order by inserting before the
		/// first entry whose value is equal or greater, so a duplicate goes ahead of the existing
		/// one. Example: with values 2, 5, 9, a new 6 returns 2 and gives 2, 5, 6, 9; a new 12 is
		/// appended and returns 3, the old count. An empty list returns 0.
		/// </summary>
		public int AddPluFileField(SlpSetupScaleConfig config, SlpFieldValue fieldValue)
		{
			int indexToUse = 0;

			if (config.m_aPluFileFields.Count > 0)
			{
				bool fInserted = false;
				foreach(SlpFieldValue thisFieldVal in config.m_aPluFileFields)
				{
					if (thisFieldVal.m_nValue >= fieldValue.m_nValue)
					{
						// The loop breaks right after Insert, so enumeration never resumes over
						// the changed list.
						config.m_aPluFileFields.Insert(indexToUse, fieldValue);
						fInserted = true;
						break;
					}
					++indexToUse;
				}
				// Reached when every value is smaller; indexToUse then equals the old count, which
				// is the appended item's index.
				if (!fInserted)
				{
					config.m_aPluFileFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPluFileFields.Add(fieldValue);
			}
			
			return indexToUse; // return index of field
		}

		/// <summary>
		/// Builds a two-choice field whose id and sequence number both equal fieldValue.m_nValue
		/// and appends it to the given list's m_aFields. Unlike the other overloads, it neither
		/// sorts nor touches a config.
		/// </summary>
		public void AddPluFileField(SlpFieldList m_aPluFileFields, SlpFieldValue fieldValue, ConfigUiPage nPageNo)
		{
			SlpField fieldToAdd = new SlpField(2);

			// initialise the field
			fieldToAdd.m_nId = fieldValue.m_nValue;
			fieldToAdd.m_sName = fieldValue.m_sName;
			fieldToAdd.m_nSeqNo = fieldValue.m_nValue;
			fieldToAdd.m_bIsBcd = true;
			// Flag slot 0 holds the page as an int; LoadLegacySetup puts 5 and AddCassetteField
			// puts 7 in the same slot.
			fieldToAdd.SetFlag(0, (int)nPageNo);
			fieldToAdd.m_bIsDisplay = true;
			
			// add the two values
			SlpFieldValue thisValue = new SlpFieldValue();
			// The choice list is always Disable at 0 followed by Enable at 1, which makes the
			// field an on/off switch.
			thisValue.m_nValue = 0;
			thisValue.m_sName = "Disable";
			fieldToAdd.m_aValues.Add(thisValue);
			
			thisValue = new SlpFieldValue();
			thisValue.m_nValue = 1;
			thisValue.m_sName = "Enable";
			fieldToAdd.m_aValues.Add(thisValue);

			// add to the list
			m_aPluFileFields.m_aFields.Add(fieldToAdd);
		}

		/// <summary>
		/// Builds the same two-choice PLU file field as the overload above, but takes the id from
		/// nFieldType, records nSize and inserts into the config's PLU list in ascending m_nSeqNo
		/// order.
		/// </summary>
		public void AddPluFileField(SlpSetupScaleConfig config, CONFIG_FIELDS nFieldType, SlpFieldValue fieldValue, ConfigUiPage nPageNo, int nSize)
		{
			SlpField fieldToAdd = new SlpField(2);

			int useId = (int)nFieldType;
			
			// UserDefined ids must not collide, so the start value is raised past every id at or
			// above it. Because useId only grows, the result is the larger of the enum value and
			// the highest such id plus one. Example: starting at 7 with ids 9 then 7, the 9 raises
			// it to 10 and the 7 leaves it there.
			if (nFieldType == CONFIG_FIELDS.UserDefined)
			{
				foreach(SlpField thisField in config.m_aPluFileFields)
				{
					if (thisField.m_nId >= useId)
					{
						useId = thisField.m_nId+1;
					}
				}
			}
			
			// initialise the field
			fieldToAdd.m_nId = useId;
			fieldToAdd.m_sName = fieldValue.m_sName;
			fieldToAdd.m_nSeqNo = fieldValue.m_nValue;
			fieldToAdd.m_bIsBcd = true;
			fieldToAdd.SetFlag(0, (int)nPageNo);
			fieldToAdd.m_bIsDisplay = true;

			// add the two values
			SlpFieldValue thisValue = new SlpFieldValue();
			thisValue.m_nValue = 0;
			thisValue.m_sName = "Disable";
			fieldToAdd.m_aValues.Add(thisValue);
			
			thisValue = new SlpFieldValue();
			thisValue.m_nValue = 1;
			thisValue.m_sName = "Enable";
			fieldToAdd.m_aValues.Add(thisValue);
			
			fieldToAdd.m_nSize = nSize;
			// This replaces the name copied from fieldValue above, so the stored name is the enum
			// member's name, for example UserDefined for every user-defined field.
			fieldToAdd.m_sName = nFieldType.ToString();
			
			// add to sorted list
			if (config.m_aPluFileFields.Count > 0)
			{
				int indexToUse = 0;
				bool fInserted = false;
				foreach(SlpField thisField in config.m_aPluFileFields)
				{
					// An equal sequence number inserts ahead of the existing entry, so the newest
					// of a tie comes first.
					if (thisField.m_nSeqNo >= fieldToAdd.m_nSeqNo)
					{
						config.m_aPluFileFields.Insert(indexToUse, fieldToAdd);
						fInserted = true;
						break;
					}
					++indexToUse;
				}
				if (!fInserted)
				{
					config.m_aPluFileFields.Add(fieldToAdd);
				}
			}
			else
			{
				// add it to end of list
				config.m_aPluFileFields.Add(fieldToAdd);
			}
		}

		/// <summary>
		/// Appends a general field with a derived id to m_aGeneralFields and a General entry with
		/// the same id and size to the comms table. Neither list is sorted, so the call order fixes
		/// the order of both.
		/// </summary>
		public void AddGenField(SlpSetupScaleConfig config, CONFIG_FIELDS nFieldType, bool bIsBcd, ConfigUiPage nPageNo, int nSize, dbType nType)
		{
			SlpField fieldToAdd = new SlpField(2);
			
			int useId = (int)nFieldType;
			if (nFieldType == CONFIG_FIELDS.UserDefined)
			{
				foreach(SlpField thisField in config.m_aGeneralFields.m_aFields)
				{
					if (thisField.m_nId >= useId)
					{
						useId = thisField.m_nId+1;
					}
				}
			}

			// initialise the field
			fieldToAdd.m_nId = useId;
			fieldToAdd.m_bIsBcd = true;
			fieldToAdd.SetFlag(0, (int)nPageNo);
			fieldToAdd.m_nType = nType;
			fieldToAdd.m_nSize = nSize;
			// The name comes only from the enum, so two UserDefined fields share a name even
			// though their ids differ.
			fieldToAdd.m_sName = nFieldType.ToString();
			
			config.m_aGeneralFields.m_aFields.Add(fieldToAdd);

			// add to comms table
			ScaleConfigCommsField thisGenField = new ScaleConfigCommsField();

			// The comms entry refers back to the field by this id, which for UserDefined is the
			// raised one.
			thisGenField.m_nFieldId = useId;
			thisGenField.m_nFieldType = ConfigFieldType.General;
			thisGenField.m_nSize = nSize;

			config.m_aConfigCommsFields.Add(thisGenField);
		}

		/// <summary>
		/// Appends a cassette field to m_aCassetteFields. Its id follows the same UserDefined rule,
		/// and its name and sequence number come from fieldValue. Unlike AddGenField, it adds
		/// nothing to the comms table.
		/// </summary>
		public void AddCassetteField(SlpSetupScaleConfig config, CONFIG_FIELDS nFieldType, int nSize, SlpFieldValue fieldValue)
		{
			SlpField fieldToAdd = new SlpField(2);
			
			int useId = (int)nFieldType;
			if (nFieldType == CONFIG_FIELDS.UserDefined)
			{
				foreach(SlpField thisField in config.m_aCassetteFields.m_aFields)
				{
					if (thisField.m_nId >= useId)
					{
						useId = thisField.m_nId+1;
					}
				}
			}

			// initialise the field
			fieldToAdd.m_nId = useId;
			fieldToAdd.m_sName = fieldValue.m_sName;
			fieldToAdd.m_nSeqNo = fieldValue.m_nValue;
			fieldToAdd.m_bIsDisplay = true;
			fieldToAdd.m_bIsBcd = true;
			// Flag slot 0 is fixed at 7 here rather than taken from a page argument.
			fieldToAdd.SetFlag(0, 7);
			
			config.m_aCassetteFields.m_aFields.Add(fieldToAdd);
		}

		/// <summary>
		/// Appends a Filler entry with id 0 that reserves nSize in the comms layout with no field
		/// behind it; only its position and size matter.
		/// </summary>
		public void AddCommsFiller(SlpSetupScaleConfig config, int nSize)
		{
			ScaleConfigCommsField thisGenField = new ScaleConfigCommsField();

			thisGenField.m_nFieldId = 0;
			thisGenField.m_nFieldType = ConfigFieldType.Filler;
			thisGenField.m_nSize = nSize;

			config.m_aConfigCommsFields.Add(thisGenField);
		}

		/// <summary>
		/// Builds a fresh config whose comms table is the whole sequence of general fields, fillers
		/// and marker entries in call order. Inserting, removing or reordering any call below
		/// shifts every later entry of the layout. Example: the first eight general fields have
		/// sizes 2, 2, 1, 1, 1, 2, 1, 1, which total 11, and the filler after them brings the block
		/// to 29.
		/// </summary>
		public SlpSetupScaleConfig MakeDummySetup()
		{
			SlpSetupScaleConfig config = new SlpSetupScaleConfig();
			
			// first field is the rom switch
			ScaleConfigCommsField genField = new ScaleConfigCommsField();

			genField.m_nFieldId = 0;
			// The table opens with a RomSwitch marker of size 0. Like the PluFile and Cassette
			// markers, it goes only into the comms table and has no entry in the general field
			// list.
			genField.m_nFieldType = ConfigFieldType.RomSwitch;
			genField.m_nSize = 0;

			config.m_aConfigCommsFields.Add(genField);

			// add the fields to the lists
			AddGenField(config, CONFIG_FIELDS.PosFlag						, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			
			AddGenField(config, CONFIG_FIELDS.TenDigitFlag					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.BarcodeType					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpBarCodeType
			AddGenField(config, CONFIG_FIELDS.PoscodeType					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPosCodeType
			AddGenField(config, CONFIG_FIELDS.BarcodeTypeITF				, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpBarCodeTypeITF
			AddGenField(config, CONFIG_FIELDS.ManufactureCode				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.MachineNo						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				
			AddGenField(config, CONFIG_FIELDS.BarcodeTypeITF22				, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpBarCodeTypeITF22
			AddCommsFiller(config, 18);																									// Unknown - zero filled
																											// Note: These look like 4 as unsigned
																											// numbers - however they are always 0
			AddGenField(config, CONFIG_FIELDS.PositionJan08					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPosValue
			AddGenField(config, CONFIG_FIELDS.PositionJan13					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPosValue
			AddGenField(config, CONFIG_FIELDS.PositionDept					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPosValue
			AddGenField(config, CONFIG_FIELDS.PositionGroup					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPosValue
			AddCommsFiller(config, 18);																									// Unknown - zero filled

			AddGenField(config, CONFIG_FIELDS.DateFlag1						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// Note: This is not in manual or setup page, but is in the printer
			AddGenField(config, CONFIG_FIELDS.ShelfLife						, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.PackedTimeFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.ExpiryTimeFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.BestBeforeFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// Note: This is not in manual, but is in the printer
			AddGenField(config, CONFIG_FIELDS.BestBeforeDate				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This is not in manual, but is in the printer
			AddGenField(config, CONFIG_FIELDS.UnitType						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// Note: This is not in manual, but is in the printer
			AddGenField(config, CONFIG_FIELDS.TareSelFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// Note: This is not in manual, but is in the printer
			AddGenField(config, CONFIG_FIELDS.StoreNo						, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.SafeHandlingFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.Logo1							, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.Logo2							, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.SafeHandlingImage				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned values
			AddCommsFiller(config, 6);		

			AddGenField(config, CONFIG_FIELDS.PackDateFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddCommsFiller(config, 20);		

			AddGenField(config, CONFIG_FIELDS.PriceFlag						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPrintSetupFlg
			AddGenField(config, CONFIG_FIELDS.UnitPriceFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPrintSetupFlg
			AddGenField(config, CONFIG_FIELDS.WeightFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPrintSetupFlg
			AddGenField(config, CONFIG_FIELDS.TareFlag						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPrintSetupFlg
			AddCommsFiller(config, 20);																									// Unknown

			genField = new ScaleConfigCommsField();

			genField.m_nFieldId = 0;
			genField.m_nFieldType = ConfigFieldType.PluFile;
			genField.m_nSize = 50;/* Must be 50 */

			config.m_aConfigCommsFields.Add(genField);

			AddCommsFiller(config, 2);		

			AddGenField(config, CONFIG_FIELDS.TotalSumUpFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpTotalSumUpFlags
			AddGenField(config, CONFIG_FIELDS.ForcedTareFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.OpenPrice						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpTriFlg

			AddGenField(config, CONFIG_FIELDS.DefaultPLU					, true	, ConfigUiPage.SetupPage, 4, dbType.dbInteger);				// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.ContLblPrintFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.StoreAddrPrintFlag			, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.TitlePrintFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.HeadCheck						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.WeeklyTotals					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.MonthlyTotals					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.StoreNoFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.MachineNoFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.BatchTotals					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);
			AddGenField(config, CONFIG_FIELDS.SecondPrintFmt				, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// SlpPrtFmt
			AddGenField(config, CONFIG_FIELDS.TotalsFmt1					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// SlpPrtFmt
			AddGenField(config, CONFIG_FIELDS.TotalsFmt2					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// SlpPrtFmt

			AddCommsFiller(config, 2);

			AddGenField(config, CONFIG_FIELDS.LoginName						, false	, ConfigUiPage.SetupPage, 14, dbType.dbText);				// Note: This is character data - type?
			AddGenField(config, CONFIG_FIELDS.LoginPassword					, false	, ConfigUiPage.SetupPage, 14, dbType.dbText);				// Note: This is character data - type?
			AddGenField(config, CONFIG_FIELDS.IpAddr						, false	, ConfigUiPage.SetupPage, 4, dbType.dbInteger);				// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.Gateway						, false	, ConfigUiPage.SetupPage, 4, dbType.dbInteger);				// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.SubNetMask					, false	, ConfigUiPage.SetupPage, 4, dbType.dbInteger);				// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.Server						, false	, ConfigUiPage.SetupPage, 4, dbType.dbInteger);				// Note: This should be an unsigned values
			AddGenField(config, CONFIG_FIELDS.EthernetMode					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// SlpEthernetMode
			AddGenField(config, CONFIG_FIELDS.MacAddr						, false	, ConfigUiPage.SetupPage, 6, dbType.dbLongBinary);				// Note: This is character data - type?
	
			AddGenField(config, CONFIG_FIELDS.Dhcp							, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				// SlpDhcp

			AddCommsFiller(config, 19);		

			AddGenField(config, CONFIG_FIELDS.PeelSensorFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime


			AddCommsFiller(config, 20);

			AddGenField(config, CONFIG_FIELDS.PLURegFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.CommodityFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.PresetKeyFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.StoreAddress					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.DateFlag2						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.ExtraMessage					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.DefaultPLUFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.ItemList						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.RS232CComm					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.ExtraMsg2						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.CouponMsg						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.ExtraMsg3						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.TCPIPComm						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.Operator						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.TitleMsg						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.AdvertMsg						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.DeptName						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.GroupName						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.Nutrition						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.PopMsg						, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddCommsFiller(config, 2);		

			AddGenField(config, CONFIG_FIELDS.ItemClearTimer				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.FuncKeyFlags					, false	, ConfigUiPage.SetupPage, 10, dbType.dbLongBinary);				// Note: This is bitfield data - type?
			AddCommsFiller(config, 10);		

			AddGenField(config, CONFIG_FIELDS.Password						, true	, ConfigUiPage.SetupPage, 3, dbType.dbInteger);				// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.RegModePassword				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.TotalModePassword				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.SubModePassword				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.SetupModePassword				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.TarePassword					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddCommsFiller(config, 17);		

			AddGenField(config, CONFIG_FIELDS.MachineType					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpMachineType
			AddGenField(config, CONFIG_FIELDS.RoundingFlag					, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.BarCodeDataFlag				, false	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpPickTime
			AddGenField(config, CONFIG_FIELDS.FixedLogoNo					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddCommsFiller(config, 4);		

			// Note: Can't find these in the setup
			AddGenField(config, CONFIG_FIELDS.SubTotalFormatNo				, true	, ConfigUiPage.SetupPage, 1, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.LabelFormatNo					, true	, ConfigUiPage.SetupPage, 1, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.LabelLength					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.LabelWidth					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.LabelSensor					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value
			AddGenField(config, CONFIG_FIELDS.PeelSensorDist				, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);			// Note: This should be an unsigned value

			AddGenField(config, CONFIG_FIELDS.SelectedCassette				, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);				//SlpCassette

			genField = new ScaleConfigCommsField();

			genField.m_nFieldId = 0;
			// Cassette marker of size 0; the DST fields after it are the last entries of the
			// table.
			genField.m_nFieldType = ConfigFieldType.Cassette;
			genField.m_nSize = 0;

			config.m_aConfigCommsFields.Add(genField);

			// Single Field
			// DST TIME
			// Note: This should be an unsigned value for the year!
			// Note: These should all be an unsigned value
			AddGenField(config, CONFIG_FIELDS.DstOffset						, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);					// Signed
			AddGenField(config, CONFIG_FIELDS.DstStartYear					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);					// Only 16b needed
			AddGenField(config, CONFIG_FIELDS.DstStartMon					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);						// 1
			AddGenField(config, CONFIG_FIELDS.DstStartDay					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);						// 1
			AddGenField(config, CONFIG_FIELDS.DstStartHour					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);					
			AddGenField(config, CONFIG_FIELDS.DstStartMin					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);					
			AddGenField(config, CONFIG_FIELDS.DstEndYear					, true	, ConfigUiPage.SetupPage, 2, dbType.dbShortInt);					// Only 16b needed
			AddGenField(config, CONFIG_FIELDS.DstEndMon						, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);						// 1
			AddGenField(config, CONFIG_FIELDS.DstEndDay						, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);						// 1
			AddGenField(config, CONFIG_FIELDS.DstEndHour					, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);					
			AddGenField(config, CONFIG_FIELDS.DstEndMin						, true	, ConfigUiPage.SetupPage, 1, dbType.dbByte);					

			return config;
		}

		/// <summary>
		/// Parses one field record from buffer at nOffset into slpField and leaves nOffset just
		/// past it, so calls can be chained over consecutive records. Read order: skipped length,
		/// name, default value, skipped index, min, max, edit width, decimal digits, the display,
		/// print and flag words, id, then the value list. It returns OK on every path; a truncated
		/// buffer makes indexing or GetChars throw instead.
		/// </summary>
		public SlpErrCode LegacySerializeSlpField(System.Text.Encoding encoding, SlpField slpField, byte[] buffer, ref int nOffset)
		{
		    SlpErrCode nRet = SlpErrCode.OK;
		
		    int	nLen;
		    int	nFlags;
		
		    nOffset += 2;				// increment for length field
		
		    // Names carry a one-byte length prefix, so at most 255 bytes are decoded with the
		    // given encoding.
		    nLen        = (int)buffer[nOffset++];
		    slpField.m_sName = new string(encoding.GetChars(buffer, nOffset, nLen));
		    nOffset    += nLen;
		
		    // Al2Num and As2Num advance nOffset themselves, so only the skipped parts are added
		    // here by hand.
		    slpField.m_nDefaultValue	= Utils.SlpConvert.Al2Num(buffer, ref nOffset);
		    nOffset	     += 2;      /* skip defidx */
		
		    slpField.m_nMinValue      	= Utils.SlpConvert.Al2Num(buffer, ref nOffset);
		    slpField.m_nMaxValue      	= Utils.SlpConvert.Al2Num(buffer, ref nOffset);
		
		    slpField.m_nEditWidth     	= Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    slpField.m_nDecPtDigits   	= Utils.SlpConvert.As2Num(buffer, ref nOffset);

		    nFlags                    	= Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    // Only zero gives false; any other stored value sets the flag.
		    slpField.m_bIsDisplay     	= nFlags != 0;
		    
		    nFlags                      = Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    slpField.m_bIsPrint         = nFlags != 0;
		    
		    nFlags                      = Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    // The third flag word is kept raw in flag slot 1 rather than reduced to a bool.
		    slpField.SetFlag(1, nFlags);
		    
		    slpField.m_nId              = Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    // Ids of 1000 or more are reduced once: 1012 becomes 12, and 2500 becomes 1500.
		    if (slpField.m_nId >= 1000)
		    {
		    	slpField.m_nId -= 1000;
		    }
		    
		    // Each of the nCount entries is a skipped node index, a value and a length-prefixed
		    // name; a count of zero or less reads nothing.
		    int nCount                  = Utils.SlpConvert.As2Num(buffer, ref nOffset);
		    int index;
		    for(index = 0; index < nCount; ++index)
		    {
		        SlpFieldValue fieldValue = new SlpFieldValue();
		
		        nOffset += 2;      /* skip node index */
		
			    fieldValue.m_nValue = Utils.SlpConvert.Al2Num(buffer, ref nOffset);
				nLen		        = (int)buffer[nOffset++];
		   	    fieldValue.m_sName  = new string(encoding.GetChars(buffer, nOffset, nLen));
				nOffset            += nLen;
		
		        slpField.m_aValues.Add(fieldValue);
		    }
		
		    return nRet;
		}

		/// <summary>
		/// Reads a legacy setup file and merges it into config. The file holds a counted run of
		/// field records that update or extend m_aRomSwitchFields, then a counted run of PLU
		/// entries that replace m_aPluFileFields. Records beyond the config's rom switch or PLU
		/// size are read and then dropped. The method returns OK on every path; file or parse
		/// errors surface as exceptions.
		/// </summary>
		public SlpErrCode LoadLegacySetup(string sFileName, SlpSetupScaleConfig config)
		{
			SlpErrCode nRet = SlpErrCode.OK;
			System.IO.FileStream fileStream = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			int fileSize = (int)fileStream.Length;
			byte[] buffer = new byte[fileSize];
			// The whole file is loaded in one read and the stream is closed before parsing, so all
			// later work uses buffer alone.
			fileStream.Read(buffer, 0, fileSize);
			fileStream.Close();

			// Names are decoded with the encoding for the country version in the global app setup,
			// so the result depends on that setting at load time.
			System.Text.Encoding encoding = Utils.SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);			
			
			int nOffset = 0;
			int nSetupFields  = Utils.SlpConvert.As2Num(buffer, ref nOffset);		    
			// A count of zero or less skips this section.
			while(nSetupFields > 0)
			{
				// The value is read only to move nOffset past it.
				Utils.SlpConvert.As2Num(buffer, ref nOffset); // struct byte count - unused
			    SlpField slpField = new SlpField(2);
			    // The record is parsed before the range test below, so a skipped record is still
			    // consumed and nOffset ends up on the next one.
			    LegacySerializeSlpField(encoding, slpField, buffer, ref nOffset);
			    // LegacySerializeSlpField fills only flag slot 1, so setting slot 0 to 5 after the
			    // parse does not clash with it.
			    slpField.SetFlag(0, 5);
			    
			    // skip fields beyond the rom switch table
			    if (slpField.m_nId >= config.m_nRomSwitchSize)
			    {
			    	// The skip path decrements the count itself because continue bypasses the
			    	// decrement at the end of the loop. Without it the count would be off and
			    	// parsing would run past the section.
			    	--nSetupFields;
			    	continue;
			    }
			    
			    // An id already in the table is updated in place by Copy and keeps its position. A
			    // new id is inserted in ascending id order; for example, id 4 inserted into ids 2,
			    // 5 lands between them.
			    SlpField existingField = config.m_aRomSwitchFields.GetSlpField(slpField.m_nId);
			    if (existingField == null)
			    {
			    	// not in table - add it in sorted order
					if (config.m_aRomSwitchFields.m_aFields.Count > 0)
					{
						int indexToUse = 0;
						bool fInserted = false;
						foreach(SlpField thisField in config.m_aRomSwitchFields.m_aFields)
						{
							if (thisField.m_nId >= slpField.m_nId)
							{
								config.m_aRomSwitchFields.m_aFields.Insert(indexToUse, slpField);
								fInserted = true;
								break;
							}
							++indexToUse;
						}
						if (!fInserted)
						{
							config.m_aRomSwitchFields.m_aFields.Add(slpField);
						}
					}
					else
					{
						// add it to end of list
						config.m_aRomSwitchFields.m_aFields.Add(slpField);
					}
			    }
			    else
			    {
			    	existingField.Copy(slpField);
			    }
			    
			    nSetupFields--;
			}
			
			nSetupFields = Utils.SlpConvert.As2Num(buffer, ref nOffset);		    
			// The PLU list is cleared only when the file has entries, so a zero count leaves the
			// existing list untouched. Rom switch fields, by contrast, are merged and never
			// cleared.
			if (nSetupFields > 0)
			{
				config.m_aPluFileFields.Clear();
			}
			
			while(nSetupFields > 0)					
			{
				// This leading word is read and discarded, and two more two-byte words are skipped
				// around the value below; only the value and the name are kept.
				Utils.SlpConvert.As2Num(buffer, ref nOffset);

				SlpFieldValue fieldValue = new SlpFieldValue();
				nOffset += 2; // struct byte count - unused
				fieldValue.m_nValue = Utils.SlpConvert.As2Num(buffer, ref nOffset);
				nOffset += 2; // another struct byte count - unused
				int nLen = (int)buffer[nOffset];
				nOffset++;
				fieldValue.m_sName = new string(encoding.GetChars(buffer, nOffset, nLen));
				nOffset += nLen;

			    // Entries at or past m_nPluFileSize are dropped after being read, which keeps
			    // nOffset aligned. The count is decremented here because continue skips the
			    // decrement at the end.
			    if (fieldValue.m_nValue >= config.m_nPluFileSize)
			    {
			    	--nSetupFields;
			    	continue;
			    }

			    // add to sorted list
				if (config.m_aPluFileFields.Count > 0)
				{
					int indexToUse = 0;
					bool fInserted = false;
					foreach(SlpFieldValue thisField in config.m_aPluFileFields)
					{
						// An equal value inserts ahead of the existing entry, so duplicates are
						// kept side by side rather than merged as in the rom switch section.
						if (thisField.m_nValue >= fieldValue.m_nValue)
						{
							config.m_aPluFileFields.Insert(indexToUse, fieldValue);
							fInserted = true;
							break;
						}
						++indexToUse;
					}
					if (!fInserted)
					{
						config.m_aPluFileFields.Add(fieldValue);
					}
				}
				else
				{
					// add it to end of list
					config.m_aPluFileFields.Add(fieldValue);
				}
		    
			    nSetupFields--;
			}

			return nRet;
		}
	}
}
