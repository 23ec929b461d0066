/*
 * Lays out imported PLUs as keys on automatic preset keyboards, decides whether that layout step
 * is needed, keeps an import queue sorted, and builds bitmap send commands for scales.
 * DoAutomatedPresetKey walks aRecords and aOps in step, finds the columns it needs through
 * m_aImpFields, and edits in-memory preset key data cached per keyboard number. It then writes
 * that data back with UpdateChildRows and can delete and resend the changed keyboard areas on
 * matching scales. CheckDoAutomatedPresetKey uses the same column scan and compares imported
 * values with stored PLU rows. PrioritySortInsert keeps four parallel lists aligned, and the
 * bitmap helpers append SlpScaleCmd objects to a list the caller owns.
 */
using System;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using Teltavik.Slp.Setup;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.AppLogic
{
	public partial class TextImport
	{
		/// <summary>
		/// Set Preset Key Layouts Automatically
		/// </summary>
		public SlpErrCode
		DoAutomatedPresetKey(ArrayList aRecords, ArrayList aOps, ImportProgressShow progress)
		{
			// The finish message at the end is logged only on paths that reach it; the early error
			// returns leave without it.
			string strMessage = ResourceManage.GetString("start automated preset key layout.");
			SlpClient.m_EventLog.LogMessage(strMessage);

			SlpErrCode nRet = SlpErrCode.OK;

			// A missing table throws, while a table that yields no data makes the method return
			// MissingRow.
			SlpDbTable						PluTable							= m_SlpClient.GetTable(SlpDataTableId.PLU);
			SlpDbTable						PresetKeyboardSetupTable			= m_SlpClient.GetTable(SlpDataTableId.SLP_DT_PRESET_KEYBOARD_SETUP);
			SlpDbTable						PresetKeyDataTable					= m_SlpClient.GetTable(SlpDataTableId.SLP_DT_PRESET_KEYDATA);
			SlpDbTable						PresetKeyLayoutKeyTable				= m_SlpClient.GetTable(SlpDataTableId.SLP_DT_PRESET_KEYLAYOUTKEY);
			SlpDbTable						PresetKeyLayoutNoTable				= m_SlpClient.GetTable(SlpDataTableId.SLP_DT_PRESET_KEYLAYOUTNO);
			DataTable						PluDataTable						= null;
			DataTable						PresetKeyboardSetupDataTable		= null;
			DataTable						PresetKeyDataDataTable				= null;
			DataTable						PresetKeyLayoutKeyDataTable			= null;
			DataTable						PresetKeyLayoutNoDataTable			= null;

			if (PluTable == null) 						throw new Exception(string.Format("slpClient.GetTable({0}) returned null", (int)SlpDataTableId.PLU));
			if (PresetKeyboardSetupTable == null)		throw new Exception(string.Format("slpClient.GetTable({0}) returned null", (int)SlpDataTableId.SLP_DT_PRESET_KEYBOARD_SETUP));
			if (PresetKeyDataTable == null)				throw new Exception(string.Format("slpClient.GetTable({0}) returned null", (int)SlpDataTableId.SLP_DT_PRESET_KEYDATA));
			if (PresetKeyLayoutKeyTable == null)		throw new Exception(string.Format("slpClient.GetTable({0}) returned null", (int)SlpDataTableId.SLP_DT_PRESET_KEYLAYOUTKEY));
			if (PresetKeyLayoutNoTable == null)			throw new Exception(string.Format("slpClient.GetTable({0}) returned null", (int)SlpDataTableId.SLP_DT_PRESET_KEYLAYOUTNO));

			// Only the PLU and keyboard setup data are loaded once here; layout-number, key-data
			// and layout-key data are loaded per keyboard inside the record loop.
			PluTable.Get(out PluDataTable);
			if (PluDataTable == null)					return SlpErrCode.MissingRow;
			PresetKeyboardSetupTable.Get(out PresetKeyboardSetupDataTable);
			if (PresetKeyboardSetupDataTable == null)	return SlpErrCode.MissingRow;

			// Get applicable preset key layouts
			DataRow[] PresetKeyboardSetupRows = PresetKeyboardSetupDataTable.Select("IsAutoLayout = 1", "KeyboardNo, KeyAreaType");
			// Only setups flagged IsAutoLayout = 1 are used, ordered by KeyboardNo then
			// KeyAreaType; with none, the method logs and returns OK without changing anything.
			if (PresetKeyboardSetupRows.Length == 0)
			{
				strMessage = ResourceManage.GetString("Applicable preset key layout data were not found.");
				SlpClient.m_EventLog.LogMessage(strMessage);
				return SlpErrCode.OK;
			}

			// Get import field index
			int nCtrlFlagIdx		= -1;
			// nCount is incremented for every slot, including null entries, but command,
			// price-zone and price-master fields leave through continue before the increment, so
			// they take no record position. Example: fields [command, field 0, field 68] give
			// nPluNoIdx 0 and nCtrlFlagIdx 1.
			int nPluNoIdx			= -1;
			int nPresetKeyGroupIdx	= -1;
			int nCount				= 0;
			foreach (ImportField dImportField in m_aImpFields)
			{
				if (dImportField != null)
				{
					if (dImportField.m_bIsCommand || dImportField.m_bIsPriceZone || dImportField.m_bIsPriceZoneFlag || dImportField.m_bIsPriceMaster)
					{
						continue;
					}
					if (dImportField.IsDataField)
					{
						switch(dImportField.m_DbField.m_nFieldId)
						{
							case 0:
								nPluNoIdx			= nCount;
								break;
							case 68:
								nCtrlFlagIdx		= nCount;
								break;
							case 172:
								nPresetKeyGroupIdx	= nCount;
								break;
						}
					}
				}
				nCount++;
			}
			// Without a column for field 0, no record can be matched to a PLU, so the method stops
			// with NoRecordNumber.
			if (nPluNoIdx == -1)
			{
				return SlpErrCode.NoRecordNumber;
			}

			// Get preset key layout
			Dictionary<int, DataTable> PresetKeyboards = new Dictionary<int, DataTable>();
			// List to send to the scale(s), KeyValuePair <KeyboardNo, KeyAreaType>
			List<KeyValuePair<int, int>> aKeyInfo2Send = new List<KeyValuePair<int, int>>();
			// The dialog is created even when progress is null, but it is only shown and counted
			// when progress is passed. Its m_bCancel flag ends the record loop early, and the
			// database write below still runs for the records already handled.
			using (ImportProgressShowForPresets dlgImportProgressForPresets = new ImportProgressShowForPresets())
			{
				if (progress != null)
				{
					dlgImportProgressForPresets.nProgressMaxCount = aRecords.Count;
					dlgImportProgressForPresets.Show();
			
				}
				// nIdx is the record's position in aRecords and also indexes aOps, so aOps must
				// have an entry for every record.
				int									nIdx					= -1;
				foreach(ArrayList a in aRecords)
				{
					// for not to block UI
					System.Windows.Forms.Application.DoEvents();
					if (progress != null)
					{
						if (dlgImportProgressForPresets.m_bCancel)
						{
							break;
						}
					}

					nIdx++;
					// The PLU number cell must hold a boxed int; any other type throws on the
					// cast.
					int nPluNo				= (int)a[nPluNoIdx];
					int nCtrlFlag			= 0;
					int nPresetKeyGroup		= 0;
					DataRow[] rowPluSelection = null;
					// A non-delete record needs a stored PLU row. An Add without one is skipped
					// and counted in progress. Any other non-delete operation without one returns
					// MissingRow at once, before any database write.
					if ((DataOpType)aOps[nIdx] != DataOpType.Delete)
					{
						rowPluSelection = PluDataTable.Select(string.Format("Plu_No = {0}", nPluNo.ToString()));
						if (rowPluSelection.Length == 0)
						{
							if ((DataOpType)aOps[nIdx] == DataOpType.Add)
							{
								if (progress == null)
									continue;
								dlgImportProgressForPresets.CountUp();
								continue;
							}
							return SlpErrCode.MissingRow;
						}
					}
					// The control flag and preset key group come from the imported record when
					// that column exists, otherwise from the stored PLU row. For a Delete without
					// the column they stay 0, because no PLU row was selected.
					if (nCtrlFlagIdx >= 0)	
					{
						nCtrlFlag = int.Parse(a[nCtrlFlagIdx].ToString());
					}
					else if (rowPluSelection != null && (rowPluSelection.Length > 0))
					{
						nCtrlFlag = PluTable.GetNumericValue(rowPluSelection[0], 68);
					}
					if (nPresetKeyGroupIdx >= 0)	
					{
						nPresetKeyGroup = int.Parse(a[nPresetKeyGroupIdx].ToString());
					}
					else if (rowPluSelection != null && (rowPluSelection.Length > 0))
					{
						nPresetKeyGroup = PluTable.GetNumericValue(rowPluSelection[0], 172);
					}
					// Each record is applied to every auto-layout setup row, using field 0 as
					// keyboard number, field 2 as key area type and field 11 as the shared-key-set
					// flag.
					foreach (DataRow rowKeyboardSetup in PresetKeyboardSetupRows)
					{
						int nKeyboardNo			= PresetKeyboardSetupTable.GetNumericValue(rowKeyboardSetup, 0);
						int nKeyAreaType		= PresetKeyboardSetupTable.GetNumericValue(rowKeyboardSetup, 2);
						bool bSharedKeySet		= (PresetKeyboardSetupTable.GetNumericValue(rowKeyboardSetup, 11) == 1 ? true : false);
						// Skip a locked preset keyboard
						bool bUpdated		= false;
						// The layout-number data is reloaded for each record and setup row. The
						// keyboard is processed only when that data is missing or has no row for
						// this KeyboardNo and KeyLocation.
						PresetKeyLayoutNoTable.Get(out PresetKeyLayoutNoDataTable);
						if ((PresetKeyLayoutNoDataTable == null) || (PresetKeyLayoutNoDataTable.Select(string.Format("KeyboardNo = {0} and KeyLocation = {1}", nKeyboardNo.ToString(), nKeyAreaType.ToString())).Length == 0))
						{
							// Once a keyboard's key data is cached in PresetKeyboards, the same
							// DataTable is reused, so edits from earlier records build up before
							// the single write-back. Uncached keyboards are read fresh each time.
							if (PresetKeyboards.ContainsKey(nKeyboardNo))
								PresetKeyDataDataTable = PresetKeyboards[nKeyboardNo];
							else
								PresetKeyDataTable.Get(nKeyboardNo, out PresetKeyDataDataTable);
							PresetKeyLayoutKeyTable.Get(nKeyboardNo, out PresetKeyLayoutKeyDataTable);
							// Add KeyValuePair <KeyboardNo, KeyAreaType>
							KeyValuePair<int, int>	aKeyInfo				= new KeyValuePair<int, int>(nKeyboardNo, nKeyAreaType);
							// Find rows with the same preset key group
							DataRow[]				rowPresetKeyDataOfGroup	= PresetKeyDataDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and KeyType = 1 and KeyData = {2} and LayoutKeyId > 0", nKeyAreaType.ToString(), nPresetKeyGroup.ToString(), nPluNo.ToString()));
							// Find rows with the other preset key group
							DataRow[]				rowPresetKeyDataOfGroups= PresetKeyDataDataTable.Select(string.Format("KeyLocation = {0} and GroupNo <> {1} and KeyType = 1 and KeyData = {2} and LayoutKeyId > 0", nKeyAreaType.ToString(), nPresetKeyGroup.ToString(), nPluNo.ToString()));
							// Which other preset key groups hold a key of this PLU?
							List<int>				aOtherGroupNos			= new List<int>();
							// Collects each distinct group number, read from field 3, among this
							// PLU's placed keys that lie outside its current group.
							for (int i = 0; i < rowPresetKeyDataOfGroups.Length; i++)
							{
								int nOtherPresetKeyGroup = PresetKeyDataTable.GetNumericValue(rowPresetKeyDataOfGroups[i], 3);
								if (!aOtherGroupNos.Contains(nOtherPresetKeyGroup))
									aOtherGroupNos.Add(nOtherPresetKeyGroup);
							}
							// Delete automated preset key rows in another preset key group
							foreach (int nOtherPresetKeyGroup in aOtherGroupNos)
							{
								// Removal from other groups happens for every operation type,
								// Delete included, and always marks the keyboard for the database
								// write and for sending.
								SlpAutomatedPreset.DeleteAutoPresetKey(PresetKeyDataTable, PresetKeyDataDataTable, nKeyboardNo, nKeyAreaType, nOtherPresetKeyGroup, nPluNo, bSharedKeySet);
								// Add PresetKeyData to the Dictionary
								if (!PresetKeyboards.ContainsKey(nKeyboardNo) && PresetKeyDataDataTable != null)
									PresetKeyboards.Add(nKeyboardNo, PresetKeyDataDataTable);
								// Add KeyboardNo and KeyAreaType to List to send
								if (!aKeyInfo2Send.Contains(aKeyInfo))
									aKeyInfo2Send.Add(aKeyInfo);
							}
							// The stride for shared key sets is field 31 of the layout key with
							// the largest LayoutKeyId in this area and group. It stays 0 when the
							// group has no layout keys.
							int nPresetKeyLayoutMaxCount = 0;
							DataRow[] rowPresetKeyLayoutKey = PresetKeyLayoutKeyDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1}", nKeyAreaType.ToString(), nPresetKeyGroup.ToString()), "LayoutKeyId");
							if (rowPresetKeyLayoutKey.Length > 0)
								nPresetKeyLayoutMaxCount = PresetKeyLayoutKeyTable.GetNumericValue(rowPresetKeyLayoutKey[rowPresetKeyLayoutKey.Length-1], 31);
							// Keys are placed only for non-delete records whose control flag is 0.
							// A nonzero flag leaves this group's keys untouched and bUpdated
							// false.
							if ((DataOpType)aOps[nIdx] != DataOpType.Delete && nCtrlFlag == 0)
							{
								// Text (field 94) and image number (field 97) come from the stored
								// PLU row, not from the import. rowPluSelection has a row here
								// because non-delete records without one were skipped or ended the
								// method.
								string strImageKeyText = PluTable.GetStringValue(rowPluSelection[0], 94);
								int nImageNo = PluTable.GetNumericValue(rowPluSelection[0], 97);
								// When the PLU already has keys in its group, those keys are
								// refreshed in place and no new key is added. Keys whose layout
								// key no longer exists are left unchanged.
								if (rowPresetKeyDataOfGroup.Length > 0)
								{
									foreach (DataRow rowKeyData in rowPresetKeyDataOfGroup)
									{
										int nLayoutKeyNo = PresetKeyDataTable.GetNumericValue(rowKeyData, 31);
										rowPresetKeyLayoutKey = PresetKeyLayoutKeyDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and LayoutKeyId = {2}", nKeyAreaType.ToString(), nPresetKeyGroup.ToString(), nLayoutKeyNo.ToString()));
										if (rowPresetKeyLayoutKey.Length > 0)
										{
											// With a shared key set, field 16 gets the layout key
											// number offset by page (field 4). Example: key 3,
											// stride 20, page 2 gives 3 + 20 * 1 = 23. Otherwise
											// field 16 gets the GetDesc result built from the
											// layout key, the setup row and the PLU text.
											if (PresetKeyboardSetupTable.GetNumericValue(rowKeyboardSetup, 11) == 1)
											{
												nLayoutKeyNo += nPresetKeyLayoutMaxCount * (PresetKeyDataTable.GetNumericValue(rowKeyData, 4) - 1);
												PresetKeyDataTable.SetValue(rowKeyData, 16, nLayoutKeyNo.ToString());
											}
											else
											{
												string strMatchedLayoutKey = SlpAutomatedPreset.GetDesc(PresetKeyboardSetupTable, PresetKeyLayoutKeyTable, rowPresetKeyLayoutKey[0], rowKeyboardSetup, strImageKeyText);
												PresetKeyDataTable.SetValue(rowKeyData, 16, strMatchedLayoutKey);
											}
											PresetKeyDataTable.SetValue(rowKeyData, 17, nImageNo);
										}
									}
								}
								else
								{
									// Otherwise a new key is appended. All placed keys of this
									// group and area are counted, whatever PLU they hold, sorted
									// by page and LayoutKeyId, and the group's layout keys are
									// used in turn as slots.
									DataRow[] rowPresetKeyData = PresetKeyDataDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and KeyType = 1 and LayoutKeyId > 0", nKeyAreaType.ToString(), nPresetKeyGroup.ToString()), "PageNo, LayoutKeyId");
									rowPresetKeyLayoutKey = PresetKeyLayoutKeyDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and KeyType = 1 and LayoutKeyId > 0", nKeyAreaType.ToString(), nPresetKeyGroup.ToString()), "LayoutKeyId");
									// With no layout keys for the group there is no slot, so this
									// setup row is skipped and bUpdated stays false.
									if (rowPresetKeyLayoutKey.Length == 0)
										continue;
									// Example: 5 layout keys and 12 placed keys give nNewPageNo 12
									// / 5 + 1 = 3 and nMatchedOrder 12 % 5 = 2, the third layout
									// key on page 3. With no placed keys both pages stay 1 and the
									// first layout key is used.
									int nLastPageNo = 1;
									int nNewPageNo = 1;
									int nMatchedOrder = 0;
									if (rowPresetKeyData.Length > 0)
									{
										nLastPageNo = PresetKeyDataTable.GetNumericValue(rowPresetKeyData[rowPresetKeyData.Length - 1], 4);
										nNewPageNo = (rowPresetKeyData.Length / rowPresetKeyLayoutKey.Length) + 1;
										nMatchedOrder = (rowPresetKeyData.Length % rowPresetKeyLayoutKey.Length);
									}
									// The new row copies the chosen layout key, then gets the area
									// type (field 2), page (field 4), page caption (field 29) and
									// PLU number (field 14).
									DataRow rowNewPresetKeyData = PresetKeyDataDataTable.NewRow();
									SlpAutomatedPreset.CopyToPresetKeyDataRow(PresetKeyDataTable, PresetKeyDataDataTable, rowNewPresetKeyData, rowPresetKeyLayoutKey[nMatchedOrder]);
									PresetKeyDataTable.SetValue(rowNewPresetKeyData, 2, nKeyAreaType);
									PresetKeyDataTable.SetValue(rowNewPresetKeyData, 4, nNewPageNo);
									PresetKeyDataTable.SetValue(rowNewPresetKeyData, 29, string.Format("Preset Key Page {0}", nNewPageNo.ToString()));
									PresetKeyDataTable.SetValue(rowNewPresetKeyData, 14, nPluNo);
									// Same offset rule as for existing keys, but using the new
									// page. Example: layout key 2, stride 20, page 3 gives 2 + 40
									// = 42.
									if (PresetKeyboardSetupTable.GetNumericValue(rowKeyboardSetup, 11) == 1)
									{
										int nLayoutKeyNo = PresetKeyLayoutKeyTable.GetNumericValue(rowPresetKeyLayoutKey[nMatchedOrder], 31);
										nLayoutKeyNo += nPresetKeyLayoutMaxCount * (nNewPageNo - 1);
										PresetKeyDataTable.SetValue(rowNewPresetKeyData, 16, nLayoutKeyNo.ToString());
									}
									else
									{
										string strMatchedLayoutKey = SlpAutomatedPreset.GetDesc(PresetKeyboardSetupTable, PresetKeyLayoutKeyTable, rowPresetKeyLayoutKey[nMatchedOrder], rowKeyboardSetup, strImageKeyText);
										PresetKeyDataTable.SetValue(rowNewPresetKeyData, 16, strMatchedLayoutKey);
									}
									PresetKeyDataTable.SetValue(rowNewPresetKeyData, 17, nImageNo);
									PresetKeyDataDataTable.Rows.Add(rowNewPresetKeyData);
									// When the key opens a page past the last used one, every
									// LayoutKeyId = 0 layout key of the group, ordered by KeyId,
									// is also copied onto that page with its page number and
									// caption.
									if (nNewPageNo > nLastPageNo)
									{
										rowPresetKeyLayoutKey = PresetKeyLayoutKeyDataTable.Select(string.Format("KeyLocation = {0} and GroupNo = {1} and LayoutKeyId = 0", nKeyAreaType.ToString(), nPresetKeyGroup.ToString()), "KeyId");
										foreach (DataRow rowNewLayoutKey in rowPresetKeyLayoutKey)
										{
											rowNewPresetKeyData = PresetKeyDataDataTable.NewRow();
											SlpAutomatedPreset.CopyToPresetKeyDataRow(PresetKeyDataTable, PresetKeyDataDataTable, rowNewPresetKeyData, rowNewLayoutKey);
											PresetKeyDataTable.SetValue(rowNewPresetKeyData, 4, nNewPageNo);
											PresetKeyDataTable.SetValue(rowNewPresetKeyData, 29, string.Format("Preset Key Page {0}", nNewPageNo.ToString()));
											PresetKeyDataDataTable.Rows.Add(rowNewPresetKeyData);
										}
									}

								}
								// bUpdated makes the keyboard cached for the write-back and queued
								// for sending.
								bUpdated = true;
							}
							else if ((DataOpType)aOps[nIdx] == DataOpType.Delete)
							{
								// A Delete removes the PLU's automatic keys in its own group only
								// when some exist, but the keyboard is marked updated either way,
								// so it is written back and resent.
								if (rowPresetKeyDataOfGroup.Length > 0)
								{
									SlpAutomatedPreset.DeleteAutoPresetKey(PresetKeyDataTable, PresetKeyDataDataTable, nKeyboardNo, nKeyAreaType, nPresetKeyGroup, nPluNo, bSharedKeySet);
								}
								bUpdated = true;
							}
							if (bUpdated)
							{
								// Add PresetKeyData to the Dictionary
								if (!PresetKeyboards.ContainsKey(nKeyboardNo) && PresetKeyDataDataTable != null)
									PresetKeyboards.Add(nKeyboardNo, PresetKeyDataDataTable);
								// Add KeyboardNo and KeyAreaType to List to send
								if ((nRet == SlpErrCode.OK) && (!aKeyInfo2Send.Contains(aKeyInfo)))
									aKeyInfo2Send.Add(aKeyInfo);
							}
						}
					}
					// Progress advances once per record, after all setup rows have been handled.
					if (progress != null)
					{
						dlgImportProgressForPresets.CountUp();
					}
				}
				// Got no error
				if (nRet == SlpErrCode.OK)
				{
					// Update to database
					foreach (KeyValuePair<int, DataTable> PresetKeyboard in PresetKeyboards)
					{
						// Each cached keyboard's key data is written back under its keyboard
						// number. Keyboards that were read but never cached get no write.
						PresetKeyDataTable.UpdateChildRows(PresetKeyboard.Key, PresetKeyboard.Value);
					}
				}
			}
			// Got no error
			if ((nRet == SlpErrCode.OK) && (m_ImportSettings.m_bSendToScales))
			{
				// Get the scale list
				object oScales;
				// For each changed keyboard and area pair, the scales collected are those assigned
				// to the database, of one of the five models listed, and whose keyboard id
				// matches.
				m_SlpClient.GetSetupObject(SlpSetupType.ScaleSettings, false, out oScales);
				foreach (KeyValuePair<int, int> KeyInfo in aKeyInfo2Send)
				{
					int nKeyboardNo = KeyInfo.Key;
					int	nKeyAreaType = KeyInfo.Value;

					ArrayList		aScaleIds = new ArrayList();

					// Find the scales to have the assigned keyboard
					// 割り当てキーボードをする為にスケールを見つける。
					foreach(SlpScaleDef ScaleDef in (ArrayList)((SlpScaleSettings)oScales).m_aScaleDefs)
					{
						// scales that have the keyboard should be in the DB
						// キーボードを持っているスケールはデータベースになければならない。
						if (m_SlpClient.IsScaleAssignedToDb(ScaleDef.m_nId))
						{
							// standalone BPS = 11, NHR = 12, LP7506 = 14, LP7505 = 15, LAN BPS = 16
							// スタンドアロンBPS = 11、 NHR = 12、 LP7506 = 14、 LP7505 = 15、 LAN BPS = 16
							if ((ScaleDef.m_nModel == SlpScaleModel.SLP_MODEL_BIZERBA)
								|| (ScaleDef.m_nModel == SlpScaleModel.SLP_MODEL_NHR)
								|| (ScaleDef.m_nModel == SlpScaleModel.SLP_MODEL_LP_7506)
								|| (ScaleDef.m_nModel == SlpScaleModel.SLP_MODEL_LP_7505)
								|| (ScaleDef.m_nModel == SlpScaleModel.SLP_MODEL_BIZERBA_LAN))
							{
								// Check keyboard number
								// キーボード番号を調べる
								if (ScaleDef.m_nKeyboardId == nKeyboardNo)
								{
									aScaleIds.Add(ScaleDef.m_nId);
								}
							}
						}
					}
					// a scale that has the assigned keyboard should be in the list
					// キーボードを割り当てられたスケールはリストになければならない。 
					if (aScaleIds.Count > 0)
					{
						// The area is first deleted on the collected scales and then sent again.
						// The method's result does not depend on the nError values these calls
						// return.
						int		nError = 0;

						// Delete the existing keyboard
						m_SlpClient.DeleteOnScale(aScaleIds, SlpDataTableId.Keyboard, nKeyboardNo, nKeyboardNo, nKeyAreaType, out nError);
						// Send the modified keyboard to the scale
						// スケールにキーボードの変更を送信する
						m_SlpClient.SendToScale(aScaleIds, SlpDataTableId.Keyboard, nKeyboardNo, nKeyboardNo, nKeyAreaType, out nError);
					}
				}
			}
			// Also reached after a cancel, since the loop only breaks.
			strMessage = ResourceManage.GetString("finish automated preset key layout.");
			SlpClient.m_EventLog.LogMessage(strMessage);
			return nRet;
		}

		/// <summary>
		/// Returns true only for PLU imports when SlpUtils.IsCPSWHO is false and the automatic
		/// layout setting is on. The import must have a field-0 column and at least one of fields
		/// 68, 94, 172 or 97, and some record must add, delete or change a stored PLU in one of
		/// those fields.
		/// </summary>
		private bool CheckDoAutomatedPresetKey(
			ArrayList aRecords,
			ArrayList aOps
		)
		{
			bool		nRet = false;

			// Automated Preset Key Layout only support PLU import type
			if (m_ImportSettings.m_nImportData == (int)SlpDataTableId.PLU && SlpUtils.IsCPSWHO == false && SlpUtils.GetSetting(SlpSettingId.SLP_SETTING_AUTOMATIC_PRESET_KEYLAYOUT))
			{
				// Uses the same skip and count rules as DoAutomatedPresetKey, so the indexes
				// match. Only the first field-94 column is kept.
				int nPluNoIdx			= -1;
				int nCtrlFlagIdx		= -1;
				int nDescTextIdx		= -1;
				int nPresetKeyGroupIdx	= -1;
				int nPluImIdx			= -1;
				int nNextIdx			= 0;
				foreach (ImportField dImportField in m_aImpFields)
				{
					if (dImportField != null)
					{
						if (dImportField.m_bIsCommand || dImportField.m_bIsPriceZone || dImportField.m_bIsPriceZoneFlag || dImportField.m_bIsPriceMaster)
						{
							continue;
						}
						if (dImportField.IsDataField)
						{
							switch(dImportField.m_DbField.m_nFieldId)
							{
								case 0:
									nPluNoIdx			=	nNextIdx;
									break;
								case 68:
									nCtrlFlagIdx		=	nNextIdx;
									break;
								case 94:
									if (nDescTextIdx >= 0) break;
									nDescTextIdx		=	nNextIdx;
									break;
								case 172:
									nPresetKeyGroupIdx	=	nNextIdx;
									break;
								case 97:
									nPluImIdx			=	nNextIdx;
									break;
							}
						}
					}
					nNextIdx++;
				}
				if (nPluNoIdx >= 0)
				{
					if (nDescTextIdx >= 0
						|| nCtrlFlagIdx >= 0
						|| nPresetKeyGroupIdx >= 0
						|| nPluImIdx >= 0)
					{
						SlpDbTable				PluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);
						{
							DataTable				PluDataTable;

							// The scan stops at the first record that triggers: a non-delete
							// record whose PLU is not stored, a delete of a stored PLU, or a
							// stored PLU whose imported flag, text, group or image differs. Each
							// difference is logged as old -> new.
							for (int i = 0; i < aRecords.Count; i++)
							{
								ArrayList		aEachRecord = (ArrayList)aRecords[i];
								int				nPluNo = (int)aEachRecord[nPluNoIdx];
								
								// Each record queries its own PLU by number instead of loading the
								// whole table.
								PluTable.Get(nPluNo, out PluDataTable );
								if ((DataOpType)aOps[i] != DataOpType.Delete)
								{
									if ((PluDataTable == null) || (PluDataTable.Rows.Count == 0))
									{
										nRet = true;
										break;
									}
								}
								if (((DataOpType)aOps[i] == DataOpType.Delete) && (PluDataTable != null) && (PluDataTable.Rows.Count > 0))
								{
									nRet = true;
									break;
								}
								if ((PluDataTable != null) && (PluDataTable.Rows.Count > 0))
								{
									DataRow rowPlu = PluDataTable.Rows[0];
									// These comparisons unbox the imported cells as int, so those
									// columns must hold boxed ints. Example: stored group 2 and
									// imported group 3 log "Changed PresetGroup 2 -> 3" and return
									// true.
									if ((nCtrlFlagIdx >= 0) && ((int)aEachRecord[nCtrlFlagIdx] != PluTable.GetNumericValue(rowPlu, 68)))
									{
										SlpClient.m_EventLog.LogMessage("Changed CtrlFlag " + PluTable.GetStringValue(rowPlu, 68) + " -> " + aEachRecord[nCtrlFlagIdx].ToString());
										nRet = true;
										break;
									}
									// Text is compared after SlpDescTextUtils.GetAsText on both
									// sides, so only differences that survive that conversion
									// count.
									if ((nDescTextIdx >= 0) && (SlpDescTextUtils.GetAsText(aEachRecord[nDescTextIdx].ToString()) != SlpDescTextUtils.GetAsText(PluTable.GetStringValue(rowPlu, 94))))
									{
										SlpClient.m_EventLog.LogMessage("Changed DescText " + SlpDescTextUtils.GetAsText(PluTable.GetStringValue(rowPlu, 94)) + " -> " + SlpDescTextUtils.GetAsText(aEachRecord[nDescTextIdx].ToString()));
										nRet = true;
										break;
									}
									if ((nPresetKeyGroupIdx >= 0) && ((int)aEachRecord[nPresetKeyGroupIdx] != PluTable.GetNumericValue(rowPlu, 172)))
									{
										SlpClient.m_EventLog.LogMessage("Changed PresetGroup " + PluTable.GetStringValue(rowPlu, 172) + " -> " + aEachRecord[nPresetKeyGroupIdx].ToString());
										nRet = true;
										break;
									}
									if ((nPluImIdx >= 0) && ((int)aEachRecord[nPluImIdx] != PluTable.GetNumericValue(rowPlu, 97)))
									{
										SlpClient.m_EventLog.LogMessage("Changed ImageNo " + PluTable.GetStringValue(rowPlu, 97) + " -> " + aEachRecord[nPluImIdx].ToString());
										nRet = true;
										break;
									}
								}
							}
						}
					}
				}
			}
			return nRet;
		}

		/// <summary>
		/// Add record into a sorted insertion queue
		/// </summary>
		private void PrioritySortInsert(int nPluNoIdx, ArrayList aEachRecord, DataOpType nOpType, int nPriceZone, int nPriceZoneFlag, ArrayList aRecords, ArrayList aOps, ArrayList aPriceZones, ArrayList aPriceZoneFlags)
		{
			// Keeps aRecords ascending by PLU number, with the four lists inserted at the same
			// index. Example: PLU numbers [5, 9] plus 7 puts 7 at index 1. The loop is bounded by
			// aPriceZoneFlags.Count, so all four lists must stay the same length.
			int	nInsertedIdx = -1;
			for (int i = 0; i < aPriceZoneFlags.Count; i++)
			{
				if ((int)((ArrayList)aRecords[i])[nPluNoIdx] == (int)(aEachRecord)[nPluNoIdx])
				{
					// Within the same PLU, a zone-0 record goes before the first entry that has a
					// zone above 0 or a higher zone flag. Example: a zone-0 record for PLU 7 lands
					// before an existing PLU 7 entry with zone 2.
					if (nPriceZone == 0)
					{
						if (((int)aPriceZones[i] > 0) || ((int)aPriceZoneFlags[i] > nPriceZoneFlag))
						{
							aRecords.Insert(i, aEachRecord);
							aPriceZones.Insert(i, nPriceZone);
							aPriceZoneFlags.Insert(i, nPriceZoneFlag);
							aOps.Insert(i, nOpType);
							nInsertedIdx = i;
							break;
						}
					}
					// Any record also goes before a same-PLU entry that has a zone above 0 and a
					// lower zone flag. With no earlier place found, it is appended at the end.
					if (((int)aPriceZones[i] > 0) && ((int)aPriceZoneFlags[i] < nPriceZoneFlag))
					{
						aRecords.Insert(i, aEachRecord);
						aPriceZones.Insert(i, nPriceZone);
						aPriceZoneFlags.Insert(i, nPriceZoneFlag);
						aOps.Insert(i, nOpType);
						nInsertedIdx = i;
						break;
					}
				}
				else if ((int)((ArrayList)aRecords[i])[nPluNoIdx] > (int)(aEachRecord)[nPluNoIdx])
				{
					aRecords.Insert(i, aEachRecord);
					aPriceZones.Insert(i, nPriceZone);
					aPriceZoneFlags.Insert(i, nPriceZoneFlag);
					aOps.Insert(i, nOpType);
					nInsertedIdx = i;
					break;
				}
			}
			if (nInsertedIdx < 0)
			{
				aRecords.Add(aEachRecord);
				aPriceZones.Add(nPriceZone);
				aPriceZoneFlags.Add(nPriceZoneFlag);
				aOps.Add(nOpType);
			}
		}

		/////////////////////////////////////////////
		// Functions for Resend Bitmap messages
		// Bitmapメッセージの再送信の為の関数
		/////////////////////////////////////////////
		/// <summary>
		/// Make ScaleCmd of ExtraMsg Bitmap for Modified Records
		/// </summary>
		private SlpErrCode GetExtraMsgBitmapCmd(
			ArrayList aModifiedRecords, 
			List<SlpScaleCmd> aScaleCmds)
		{
			// Loads the whole PLU table once, so a load error returns before any command is added.
			// For each value, rows whose field-74 column equals it get a send command for the
			// extra-message key made from their field 0.
			SlpErrCode					nRet = SlpErrCode.OK;
			DataTable		PluDataTable									= null;
			DataRow[]		PluDataRows;
			string			strSelect;

			SlpDbTable		SlpPluTable										= m_SlpClient.GetTable(SlpDataTableId.PLU);
			SlpDbField		SlpPluExtraMsgField								= SlpPluTable.GetField(74);

			nRet = SlpPluTable.Get(out PluDataTable);
			if (nRet != SlpErrCode.OK)
			{
				return nRet;
			}

			for (int nIndex = 0; nIndex < aModifiedRecords.Count; nIndex++)
			{
				// The filter is built by string concatenation, so each value's ToString text goes
				// into the Select expression as is.
				strSelect = SlpPluExtraMsgField.m_sName  + " = " + aModifiedRecords[nIndex].ToString();
				PluDataRows = PluDataTable.Select(strSelect);
				for (int i = 0; i < PluDataRows.Length; i++)
				{
					SlpScaleCmd	ScaleCmd = null;
					string		strKey = DescBitmapUtil.GetExtraMsgKey(
											SlpPluTable.GetNumericValue(PluDataRows[i], 0));
					ScaleCmd = new  SlpScaleCmd(
						SlpScaleOp.slpScaleOpSend,
						(int)SlpDataTableId.SLP_DT_BITMAP,
						strKey,
						strKey);
					aScaleCmds.Add(ScaleCmd);
				}
			}
			return nRet;
		}

		/// <summary>
		/// Make ScaleCmd of EXTRAMSG Bitmap for Deleted Records
		/// </summary>
		private SlpErrCode GetExtraMsgEmptyBitmapCmd(
			ArrayList aDeleteRecords, 
			List<SlpScaleCmd> aScaleCmds)
		{
			// Same row matching as GetExtraMsgBitmapCmd, but each command uses the constructor
			// overload taking true instead of the key a second time.
			SlpErrCode					nRet = SlpErrCode.OK;
			DataTable		PluDataTable									= null;
			DataRow[]		PluDataRows;
			string			strSelect;

			SlpDbTable		SlpPluTable										= m_SlpClient.GetTable(SlpDataTableId.PLU);
			SlpDbField		SlpPluExtraMsgField								= SlpPluTable.GetField(74);

			nRet = SlpPluTable.Get(out PluDataTable);
			if (nRet != SlpErrCode.OK)
			{
				return nRet;
			}

			for (int nIndex = 0; nIndex < aDeleteRecords.Count; nIndex++)
			{
				strSelect = SlpPluExtraMsgField.m_sName  + " = " + aDeleteRecords[nIndex].ToString();
				PluDataRows = PluDataTable.Select(strSelect);
				for (int i = 0; i < PluDataRows.Length; i++)
				{
					SlpScaleCmd	ScaleCmd = null;
					string		strKey = DescBitmapUtil.GetExtraMsgKey(
											SlpPluTable.GetNumericValue(PluDataRows[i], 0));
					ScaleCmd = new SlpScaleCmd(
						SlpScaleOp.slpScaleOpSend,
						(int)SlpDataTableId.SLP_DT_BITMAP,
						strKey,
						true);
					aScaleCmds.Add(ScaleCmd);
				}
			}
			return nRet;
		}

		/// <summary>
		/// Make ScaleCmd of PLU Bitmap for Modified Records
		/// </summary>
		private SlpErrCode GetPluBitmapCmd(
			ArrayList aModifiedRecords, 
			List<SlpScaleCmd> aScaleCmds)
		{
			// Each PLU number must be a boxed long. A failed load returns at once, leaving
			// commands for earlier records already in aScaleCmds.
			SlpErrCode		nRet = SlpErrCode.OK;
			DataTable		PluDataTable = null;
			SlpDbTable		SlpPluTable = m_SlpClient.GetTable(SlpDataTableId.PLU);

			for (int nIndex = 0; nIndex < aModifiedRecords.Count; nIndex++)
			{
				string nextCommand;
				SlpScaleCmd		PluCmd = null, MsgCmd = null;

				nRet = SlpPluTable.Get((long)aModifiedRecords[nIndex], out PluDataTable);
				if (nRet != SlpErrCode.OK)
				{
					return nRet;
				}

				// Only a stored PLU that IsActive reports as active gets commands: one for its PLU
				// bitmap key and one for its extra-message key.
				if (PluDataTable.Rows.Count > 0 && SlpPluTable.IsActive(PluDataTable.Rows[0]))
				{
					nextCommand = DescBitmapUtil.GetPluKey((long)aModifiedRecords[nIndex]);
					PluCmd = new SlpScaleCmd(
						SlpScaleOp.slpScaleOpSend,
						(int)SlpDataTableId.SLP_DT_BITMAP,
						nextCommand,
						nextCommand);
					aScaleCmds.Add(PluCmd);

					nextCommand = DescBitmapUtil.GetExtraMsgKey((long)aModifiedRecords[nIndex]);
					MsgCmd = new SlpScaleCmd(
						SlpScaleOp.slpScaleOpSend,
						(int)SlpDataTableId.SLP_DT_BITMAP,
						nextCommand,
						nextCommand);
					aScaleCmds.Add(MsgCmd);
				}
			}
			return nRet;
		}

		/// <summary>
		/// Make ScaleCmd of PLU Bitmap for Deleted Records
		/// </summary>
		private void GetPluEmptyBitmapCmd(
			ArrayList aDeleteRecords, 
			List<SlpScaleCmd> aScaleCmds)
		{
			// Reads no database, so each deleted PLU number, which must be a boxed long, always
			// yields both commands, built with the overload taking true.
			string nextCommand;

			for (int i = 0; i < aDeleteRecords.Count; i++)
			{
				SlpScaleCmd PluCmd = null, MsgCmd = null;

				nextCommand = DescBitmapUtil.GetPluKey((long)aDeleteRecords[i]);
				PluCmd = new SlpScaleCmd(
					SlpScaleOp.slpScaleOpSend,
					(int)SlpDataTableId.SLP_DT_BITMAP,
					nextCommand,
					true);
				aScaleCmds.Add(PluCmd);

				nextCommand = DescBitmapUtil.GetExtraMsgKey((long)aDeleteRecords[i]);
				MsgCmd = new SlpScaleCmd(
					SlpScaleOp.slpScaleOpSend,
					(int)SlpDataTableId.SLP_DT_BITMAP,
					nextCommand,
					true);
				aScaleCmds.Add(MsgCmd);
			}
		}
	}
}
