// Written for the build: the 16-byte header of the net4 scale protocol, as
// SlpNet4ScaleTcpServer fills it in ConvertHeaderToBin.
namespace Teltavik.Slp.AppLogic
{
    public struct SlpNet4Header
    {
        public int m_nCmdType;      // command type (2 or 3)
        public int m_nProVersion;   // protocol version
        public string m_sFiller;    // filler
        public int m_nSize;         // total size
    }
}
