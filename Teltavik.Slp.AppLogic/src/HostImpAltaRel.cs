// Written for the build: the host import of the AltaRel customer (scheduler customer code
// PNGDCPT, SlpUtils.IsAltaRel). It reads the ALTA article files (and their delete files) that
// HostImpArgentinaRenbenex reads.
namespace Teltavik.Slp.AppLogic
{
    public class HostImpAltaRel : HostImpArgentinaRenbenex
    {
    }
}
