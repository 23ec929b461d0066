/*
 * Language identifiers with fixed values: two at 0 and 1, one at 1000.
 */
namespace SyneNor {
    public enum SRLanguage {
        MES_EN = 0,
        MES_JP = 1,
        GC_CN = 1000,
    }
}
