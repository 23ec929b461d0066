using System.Collections;

using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// SlpFieldComparer deals with ordering an Enabled|SeqNo|Field list
	/// </summary>
	public class SlpFieldComparer : IComparer
	{
		public bool	m_bConsiderDispSetting;	// whether or not consider Display setting field
		public bool	m_bConsiderPrintSetting;		// whether or not consider Print setting field
		public bool	m_bConsiderDispCharStrSetting;	// whether or not consider DispCharStr setting field

		//=============================================================
		//		public methods
		//=============================================================

		//-------------------------------------------------------------
		//
		//	NAME:	IComparer::Compare
		//
		//	ABS:	Compare two fields
		//
		//	ARGS:	x	: ptr to one field
		//			y	: ptr to other field
		//
		//	RTNS:	-1 if x < y, 1 if x > y else 0
		//
		//-------------------------------------------------------------
		public int Compare(object x, object y)
		{
			// Ordering is enabled first, then displayed and printed fields when those flags are
			// set, then by sequence number.
			if(((SlpField)x).m_bIsEnabled != ((SlpField)y).m_bIsEnabled)
			{
				if(((SlpField)x).m_bIsEnabled)
					return(-1);
				else
					return(1);
			}

			if(m_bConsiderDispSetting && (((SlpField)x).m_bIsDisplay != ((SlpField)y).m_bIsDisplay))
			{
				if(((SlpField)x).m_bIsDisplay)
					return(-1);
				else
					return(1);
			}

			if(m_bConsiderPrintSetting && (((SlpField)x).m_bIsPrint != ((SlpField)y).m_bIsPrint))
			{
				if(((SlpField)x).m_bIsPrint)
					return(-1);
				else
					return(1);
			}
			long	lhs, rhs;
			// With the print setting considered, the print sequence number is used instead of
			// m_nSeqNo; equal numbers compare as 0, so sorts may leave such fields in any order.
			if(m_bConsiderPrintSetting)
			{
				lhs = ((SlpField)x).m_nPrintSeqNo;
				rhs = ((SlpField)y).m_nPrintSeqNo;
			}
			else
			{
				lhs = ((SlpField)x).m_nSeqNo;
				rhs = ((SlpField)y).m_nSeqNo;
			}
			if(lhs < rhs)
				return(-1);
			else if(lhs > rhs)
				return(1);
			else 
				return(0);
		}




		//=============================================================
		//		Construction
		//=============================================================
		public SlpFieldComparer()
		{
		}

	} // class SlpFieldComparer

} // namespace Teltavik.Slp.Setup
