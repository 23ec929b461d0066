// Written for the build: the 8-byte message header of the scale protocol, as SlpScaleTcpServer
// fills it in ConvertHeaderToBin.
namespace Teltavik.Slp.AppLogic
{
    public struct SlpXTHeader
    {
        public int m_nMsgNo;        // message number
        public int m_nDeviceType;   // device type
        public byte m_nFlag;        // flag byte
        public int m_nSize;         // declared size of the whole message, header included
    }
}
