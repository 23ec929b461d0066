/*
 * Holds one logo image with its number, name, scale model and a flag telling whether the stored
 * bytes are compressed. SlpSerialize writes or reads these fields through an SlpArchive in a fixed
 * order. GetImageData and SetImageData convert between the raw bitmap that callers use and the
 * form kept in m_aLogoImage, decompressing or compressing when the flag is 1.
 */
using System;
using System.Windows.Forms;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.ScaleDb
{
    public class SlpLogo : ISlpSetupItem
    {
        public int m_nLogoNo = 0;
        public int m_nIsCompressData = 0;
        public byte[] m_aLogoImage = null;
        public long m_nLogoLength = 0;
        public String m_sLogoName = "";
        public SlpScaleModel m_nModel;

        public SlpLogo()
        {
        }

        public void SlpSerialize(SlpArchive ar)
        {
            // Fields must be read in the same order they are written: name, number, model,
            // compression flag, length, then bytes.
            ar.CheckVersion(100);

            ar.SerializeString(ref m_sLogoName);
            ar.SerializeInt32(ref m_nLogoNo);
            int nValue = (int)m_nModel;
            // The model enum goes through an int so the archive only handles Int32 values.
            ar.SerializeInt32(ref nValue);
            m_nModel = (SlpScaleModel)nValue;
            ar.SerializeInt32(ref m_nIsCompressData);

            if (ar.IsStoring())
            {
                // When storing, the length is taken from the array itself, so m_aLogoImage must
                // not be null at this point.
                m_nLogoLength = m_aLogoImage.GetLongLength(0);
            }

            ar.SerializeInt64(ref m_nLogoLength);

            if (ar.IsLoading())
            {
                // On load the buffer is sized from the stored length before the byte array is
                // filled into it.
                m_aLogoImage = new byte[m_nLogoLength];
            }

            ar.SerializeByteArray(ref m_aLogoImage);
        }

        public byte[] GetImageData(out long nLogoLength, out int nIsCompressData)
        {
            byte[] aLogoData = null;

            nIsCompressData = m_nIsCompressData;

            // With the flag set, callers get freshly decompressed bytes and their length, not the
            // stored compressed size.
            if ((m_nIsCompressData == 1) && (m_aLogoImage != null))
            {
                aLogoData = SlpUtils.DecompressBitmap(m_aLogoImage);
                nLogoLength = aLogoData.Length;
                return aLogoData;
            }
            else
            {
                nLogoLength = m_nLogoLength;
                return m_aLogoImage;
            }
        }

        public void SetImageData(byte[] aBytes, long nLogoLength, int nIsCompressData)
        {
            m_nIsCompressData = nIsCompressData;

            if ((nIsCompressData == 1) && (aBytes != null))
            {
                // The length passed in is ignored in this branch; m_nLogoLength becomes the
                // compressed size.
                m_aLogoImage = SlpUtils.CompressBitmap(aBytes);
                m_nLogoLength = m_aLogoImage.Length;
            }
            else
            {
                m_nLogoLength = nLogoLength;
                m_aLogoImage = aBytes;
            }
        }

        public SlpLogo Clone()
        {
            Object copy = SlpArchive.MakeObjectCopy(this);
            return (SlpLogo)copy;
        }
    }
}
