/*
 * Holds two fixed string identifiers: one for a file and one for a temporary file.
 */
namespace Publics.Share.Util
{
    public class FileIdConstants
    {
        // 電子レセプト作成ファイルID
        public const string DENSHI_REZEPT_MAKE_FILE_ID = "FWBA001";

        // 医療機関向けレセプト情報テンポラリファイル名
        public const string MEDICAL_INFO_TEMP_FILE_NAME = "FWBA002";
    }
}
