using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpFieldValue : ISlpSetupItem
	{
		//**********************************************************
		//		Public Interface
		//**********************************************************
		public int		m_nValue;
		public string	m_sName = "";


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
		public virtual void SlpSerialize(SlpArchive ar)
		{
			// Fields are read and written in this order, name then value; changing it breaks
			// archives already stored.
			ar.CheckVersion(100);

			ar.SerializeString(ref m_sName);
			ar.SerializeInt32(ref m_nValue);
		}

		//----------------------------------------------------------
		//
		//	NAME:	Copy
		//
		//	ABS:	Copies one slpFieldValue obj to another.
		//
		//	ARGS:	slpValue	: the source
		//
		//	RTNS:	
		//
		//----------------------------------------------------------
		public virtual void Copy(SlpFieldValue slpValue)
		{
			m_sName = slpValue.m_sName;
			m_nValue = slpValue.m_nValue;
		}

		public SlpFieldValue()
		{
		}

		public SlpFieldValue(int nValue, string sName)
		{
			m_nValue = nValue;
			m_sName = sName;
		}

		/// <summary>
		/// Copy constructor; the name string reference is shared, which is harmless as strings are
		/// immutable.
		/// </summary>
		public SlpFieldValue(SlpFieldValue slpValue)
		{
			Copy(slpValue);
		}
	}
}
