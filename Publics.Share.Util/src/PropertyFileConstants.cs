using Microsoft.VisualBasic;

namespace Publics.Share.Util
{
    /// <summary>
    /// プロパティファイル　KEYVALUE KEY 定義
    /// </summary>
    /// <remarks></remarks>
    public class PropertyFileConstants
    {
        /// <summary>
        /// コードプロパティファイル定義
        /// </summary>
        public const string CODE_MASTER_PROPERTIES = "CodeMaster.properties";

        /// <summary>
        /// ファイルプロパティファイル定義
        /// </summary>
        public const string FILE_INFO_PROPERTIES = "FileInfo.properties";

        /// <summary>
        /// 業務プロパティファイル定義
        /// </summary>
        public const string JOB_INFO_PROPERTIES = "JobInfo.properties";
    }
}
