/*
 * Holds a label format's header as eleven integers, including format number, linked format, size,
 * unit count, rotation, feed length, colour flag and label version. SlpSerialize reads or writes
 * them through an SlpArchive, and Copy transfers every field from another header.
 */
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
	//========================================================================
	public class SlpLabelHeader : ISlpSetupItem
	{
		public int	m_nFormatNo;
		public int	m_nLinkedFormat;
		public int  m_nWidth;
		public int  m_nHeight;
		public int  m_nNumUnits;
  		public int  m_nRotation;
 		public int  m_nFeedLength;
		public int  m_nFormat1;
		public int  m_nFormat2;
        public int m_nColorFlag;
        public int m_nLabVersion;
		//========================================================================
		public SlpLabelHeader()
		{
		}
		//========================================================================
		public  void SlpSerialize(SlpArchive ar) 
		{
			// Version 100 is checked, but no field depends on it. The eleven integers are always
			// serialized in this fixed order, so reads and writes must keep it.
			int nVersion = ar.CheckVersion(100);

			ar.SerializeInt32(ref m_nFormatNo);
			ar.SerializeInt32(ref m_nLinkedFormat);
			ar.SerializeInt32(ref m_nWidth);
			ar.SerializeInt32(ref m_nHeight);
			ar.SerializeInt32(ref m_nNumUnits); 
			ar.SerializeInt32(ref m_nRotation);
			ar.SerializeInt32(ref m_nFeedLength);
			ar.SerializeInt32(ref m_nFormat1);
			ar.SerializeInt32(ref m_nFormat2);
			ar.SerializeInt32(ref m_nColorFlag); 
			ar.SerializeInt32(ref m_nLabVersion); 
		}//SlpSerialize
		//========================================================================
		public void Copy(SlpLabelHeader src)
		{
			// Copies all eleven fields, including the colour flag and label version, so the target
			// header matches src exactly.
			m_nFormatNo = src.m_nFormatNo;
			m_nLinkedFormat = src.m_nLinkedFormat;
			m_nWidth = src.m_nWidth;
			m_nHeight = src.m_nHeight;
			m_nNumUnits = src.m_nNumUnits;
			m_nRotation = src.m_nRotation;
			m_nFeedLength = src.m_nFeedLength;
			m_nFormat1 = src.m_nFormat1;
			m_nFormat2 = src.m_nFormat2;
			m_nColorFlag = src.m_nColorFlag;
			m_nLabVersion = src.m_nLabVersion;
		}

	} //class SlpLabelHeader

} //namespace Teltavik.Slp.ScaleDb
