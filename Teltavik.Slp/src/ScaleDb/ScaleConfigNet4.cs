/*
 * Holds the configuration of field lists, sizes and IDs for each scale model and exchanges it with
 * an SlpArchive. SlpSetupNet4ScaleConfig passes its model, a fixed series of size values and its
 * field lists to the archive, then the ID values when the version CheckVersion returns is above
 * 100; the order of these calls is the stored layout. SlpSetupNet4ScaleConfigList holds these
 * configurations, finds one by model, and offers helpers that insert a field value into one of a
 * configuration's lists. Each helper keeps the list sorted by value and returns where the value
 * went.
 */
using Teltavik.Slp.Setup;
using System;

namespace Teltavik.Slp.ScaleDb
{
	// config
	[Serializable]
	public class ScaleConfigNet4CommsField : ISlpSetupItem
	{
		public ConfigNet4FieldType m_nFieldType;
		public int		m_nFieldId;
		public int		m_nSize;

		public ScaleConfigNet4CommsField()
		{
		}

		#region ISlpSetupItem
		/// <summary>
		/// The field type is copied to an int, passed by reference and cast back, so whatever value
		/// the archive leaves in the int becomes the type; the order is type, id, size.
		/// </summary>
		public void SlpSerialize(SlpArchive ar)
		{
			int nFieldType = (int)m_nFieldType;
			ar.SerializeInt32(ref nFieldType);
			m_nFieldType = (ConfigNet4FieldType)nFieldType;

			ar.SerializeInt32(ref m_nFieldId);
			ar.SerializeInt32(ref m_nSize);
		}
		#endregion
	}

	// config
	[Serializable]
	public class SlpSetupNet4ScaleConfig : ISlpSetupItem
	{
		public SlpScaleModel m_nModel = SlpScaleModel.UNI9;

		// some fields needed by SDUB processes, but not
		// used by local applications
		public SlpFieldColumnList	m_aFieldColumns = new SlpFieldColumnList();
		public SlpArrayList			m_aConfigCommsFieldsSystem = new SlpArrayList();
		public SlpArrayList			m_aConfigCommsFieldsAdjust = new SlpArrayList();
		public SlpFieldList			m_aGeneralFieldsSystem = new SlpFieldList();
		public SlpFieldList			m_aGeneralFieldsAdjust = new SlpFieldList();

		/// <summary>
		/// Exchanged with the archive only when the version is above 100, after all the lists;
		/// otherwise SlpSerialize does not touch them.
		/// </summary>
		public int					m_nKeyLockDisplayID;
		public int					m_nKeyLockFunctionID;
		public int					m_nKeyLockStrokeID;
		public int					m_nPluID;
		public int					m_nDataDisDataID;
		public int					m_nDataDisMachineID;
		public int					m_nPresetReportCumuID;
		public int					m_nPresetReportDailyID;
		public int					m_nPresetReportWeeklyID;
		public int					m_nDataStorageTotalID;
		public int					m_nTotalPrintSettingID;

		/// <summary>
		/// Defaults before any archive data is applied; each except m_nDataDisMachineGroupSize goes
		/// through SlpSerialize in declaration order.
		/// </summary>
		public int					m_nKeyLockDisplaySize = 101;
		public int					m_nKeyLockFunctionSize = 401;
		public int					m_nKeyLockStrokeSize = 21;
		public int					m_nPluSize = 80;
		public int					m_nDataDisDataSize = 99;
		public int					m_nDataDisMachineSize = 256;
		public int					m_nDataDisMachineGroupSize = 32;
		public int					m_nPresetReportCumuSize = 80;
		public int					m_nPresetReportDailySize = 80;
		public int					m_nPresetReportWeeklySize = 32;
		public int					m_nDataStorageTotalSize = 16;
		public int					m_nTotalPrintSettingSize = 64;

		// キー
		public SlpArrayList m_aKeyLockDisplayFields = new SlpArrayList();
		public SlpArrayList m_aKeyLockFunctionFields = new SlpArrayList();
		public SlpArrayList m_aKeyLockStrokeFields = new SlpArrayList();
		// 上書きデータ
		public SlpArrayList m_aPluFields = new SlpArrayList();
		// データ配布データ
		public SlpArrayList m_aDataDistributionDataFields = new SlpArrayList();
		// データ配布機器
		public SlpArrayList m_aDataDistributionMachineFields = new SlpArrayList();
		// データ配布機器毎
		public SlpArrayList m_aDataDistributionMachineData = new SlpArrayList();

		public SlpArrayList m_aDataStorageTotalFields = new SlpArrayList();

		public SlpArrayList m_aDataTotalPrintSettingFields = new SlpArrayList();
 
			// 定期プリント設定(積算)
		public	SlpArrayList	m_aPresetReportCumuFields = new SlpArrayList();


		// 定期プリント設定(集計、日報)
		public	SlpArrayList m_aPresetReportDailyFields = new SlpArrayList();

			// 定期プリント設定(集計、週報)
		public	SlpArrayList	m_aPresetReportWeeklyFields = new SlpArrayList();


		public SlpSetupNet4ScaleConfig()
		{
		}

