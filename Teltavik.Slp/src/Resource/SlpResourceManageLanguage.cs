/*
 * Declares an enum of eighteen language identifiers, numbered 0 through 17 in the order they are
 * declared.
 */
using System.Resources;

namespace Teltavik.Slp.Resource
{
    public enum SlpResourceManageLanguage
    {
        zh_TW,
        zh_cn,
        TR,
        sv_SE,
        RU,
        EN,
        nl,
        It,
        FR,
        FI,
        ES,
        bg,
        TH,
        NO,
        DA,
        VI,
        PT,
        en_tt,
    }
}
