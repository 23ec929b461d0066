/*
 * Holds the key names looked up in the system definition file, plus the fixed values that two of
 * those keys can take. Each member is a compile-time string constant, so the literal text is
 * copied into every assembly that uses it. A change here takes effect there only after those
 * assemblies are rebuilt.
 */
using System;
using Microsoft.VisualBasic;

namespace Publics.Share.Util
{
    /// <summary>
    /// システム定義ファイル KEYVALUE KEY 定義
    /// </summary>
    /// <remarks></remarks>
    public class SystemConfigConstants
    {
        /* AP動作モード指定キー定義 */
        public const string DEBUG_MODE_CONF = "Mode";
        public const string EXE_FLG_CONF = "ExeFlg";
        public const string APP_EXE_DIRECTORY_CONF = "AppDirectory";
        public const string TEMPLATE_FILE_DIRECTORY_CONF = "TmplateDirectory";
        public const string LOG_FILE_DIRECTORY_CONF = "LogFileDirectory";
        public const string CODE_PROPERTY_DIRECTORY_CONF = "CodePropertyDirectory";
        public const string MSG_PROPERTY_DIRECTORY_CONF = "MsgPropertyDirectory";
        public const string MSG_PROPERTY_FILE_CONF = "MsgPropertyFileID";
        public const string VERSION = "Version";
        public const string EXT_PRM_COUNT = "ExtPrmCount";
        public const string EXT_PRM_XXX = "ExtPrm";
        public const string RETROACTIVITY_YEAR = "RetroactivityYear";
        public const string MAX_AGE = "MaxAge";
        public const string SUBMISSION_DEADLINE = "SubmissionDeadline";

        /* 動作モード定義 */
        public const string DEBUG_MODE_NOMAL = "1";
        /// <summary>
        /// These are the two values defined for the Mode key, held as the strings "1" and "2"
        /// rather than as numbers.
        /// </summary>
        public const string DEBUG_MODE_DEBUG = "2";

        /* EXE_FLG変数定義*/
        public const string EXE_FLG_RENGOKAI = "WR";
        /// <summary>
        /// These are the two-letter values defined for the ExeFlg key.
        /// </summary>
        public const string EXE_FLG_IRYOKIKAN = "WM";
        public const string EXE_FLG_SHIHARAIKIKIN = "WS";
    }
}