		#region ISlpSetupItem
		public void SlpSerialize( SlpArchive ar )
		{
			// The returned version gates the ID block at the end; every call after this is part of
			// the stored layout, so adding, removing or reordering a call would no longer line up
			// with data already stored.
			int	nVersion = ar.CheckVersion( 101 );

			int	nModel = (int)m_nModel;
			ar.SerializeInt32( ref nModel );
			m_nModel = (SlpScaleModel)nModel;


			ar.SerializeInt32( ref m_nKeyLockDisplaySize );
			ar.SerializeInt32( ref m_nKeyLockFunctionSize );
			ar.SerializeInt32( ref m_nKeyLockStrokeSize );
			ar.SerializeInt32( ref m_nPluSize );
			ar.SerializeInt32( ref m_nDataDisDataSize );
			ar.SerializeInt32( ref m_nDataDisMachineSize );
			ar.SerializeInt32( ref m_nPresetReportCumuSize );
			ar.SerializeInt32( ref m_nPresetReportDailySize );
			ar.SerializeInt32( ref m_nPresetReportWeeklySize );
			ar.SerializeInt32( ref m_nDataStorageTotalSize );
			ar.SerializeInt32( ref m_nTotalPrintSettingSize );

			m_aConfigCommsFieldsSystem.SlpSerialize( ar );
			m_aConfigCommsFieldsAdjust.SlpSerialize( ar );


			// Adjust comes before System here, the reverse of the comms lists above; the order
			// must stay as it is.
			m_aGeneralFieldsAdjust.SlpSerialize( ar );
			m_aGeneralFieldsSystem.SlpSerialize( ar );


			m_aKeyLockDisplayFields.SlpSerialize( ar );
			m_aKeyLockFunctionFields.SlpSerialize( ar );
			m_aKeyLockStrokeFields.SlpSerialize( ar );
			m_aPluFields.SlpSerialize( ar );
			m_aDataDistributionDataFields.SlpSerialize( ar );
			m_aDataDistributionMachineFields.SlpSerialize( ar );
			m_aPresetReportCumuFields.SlpSerialize( ar );
			m_aPresetReportDailyFields.SlpSerialize( ar );
			m_aPresetReportWeeklyFields.SlpSerialize( ar );
			m_aDataStorageTotalFields.SlpSerialize(ar);
			m_aDataTotalPrintSettingFields.SlpSerialize(ar);


			// Placed after every list, so data of version 100 or lower, which lacks the IDs, still
			// lines up with everything before this block.
			if ( nVersion > 100 )
			{
				ar.SerializeInt32( ref m_nKeyLockDisplayID );
				ar.SerializeInt32( ref m_nKeyLockFunctionID );
				ar.SerializeInt32( ref m_nKeyLockStrokeID );
				ar.SerializeInt32( ref m_nPluID );
				ar.SerializeInt32( ref m_nDataDisDataID );
				ar.SerializeInt32(ref m_nDataDisMachineID);
				ar.SerializeInt32( ref m_nPresetReportCumuID );
				ar.SerializeInt32( ref m_nPresetReportDailyID );
				ar.SerializeInt32( ref m_nPresetReportWeeklyID );
				ar.SerializeInt32( ref m_nDataStorageTotalID );
				ar.SerializeInt32( ref m_nTotalPrintSettingID );
			}
		}
		#endregion

		// 追加：データ配布機器毎
		[Serializable]
		public struct m_aDataDisMachineChild
		{
			public	string	_sName;
			public	SlpField	MachineNo;
			public	SlpField	SendFlag;
			public	SlpField	MachineAddr;
		
			/// <summary>
			/// Gives every member a value; a default struct value leaves the three SlpField members
			/// null, so build instances through this constructor before calling SlpSerialize.
			/// </summary>
			public	m_aDataDisMachineChild(int x){
				_sName	= "";
				MachineNo = new SlpField();
				SendFlag = new SlpField();
				MachineAddr = new SlpField();
			}
			
			public	void	Clone()
			{
			
			}
			
			public	void	SlpSerialize( SlpArchive ar )
			{
				// Name first, then number, send flag and address; this order is the stored layout.
				ar.SerializeString( ref _sName );
				MachineNo.SlpSerialize( ar );
				SendFlag.SlpSerialize( ar );
				MachineAddr.SlpSerialize( ar );
			}
			
		}
	}

	/// <summary>
	/// The Add*Field helpers take the configuration to change as an argument; they do not check
	/// that it belongs to this list.
	/// </summary>
	[Serializable]
	public class SlpSetupNet4ScaleConfigList : ISlpSetupItem
	{
		public SlpArrayList m_aScaleConfigSetups = new SlpArrayList();

		public SlpSetupNet4ScaleConfigList()
		{
		}

		public void SlpSerialize(SlpArchive ar)
		{
			// The version value is not used here; the list is the only content after it.
			ar.CheckVersion(100);
			m_aScaleConfigSetups.SlpSerialize(ar);
		}

