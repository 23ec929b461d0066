// Written for the build: the PLU states that HostImpZentaViaDta writes into the lock flag
// (PLU_FIELDS.LOCKFLAG): a PLU marked deleted by the host is locked.
namespace Teltavik.Slp.AppLogic
{
    public enum SlpPluStatus : int
    {
        PLU_ACTIVE = 0,
        PLU_DELETED = 1,
    }
}
