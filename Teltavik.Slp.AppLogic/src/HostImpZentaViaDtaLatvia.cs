// Written for the build: the host import of the ZentaVia customer in the Baltic (Latvia) version
// (scheduler customer code SCALEDTA_LATVIA, SlpUtils.IsZentaViaDtaLatvia). It reads the same
// fixed-width ScaleDta product lines as HostImpZentaViaDta.
namespace Teltavik.Slp.AppLogic
{
    public class HostImpZentaViaDtaLatvia : HostImpZentaViaDta
    {
    }
}
