/*
 * Numbers two system-master fields, RECORD_NO at 0 and DATA at 1, so SYSTEMMASTER_FIELDS_END is 2.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum SYSTEMMASTER_FIELDS : int
    {
        RECORD_NO,
        DATA,
        SYSTEMMASTER_FIELDS_END
    }
}
