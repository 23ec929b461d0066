/*
 * Defines serializable setup data for scale configuration: a per-model configuration layout with
 * its field lists, a collection of those layouts, a per-model data set of label formats, logos and
 * titles, and a library that groups data sets with shared background bitmaps. Each class saves and
 * loads itself through one SlpSerialize method that calls SlpArchive in a fixed order, so that
 * order of calls is the stored layout. Loading a library links each data set and its labels back
 * to their owners and to setups from SlpApp.theApp.theSetup, and drops data sets whose model has
 * no label setup. The insert helpers keep their lists sorted by number.
 */
using System;
using System.IO;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.ScaleDb
{
	#region SlpScaleConfig

	/// <summary>
	/// One communications field entry of a configuration layout, holding its type, id and size;
	/// SlpSerialize stores them as three Int32 values in that order.
	/// </summary>
	[Serializable]
	public class ScaleConfigUni3CommsField : ISlpSetupItem
	{
		public ScaleConfigUni3CommsField()
		{
		}

		#region Serialisation

		public void SlpSerialize(SlpArchive ar)
		{
			// The enum goes through an int local because the archive works on Int32 references; on
			// load the value read is cast back into m_nFieldType, and on save the assignment
			// leaves it as it was.
			int nTempType = (int)m_nFieldType;
			ar.SerializeInt32(ref nTempType);
			m_nFieldType = (ConfigUni3FieldType)nTempType;
			ar.SerializeInt32(ref m_nFieldId);
			ar.SerializeInt32(ref m_nSize);
		}

		#endregion

		public ConfigUni3FieldType m_nFieldType;
		public int m_nFieldId;
		public int m_nSize;
	}

	/// <summary>
	/// Configuration layout for one scale model: record counts for each data area and the field
	/// lists that describe them. SlpSetupUni3ScaleConfigList.GetSetupForScale finds an instance by
	/// m_nModel together with m_bIsUni3.
	/// </summary>
	[Serializable]
	public class SlpSetupUni3ScaleConfig : ISlpSetupItem
	{
		public SlpSetupUni3ScaleConfig()
		{
		}

		#region Serialisation

		// Version 1
		public void SlpSerialize(SlpArchive ar)
		{
			// The version check comes before any data. After it come the model, nine Int32 sizes
			// and eleven lists in the order below. That order is the stored layout, so adding,
			// removing or reordering a call breaks reading of existing data.
			ar.CheckVersion(100);
			int nTempModel = (int)m_nModel;
			ar.SerializeInt32(ref nTempModel);
			m_nModel = (SlpScaleModel)nTempModel;
			ar.SerializeInt32(ref m_nKeyLockDisplaySize);
			ar.SerializeInt32(ref m_nKeyLockFunctionSize);
			ar.SerializeInt32(ref m_nKeyLockStrokeSize);
			ar.SerializeInt32(ref m_nPluSize);
			ar.SerializeInt32(ref m_nDataDisDataSize);
			ar.SerializeInt32(ref m_nDataDisMachineSize);
			ar.SerializeInt32(ref m_nPresetReportCumuSize);
			ar.SerializeInt32(ref m_nPresetReportDailySize);
			ar.SerializeInt32(ref m_nPresetReportWeeklySize);

			// m_aFieldColumns, m_aDataDistributionMachineData, m_nDataDisMachineGroupSize and
			// m_bIsUni3 are not part of this sequence, so a loaded object keeps whatever values
			// those members already had.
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
		}

		#endregion

		/// <summary>
		/// Serializable record holding a name and four SlpField members, written in declaration
		/// order. The int argument of the constructor is ignored; calling it instead of using the
		/// default value is what gives the four members fresh SlpField instances and the name an
		/// empty string. Being a struct, a copy taken out of a collection is serialized on its own,
		/// so loading into such a copy does not change the stored element's name.
		/// </summary>
		[Serializable]
		public struct m_aDataDisMachineChild
		{
			public m_aDataDisMachineChild(int x)
			{
				_sName="";
				MachineNo=new SlpField();
				SendFlag=new SlpField();
				UserDefine=new SlpField();
				MachineAddr=new SlpField();
			}
			public void SlpSerialize(SlpArchive ar)
			{
				ar.SerializeString(ref _sName);
				MachineNo.SlpSerialize(ar);
				SendFlag.SlpSerialize(ar);
				UserDefine.SlpSerialize(ar);
				MachineAddr.SlpSerialize(ar);
			}

			public void Clone()
			{
			}
			public string _sName;
			public SlpField MachineNo;
			public SlpField SendFlag;
			public SlpField UserDefine;
			public SlpField MachineAddr;
		}

		/// <summary>
		/// Part of the lookup key used by GetSetupForScale together with m_nModel; it is not
		/// serialized.
		/// </summary>
		public bool m_bIsUni3;
		public SlpScaleModel m_nModel=SlpScaleModel.UNI7;

		public SlpFieldColumnList m_aFieldColumns=new SlpFieldColumnList();
		public SlpArrayList m_aConfigCommsFields=new SlpArrayList();
		public SlpFieldList m_aGeneralFields=new SlpFieldList();
		public SlpArrayList m_aKeyLockDisplayFields=new SlpArrayList();
		public SlpArrayList m_aKeyLockFunctionFields=new SlpArrayList();
		public SlpArrayList m_aKeyLockStrokeFields=new SlpArrayList();
		public SlpArrayList m_aPluFields=new SlpArrayList();
		public SlpArrayList m_aDataDistributionDataFields=new SlpArrayList();
		public SlpArrayList m_aDataDistributionMachineFields=new SlpArrayList();
		public SlpArrayList m_aDataDistributionMachineData=new SlpArrayList();
		public SlpArrayList m_aPresetReportCumuFields=new SlpArrayList();
		public SlpArrayList m_aPresetReportDailyFields=new SlpArrayList();
		public SlpArrayList m_aPresetReportWeeklyFields=new SlpArrayList();

		
		/// <summary>
		/// Record counts per data area. The three key-lock counts are written as a base plus one,
		/// e.g. 100+1 gives 101 for the display area, while the others are plain counts. All except
		/// m_nDataDisMachineGroupSize are serialized and are replaced on load.
		/// </summary>
		public int m_nKeyLockDisplaySize=100+1;
		public int m_nKeyLockFunctionSize=400+1;
		public int m_nKeyLockStrokeSize=20+1;
		public int m_nPluSize=80;
		public int m_nDataDisDataSize=99;
		public int m_nDataDisMachineSize=256;
		public int m_nDataDisMachineGroupSize=32;
		public int m_nPresetReportCumuSize=80;
		public int m_nPresetReportDailySize=80;
		public int m_nPresetReportWeeklySize=32;

	}

	/// <summary>
	/// Collection of configuration layouts with a lookup by model and flag, plus one ordered-insert
	/// helper per field list that places an SlpFieldValue by ascending m_nValue.
	/// </summary>
	[Serializable]
	public class SlpSetupUni3ScaleConfigList : ISlpSetupItem
	{
		public SlpSetupUni3ScaleConfigList()
		{
		}

		#region Serialisation

		// Version 1.0
		public void SlpSerialize(SlpArchive ar)
		{
			// Version check first, then the whole list; nothing else is stored.
			ar.CheckVersion(100);

			m_aScaleConfigSetups.SlpSerialize(ar);
		}

		#endregion
		/// <summary>
		/// Linear search in stored order that returns the first layout whose model and m_bIsUni3
		/// both match, or null when none does; if two layouts share the same pair, the later ones
		/// are never returned.
		/// </summary>
		public SlpSetupUni3ScaleConfig GetSetupForScale(SlpScaleModel nModel, bool m_bIsUni3)
		{
			foreach(SlpSetupUni3ScaleConfig cfgSetup in m_aScaleConfigSetups)
			{
				if(cfgSetup.m_nModel==nModel && cfgSetup.m_bIsUni3==m_bIsUni3)
				{
					return cfgSetup;
				}
			}
			return null;
		}

		/// <summary>
		/// Inserts fieldValue before the first item whose m_nValue is greater than or equal to it,
		/// keeping the list in ascending order, and returns the index used. Equal values go in
		/// front of existing ones, so duplicates are kept. Example: values 2, 5, 9 and a new 5 give
		/// index 1 and the list 2, 5, 5, 9; a new 12 passes all three, is appended and 3 is
		/// returned. Every item must be an SlpFieldValue or the foreach cast throws.
		/// </summary>
		public int AddKeyLockDisplayField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aKeyLockDisplayFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aKeyLockDisplayFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						// The loop breaks right after Insert, so the enumerator never advances
						// over the changed list.
						config.m_aKeyLockDisplayFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aKeyLockDisplayFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockDisplayFields.Add(fieldValue);
			}
			// When the item is appended, nPos has counted every item and equals the new item's
			// index; for an empty list it stays 0.
			return nPos;
		}

		/// <summary>
		/// Same ordered insert as AddKeyLockDisplayField, applied to the key-lock function list;
		/// e.g. values 1, 3 and a new 2 give index 1.
		/// </summary>
		public int AddKeyLockFunctionField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aKeyLockFunctionFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aKeyLockFunctionFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aKeyLockFunctionFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aKeyLockFunctionFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockFunctionFields.Add(fieldValue);
			}
			return nPos;
		}

		/// <summary>
		/// Same ordered insert, applied to the key-lock stroke list; the returned index is where
		/// fieldValue now sits.
		/// </summary>
		public int AddKeyLockStrokeField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aKeyLockStrokeFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aKeyLockStrokeFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aKeyLockStrokeFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aKeyLockStrokeFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aKeyLockStrokeFields.Add(fieldValue);
			}
			return nPos;
		}

		/// <summary>
		/// Ordered insert into m_aPluFields, the list serialized as the PLU fields; on a tie the
		/// new item goes before the equal one.
		/// </summary>
		public int AddPluOverwriteField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aPluFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aPluFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPluFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aPluFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPluFields.Add(fieldValue);
			}
			return nPos;
		}

		/// <summary>
		/// Ordered insert into the data distribution data list; a value larger than every existing
		/// one is appended and the old count is returned.
		/// </summary>
		public int AddDataDistributionDataField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aDataDistributionDataFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aDataDistributionDataFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aDataDistributionDataFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aDataDistributionDataFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aDataDistributionDataFields.Add(fieldValue);
			}
			return nPos;
		}

		/// <summary>
		/// Ordered insert into the cumulative preset report list, using the same ascending m_nValue
		/// rule.
		/// </summary>
		public int AddPresetReportCumuField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aPresetReportCumuFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aPresetReportCumuFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportCumuFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aPresetReportCumuFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportCumuFields.Add(fieldValue);
			}
			return nPos;
		}
		/// <summary>
		/// Ordered insert into the daily preset report list; an empty list receives the item at
		/// index 0.
		/// </summary>
		public int AddPresetReportDailyField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aPresetReportDailyFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aPresetReportDailyFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportDailyFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aPresetReportDailyFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportDailyFields.Add(fieldValue);
			}
			return nPos;
		}
		/// <summary>
		/// Ordered insert into the weekly preset report list, with the same rule and return value
		/// as the other helpers.
		/// </summary>
		public int AddPresetReportWeeklyField(SlpSetupUni3ScaleConfig config, SlpFieldValue fieldValue)
		{
			int nPos=0;
			if(config.m_aPresetReportWeeklyFields.Count>0)
			{
				bool bInserted=false;
				foreach(SlpFieldValue fieldTemp in config.m_aPresetReportWeeklyFields)
				{
					if(fieldTemp.m_nValue >= fieldValue.m_nValue)
					{
						config.m_aPresetReportWeeklyFields.Insert(nPos, fieldValue);
						bInserted=true;
						break;
					}
					nPos++;
				}
				if(!bInserted)
				{
					config.m_aPresetReportWeeklyFields.Add(fieldValue);
				}
			}
			else
			{
				config.m_aPresetReportWeeklyFields.Add(fieldValue);
			}
			return nPos;
		}

		/// <summary>
		/// Holds every layout; it is serialized after the version check and searched in stored
		/// order.
		/// </summary>
		public SlpArrayList m_aScaleConfigSetups=new SlpArrayList();
	}


	#endregion

	#region SlpConfigDataSet

	/// <summary>
	/// One scale model's configuration inside a library: name, country version, model, the scale
	/// configuration and sorted lists of label formats, logos and titles. Background bitmaps are
	/// not held here; they are forwarded to the owning SlpConfigLibrary through m_Library.
	/// </summary>
	public class SlpConfigDataSet : ISlpSetupItem
	{
		public SlpConfigDataSet()
		{
		}

		#region Serialisation

		// Version 1.0
		public void SlpSerialize(SlpArchive ar)
		{
			// CheckVersion returns the archive's version, which decides below whether an extra
			// list from version 100 data has to be consumed.
			int nArVersion = ar.CheckVersion(101);

			ar.SerializeString(ref m_sName);
			int nTempCountry = (int)m_nCountryVersion;
			ar.SerializeInt32(ref nTempCountry);
			m_nCountryVersion = (SlpCountryVersion)nTempCountry;
			int nTempModel = (int)m_nModel;
			ar.SerializeInt32(ref nTempModel);
			m_nModel = (SlpScaleModel)nTempModel;

			// SerializeSetupItem takes a ref ISlpSetupItem, so the typed field goes through a
			// local and is cast back. On load this replaces m_ScaleConfig with the object the
			// archive produced, and the cast throws InvalidCastException if that object is not an
			// SlpScaleConfig.
			ISlpSetupItem newItem = m_ScaleConfig;
			ar.SerializeSetupItem(ref newItem);
			m_ScaleConfig = (SlpScaleConfig)newItem;

			m_aLabelFormats.SlpSerialize(ar);
			m_aLogos.SlpSerialize(ar);
			m_aTitles.SlpSerialize(ar);

			// Patch: To support versioning of this file from Direct File Transfer system.
			if(nArVersion==100)
			{
				// The list is read into a local and thrown away; this only moves the archive past
				// data that version 100 stored at this point.
				SlpArrayList aFormattedScaleConfigs=new SlpArrayList();
				aFormattedScaleConfigs.SlpSerialize(ar);
			}

			// After a load, the label formats and the scale configuration are bound again to the
			// setups of the running application.
			if(ar.IsLoading())
			{
				InitConfigSetups();
			}
		}
		#endregion
		/// <summary>
		/// Bitmaps belong to the library shared by all data sets. While m_Library is null this call
		/// does nothing, and GetBkgBitmap below returns null.
		/// </summary>
		public void InsertBkgBmp(SlpLogo newBkgBmp)
		{
			if(m_Library!=null)
			{
				m_Library.InsertBkgBmp(newBkgBmp);
			}
		}

		public SlpLogo GetBkgBitmap(int nBmpNo)
		{
			if(m_Library!=null)
			{
				return m_Library.GetBkgBitmap(nBmpNo);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Removal is forwarded the same way and silently skipped when there is no library.
		/// </summary>
		public void RemoveBkgBmp(int nBmpNo)
		{
			if(m_Library!=null)
			{
				m_Library.RemoveBkgBmp(nBmpNo);
			}
		}

		/// <summary>
		/// Keeps m_aLabelFormats sorted by header format number. A label whose number is already
		/// present replaces that entry; otherwise it is inserted before the first larger number or
		/// appended. Example: numbers 1, 4, 7 and a new 4 replace index 1; a new 5 is inserted at
		/// index 2. The back reference to this data set is set first, also when replacing.
		/// </summary>
		public void InsertLabel(SlpLabelFormat newLabel)
		{
			newLabel.m_cfgDataSet=this;
			for(int n=0; n<m_aLabelFormats.Count; n++)
			{
				SlpLabelFormat label=(SlpLabelFormat)m_aLabelFormats[n];
				if(label.m_Header.m_nFormatNo==newLabel.m_Header.m_nFormatNo)
				{
					m_aLabelFormats[n]=newLabel;
					return;
				}
				if(label.m_Header.m_nFormatNo>newLabel.m_Header.m_nFormatNo)
				{
					m_aLabelFormats.Insert(n, newLabel);
					return;
				}
			}
			m_aLabelFormats.Add(newLabel);
		}

		/// <summary>
		/// Same replace-or-insert rule for logos keyed by m_nLogoNo; the list must already be
		/// sorted for the result to stay sorted.
		/// </summary>
		public void InsertLogo(SlpLogo newLogo)
		{
			for(int n=0; n<m_aLogos.Count; n++)
			{
				SlpLogo logo=(SlpLogo)m_aLogos[n];
				if(logo.m_nLogoNo==newLogo.m_nLogoNo)
				{
					m_aLogos[n]=newLogo;
					return;
				}
				if(logo.m_nLogoNo>newLogo.m_nLogoNo)
				{
					m_aLogos.Insert(n, newLogo);
					return;
				}
			}
			m_aLogos.Add(newLogo);
		}

		/// <summary>
		/// Same replace-or-insert rule for field titles keyed by m_nTitleNo.
		/// </summary>
		public void InsertTitle(SlpFieldTitle newTitle)
		{
			for(int n=0; n<m_aTitles.Count; n++)
			{
				SlpFieldTitle title=(SlpFieldTitle)m_aTitles[n];
				if(title.m_nTitleNo==newTitle.m_nTitleNo)
				{
					m_aTitles[n]=newTitle;
					return;
				}
				if(title.m_nTitleNo>newTitle.m_nTitleNo)
				{
					m_aTitles.Insert(n, newTitle);
					return;
				}
			}
			m_aTitles.Add(newTitle);
		}

		public void RemoveLabel(int nLabelNo)
		{
			for(int n=0; n<m_aLabelFormats.Count; n++)
			{
				if(((SlpLabelFormat)m_aLabelFormats[n]).m_Header.m_nFormatNo==nLabelNo)
				{
					m_aLabelFormats.RemoveAt(n);
					// Setting n to Count ends the loop after the first match, so only one label
					// with that number is removed.
					n=m_aLabelFormats.Count;
				}
			}
		}

		/// <summary>
		/// Removes the first logo with the number and stops; an unknown number changes nothing.
		/// </summary>
		public void RemoveLogo(int nLogoNo)
		{
			for(int n=0; n<m_aLogos.Count; n++)
			{
				if(((SlpLogo)m_aLogos[n]).m_nLogoNo==nLogoNo)
				{
					m_aLogos.RemoveAt(n);
					return;
				}
			}
		}

		public void RemoveTitle(int nTitleNo)
		{
			for(int n=0; n<m_aTitles.Count; n++)
			{
				if(((SlpFieldTitle)m_aTitles[n]).m_nTitleNo==nTitleNo)
				{
					m_aTitles.RemoveAt(n);
					return;
				}
			}
		}

		/// <summary>
		/// Binds every label format to the label setup of its own m_nModel and records whether any
		/// of them fails CheckIfValid. It then makes sure the scale configuration has a scale
		/// config setup for this data set's model, and resizes its ROM switch and PLU file arrays
		/// to the sizes that setup declares. The flag is reset first so that an earlier result does
		/// not carry over.
		/// </summary>
		public void InitConfigSetups()
		{
			m_bHasInvalidLabelData=false;
			foreach(SlpLabelFormat labelFormat in m_aLabelFormats)
			{
				labelFormat.m_LabelSetup=SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(labelFormat.m_nModel);
				if(!labelFormat.CheckIfValid())
				{
					m_bHasInvalidLabelData=true;
				}
			}

			// Without a scale configuration, or when no setup exists for m_nModel, the method ends
			// after the label pass and both arrays keep their lengths.
			if(m_ScaleConfig==null)
			{
				return;
			}

			// A setup that is already assigned is kept, and the lookup is skipped.
			if(m_ScaleConfig.m_ScaleConfigSetup==null)
			{
				SlpSetupScaleConfig scaleConfigSetup=SlpApp.theApp.theSetup.m_ScaleConfigSetup.GetSetupForScale(m_nModel);
				if(scaleConfigSetup==null)
				{
					return;
				}
				m_ScaleConfig.m_ScaleConfigSetup=scaleConfigSetup;
			}

			// Prefix-preserving resize: an old length of 8 with a setup size of 12 copies bytes 0
			// to 7 and leaves bytes 8 to 11 at zero; an old length of 12 with a size of 8 keeps
			// bytes 0 to 7 and drops the rest.
			if(m_ScaleConfig.m_aRomSwitches.Length != m_ScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize)
			{
				int nOldSize=m_ScaleConfig.m_aRomSwitches.Length;
				byte[] aTemp=m_ScaleConfig.m_aRomSwitches;
				m_ScaleConfig.m_aRomSwitches=new byte[m_ScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize];
				for(int n=0; n<nOldSize && n<m_ScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize; n++)
				{
					m_ScaleConfig.m_aRomSwitches[n]=aTemp[n];
				}
				for(int n=nOldSize; n<m_ScaleConfig.m_ScaleConfigSetup.m_nRomSwitchSize; n++)
				{
					m_ScaleConfig.m_aRomSwitches[n]=0;
				}
			}

			// Same resize for the PLU file bytes against m_nPluFileSize; when the lengths are
			// equal the existing array object stays in place.
			if(m_ScaleConfig.m_aPluFile.Length != m_ScaleConfig.m_ScaleConfigSetup.m_nPluFileSize)
			{
				int nOldSize=m_ScaleConfig.m_aPluFile.Length;
				byte[] aTemp=m_ScaleConfig.m_aPluFile;
				m_ScaleConfig.m_aPluFile=new byte[m_ScaleConfig.m_ScaleConfigSetup.m_nPluFileSize];
				for(int n=0; n<nOldSize && n<m_ScaleConfig.m_ScaleConfigSetup.m_nPluFileSize; n++)
				{
					m_ScaleConfig.m_aPluFile[n]=aTemp[n];
				}
				for(int n=nOldSize; n<m_ScaleConfig.m_ScaleConfigSetup.m_nPluFileSize; n++)
				{
					m_ScaleConfig.m_aPluFile[n]=0;
				}
			}
		}

		public string m_sName="";
		public SlpCountryVersion m_nCountryVersion = SlpCountryVersion.HongKong;
		public SlpScaleModel m_nModel;

		/// <summary>
		/// Set by InitConfigSetups; true when at least one label format failed CheckIfValid.
		/// </summary>
		public bool m_bHasInvalidLabelData;

		/// <summary>
		/// Owning library, assigned by SlpConfigLibrary while loading; this class does not
		/// serialize it.
		/// </summary>
		public SlpConfigLibrary m_Library;

		public SlpScaleConfig m_ScaleConfig;		
		public SlpArrayList m_aLabelFormats=new SlpArrayList();
		public SlpArrayList m_aLogos=new SlpArrayList();
		public SlpArrayList m_aTitles=new SlpArrayList();
	}

	#endregion

	#region SlpConfigLibrary

	/// <summary>
	/// Named collection of per-model data sets, plus background bitmaps shared by all of them and
	/// kept sorted by m_nLogoNo.
	/// </summary>
	public class SlpConfigLibrary : ISlpSetupItem
	{
		public SlpConfigLibrary()
		{
		}

		#region Serialisation

		// Version 1.0
		public void SlpSerialize(SlpArchive ar)
		{
			// Bitmaps are stored only from version 101 on; when older data is read, the list keeps
			// its current contents.
			int nArVersion = ar.CheckVersion(101);

			ar.SerializeString(ref m_sName);

			m_aDataSets.SlpSerialize(ar);

			if(nArVersion>=101)
			{
				m_aBkgBmps.SlpSerialize(ar);
			}

			// Each data set gets its back reference. A data set whose model has no label setup is
			// removed, and n is decremented so the element shifted into slot n is checked next.
			// Example: with three sets where the second has no setup, it is removed, n goes from 1
			// back to 0, and the loop's increment brings it to 1, which is now the former third
			// set. Labels here get the setup for the data set's model, whereas InitConfigSetups
			// looked it up by each label's own model.
			if(ar.IsLoading())
			{
				for(int n=0; n<m_aDataSets.Count; n++)
				{
					SlpConfigDataSet dataSetSPA3=(SlpConfigDataSet)m_aDataSets[n];
					dataSetSPA3.m_Library=this;
					SlpSetupLabel setInfoSPA3 = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(dataSetSPA3.m_nModel);
					if(setInfoSPA3==null)
					{
						m_aDataSets.RemoveAt(n);
						n--;
					}
					else
					{
						foreach(SlpLabelFormat label in dataSetSPA3.m_aLabelFormats)
						{
							label.m_cfgDataSet=dataSetSPA3;
							label.m_LabelSetup=setInfoSPA3;
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns the first data set whose model matches, or null.
		/// </summary>
		public SlpConfigDataSet GetDataSet(SlpScaleModel nModel)
		{
			foreach(SlpConfigDataSet configSPA3 in m_aDataSets)
			{
				if(configSPA3.m_nModel==nModel)
				{
					return configSPA3;
				}
			}
			return null;
		}

		/// <summary>
		/// Replace-or-insert by m_nLogoNo, as in SlpConfigDataSet.InsertLogo; e.g. numbers 2, 6 and
		/// a new 3 give 2, 3, 6.
		/// </summary>
		public void InsertBkgBmp(SlpLogo newBkgBmp)
		{
			for(int n=0; n<m_aBkgBmps.Count; n++)
			{
				SlpLogo bmp=(SlpLogo)m_aBkgBmps[n];
				if(bmp.m_nLogoNo==newBkgBmp.m_nLogoNo)
				{
					m_aBkgBmps[n]=newBkgBmp;
					return;
				}
				if(bmp.m_nLogoNo>newBkgBmp.m_nLogoNo)
				{
					m_aBkgBmps.Insert(n, newBkgBmp);
					return;
				}
			}
			m_aBkgBmps.Add(newBkgBmp);
		}

		/// <summary>
		/// Linear search that returns the first bitmap with that number, or null.
		/// </summary>
		public SlpLogo GetBkgBitmap(int nBmpNo)
		{
			for(int n=0; n<m_aBkgBmps.Count; n++)
			{
				SlpLogo bmp=(SlpLogo)m_aBkgBmps[n];
				if(bmp.m_nLogoNo==nBmpNo)
				{
					return bmp;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes only the first bitmap with that number.
		/// </summary>
		public void RemoveBkgBmp(int nBmpNo)
		{
			for(int n=0; n<m_aBkgBmps.Count; n++)
			{
				if(((SlpLogo)m_aBkgBmps[n]).m_nLogoNo==nBmpNo)
				{
					m_aBkgBmps.RemoveAt(n);
					return;
				}
			}
		}

		public string m_sName="";
		public bool m_bIsBkgBmpModified;
		public SlpArrayList m_aDataSets=new SlpArrayList();
		public SlpArrayList m_aBkgBmps=new SlpArrayList();
	}

	#endregion
}
