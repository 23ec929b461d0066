/*
 * Declares ten public string constants, CWBA000 through CWBA009, so callers can refer to these
 * code IDs by name instead of repeating the literal strings.
 */
namespace Publics.Share.Util
{
    public class CodeIdConstants
    {
        public const string TODOFUKEN_CD = "CWBA000";
        public const string GENGO_CD = "CWBA001";
        public const string KABETSU_CD = "CWBA002";
        public const string BUNBEN_KUBUN_CD = "CWBA003";
        public const string KANYU_SEIDO_KUBUN_CD = "CWBA004";
        public const string HONNIN_KAZOKU_KUBUN_CD = "CWBA005";
        public const string SIZAN_UMU_CD = "CWBA006";
        public const string SHUSSANSU_CD = "CWBA007";
        public const string SANKA_IRYO_HOSYO_SEIDO_CD = "CWBA008";
        public const string TEISYUTSUSAKI_CD_ID = "CWBA009";
    }
}
