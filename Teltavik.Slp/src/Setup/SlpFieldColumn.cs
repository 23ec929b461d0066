using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp;

namespace Teltavik.Slp.Setup
{
	//=====================================================
	//		SlpFieldColumnList	
	//=====================================================
	[Serializable]
	public class SlpFieldColumnList : ISlpSetupItem
	{
		//**********************************************************
		//		Public Interface
		//**********************************************************
		public SlpArrayList		m_aFields = new SlpArrayList();

		//----------------------------------------------------------
		//
		//	NAME:	SlpSerialize
		//
		//	ABS:	serialise the
		//
		//	ARGS:	ar		: ref to archive
		//
		//	RTNS:	
		//
		//----------------------------------------------------------
		public void SlpSerialize(SlpArchive ar)
		{
			ar.CheckVersion(100);

			m_aFields.SlpSerialize(ar);
		}

		//----------------------------------------------------------
		//
		//	NAME:	GetSlpFieldColumn
		//
		//	ABS:	Get the specify SlpSlpFieldColumn object
		//
		//	ARGS:	nFieldId	: field Id
		//			nConfigFieldType: field type to match.
		//
		//	RTNS:	The specify object which want to get. If can't find this object, return null
		//
		//----------------------------------------------------------
		public SlpFieldColumn GetSlpFieldColumn(int nFieldId, int nConfigFieldType)
		{
			// Returns the first column that matches both id and type; duplicates after it are
			// never reached.
			foreach(SlpFieldColumn fieldColumn in m_aFields)
			{
				if((fieldColumn.m_nId == nFieldId) && ((int)fieldColumn.m_FieldType == nConfigFieldType))
					return(fieldColumn);
			}
			return(null);
		}

		/// <summary>
		/// Removes only the first column that matches both id and type and returns true; returns
		/// false when none matches. Returning right after Remove keeps the foreach from continuing
		/// over the changed list.
		/// </summary>
		public bool DelSpecifySlpFieldColumn(int nFieldId, int nConfigFieldType)
		{
			foreach(SlpFieldColumn fieldColumn in m_aFields)
			{
				if((fieldColumn.m_nId == nFieldId) && ((int)fieldColumn.m_FieldType == nConfigFieldType))
				{
					m_aFields.Remove(fieldColumn);
					return(true);
				}
			}
			return(false);
		}

	}

	//=====================================================
	//		SlpFieldColumn	
	//=====================================================
	[Serializable]
	public class SlpFieldColumn : ISlpSetupItem
	{
		public int					m_nId;					// Field Id no.
		public int					m_nSeqNo;					// Print Sequence no.
		public string				m_sName = "";					// the Field name
		public ConfigFieldType		m_FieldType = ConfigFieldType.General;				// Field Type. ex) graphics, weighing
		public SlpArrayList			m_aDisplayValue = new SlpArrayList();	// display Values.

		//**********************************************************
		//		Public Interface
		//**********************************************************
		public SlpFieldColumn()
		{
		}

		public SlpFieldColumn(int nFieldId, int nFieldType, int nSeqNo)
		{
			m_sName = "";
			m_nId = nFieldId;
			m_nSeqNo = nSeqNo;
			m_FieldType = (ConfigFieldType)nFieldType;
		}

		public SlpFieldColumn(SlpFieldColumn fieldColumn)
		{
			CopyObj(fieldColumn);
		}

		//----------------------------------------------------------
		//
		//	NAME:	SlpSerialize
		//
		//	ABS:	serialise the
		//
		//	ARGS:	ar		: ref to archive
		//
		//	RTNS:	
		//
		//----------------------------------------------------------
		public void SlpSerialize(SlpArchive ar)
		{
			// Archive order is name, id, sequence number, field type as Int32, then display
			// values; changing it breaks archives already stored.
			ar.CheckVersion(100);

			ar.SerializeString(ref m_sName);
			ar.SerializeInt32(ref m_nId);
			ar.SerializeInt32(ref m_nSeqNo);
			// The enum is serialized through a local copy, and the value is then stored back
			// into m_FieldType.
			Int32	nNewFieldType = (Int32)m_FieldType;
			ar.SerializeInt32(ref nNewFieldType);
			m_FieldType = (ConfigFieldType)nNewFieldType;
			m_aDisplayValue.SlpSerialize(ar);
		}

		//----------------------------------------------------------
		//
		//	NAME:	Copy
		//
		//	ABS:	Copies one slpFieldColumn obj to another.
		//
		//	ARGS:	two Field column object
		//
		//	RTNS:	
		//
		//----------------------------------------------------------
		public void CopyObj(SlpFieldColumn fieldColumn)
		{
			m_sName = fieldColumn.m_sName;
			m_nId = fieldColumn.m_nId;
			m_nSeqNo = fieldColumn.m_nSeqNo;
			m_FieldType = fieldColumn.m_FieldType;
			// Display values are rebuilt as new SlpFieldValue copies, so later edits to the source
			// list do not affect this column.
			m_aDisplayValue.Clear();
			SlpFieldValue	fieldValue;
			foreach(SlpFieldValue value in fieldColumn.m_aDisplayValue)
			{
				fieldValue = new SlpFieldValue(value);
				m_aDisplayValue.Add(fieldValue);
			}
		}
	}

	//=====================================================
	//		SlpFieldOffset	
	//=====================================================
	[Serializable]
	public class SlpFieldOffset : ISlpSetupItem
	{
		//**********************************************************
		//		Public Interface
		//**********************************************************
		public int			m_nId;
		public int			m_nOffset;

		//**********************************************************
		//		ISlpSetupItem interface
		//**********************************************************

		//----------------------------------------------------------
		//
		//	NAME:	SlpSerialize
		//
		//	ABS:	serialise the
		//
		//	ARGS:	ar		: ref to archive
		//
		//	RTNS:	
		//
		//----------------------------------------------------------
		public void SlpSerialize(SlpArchive ar)
		{
			// Id then offset; the order must match existing archives.
			ar.CheckVersion(100);

			ar.SerializeInt32(ref m_nId);
			ar.SerializeInt32(ref m_nOffset);
		}
	}
}