		// 指定した種類の秤の設定を取得
		public SlpSetupNet4ScaleConfig GetSetupForScale(SlpScaleModel nModel)
		{
			// The foreach casts every element to SlpSetupNet4ScaleConfig, so another type in the
			// list throws InvalidCastException; the first match wins, and null means no entry for
			// the model.
			foreach (SlpSetupNet4ScaleConfig aScaleConfigSetup in m_aScaleConfigSetups)
			{
				if (aScaleConfigSetup.m_nModel == nModel)
					return aScaleConfigSetup;
			}
			return null;
		}

		// Key Lock Display処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddKeyLockDisplayField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Inserts before the first value greater than or equal to the new one, so an ascending
			// list stays ascending: values 2, 5, 9 and a new 5 give index 1 and 2, 5(new), 5, 9,
			// while a new 12 is appended and returns 3; an empty list gives 0. The loop breaks
			// right after Insert, so the enumerator is never advanced over the changed list.
			int nIndex = 0;
			if (config.m_aKeyLockDisplayFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aKeyLockDisplayFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aKeyLockDisplayFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aKeyLockDisplayFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockDisplayFields.Add(fieldValue);
			}

			return nIndex;
		}

		// Key Lock Function処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddKeyLockFunctionField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion as AddKeyLockDisplayField, applied to
			// m_aKeyLockFunctionFields; the index returned is the new element's position.
			int nIndex = 0;
			if (config.m_aKeyLockFunctionFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aKeyLockFunctionFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aKeyLockFunctionFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aKeyLockFunctionFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockFunctionFields.Add(fieldValue);
			}

			return nIndex;
		}

		// Key Lock Stroke  処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddKeyLockStrokeField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aKeyLockStrokeFields; a value equal to existing ones
			// goes in front of them.
			int nIndex = 0;
			if (config.m_aKeyLockStrokeFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aKeyLockStrokeFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aKeyLockStrokeFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aKeyLockStrokeFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockStrokeFields.Add(fieldValue);
			}

			return nIndex;
		}

		// 上書きデータ処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddPluOverwriteField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aPluFields; the list must already be ascending by value
			// for the result to stay sorted.
			int nIndex = 0;
			if (config.m_aPluFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aPluFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPluFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aPluFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPluFields.Add(fieldValue);
			}

			return nIndex;
		}

		// データ配布データ処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddDataDistributionDataField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aDataDistributionDataFields; when appended, the returned
			// index equals the count before the append.
			int nIndex = 0;
			if (config.m_aDataDistributionDataFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aDataDistributionDataFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aDataDistributionDataFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aDataDistributionDataFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aDataDistributionDataFields.Add(fieldValue);
			}

			return nIndex;
		} 

		
		// PresetReport_Cumu　処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddPresetReportCumuField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aPresetReportCumuFields; every element is cast to
			// SlpFieldValue during the scan.
			int nIndex = 0;
			if (config.m_aPresetReportCumuFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aPresetReportCumuFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportCumuFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aPresetReportCumuFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportCumuFields.Add(fieldValue);
			}

			return nIndex;
		}

		// PresetReport_Daily　処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddPresetReportDailyField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aPresetReportDailyFields, returning 0 for an empty list.
			int nIndex = 0;
			if (config.m_aPresetReportDailyFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aPresetReportDailyFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportDailyFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aPresetReportDailyFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportDailyFields.Add(fieldValue);
			}

			return nIndex;
		}


		// PresetReport_Weekly　処理対象を追加
		// 行挿入のためのインデックスを返す
		public int AddPresetReportWeeklyField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			// Same ordered insertion on m_aPresetReportWeeklyFields; equal values go before
			// existing ones.
			int nIndex = 0;
			if (config.m_aPresetReportWeeklyFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aPresetReportWeeklyFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportWeeklyFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aPresetReportWeeklyFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportWeeklyFields.Add(fieldValue);
			}

			return nIndex;
		}

		/// <summary>
		/// Same ordered insertion on m_aDataStorageTotalFields, returning the new element's index.
		/// </summary>
		public int AddDataStorageTotalField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			int nIndex = 0;
			if (config.m_aDataStorageTotalFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aDataStorageTotalFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aDataStorageTotalFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aDataStorageTotalFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aDataStorageTotalFields.Add(fieldValue);
			}

			return nIndex;
		}

		/// <summary>
		/// Same ordered insertion on m_aDataTotalPrintSettingFields; a value larger than all others
		/// is appended and its index equals the previous count.
		/// </summary>
		public int AddTotalPrintSettingField(SlpSetupNet4ScaleConfig config,SlpFieldValue fieldValue)
		{
			int nIndex = 0;
			if (config.m_aDataTotalPrintSettingFields.Count > 0)
			{
				bool bInsert = false;
				// ID順になるように挿入位置を決める
				foreach (SlpFieldValue sf in config.m_aDataTotalPrintSettingFields)
				{
					if (sf.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aDataTotalPrintSettingFields.Insert(nIndex, fieldValue);
						bInsert = true;
						break;
					}
					nIndex++;
				}
				// 全部のフィールドIDより大きいIDの場合
				if (!bInsert)
				{
					config.m_aDataTotalPrintSettingFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aDataTotalPrintSettingFields.Add(fieldValue);
			}

			return nIndex;
		}
}
}
