namespace Publics.Share.Util
{
    public class MessageIdConstants
    {
        #region 情報メッセージID
        /// <summary>
        /// 開始処理ログID
        /// </summary>
        public const string APPLICATION_START_LOG_ID = "MWMA0001I";

        /// <summary>
        /// 終了処理ログID
        /// </summary>
        public const string APPLICATION_END_LOG_ID = "MWMA0002I";

        /// <summary>
        /// 処理実行　ログID
        /// </summary>
        public const string WORK_START_LOG_ID = "MWMA0003I";

        /// <summary>
        /// 処理終了　ログID
        /// </summary>
        public const string WORK_END_LOG_ID = "MWMA0004I";

        /// <summary>
        /// 画面遷移　ログID
        /// </summary>
        public const string DISPLAY_MOVE_LOG_ID = "MWMA0005I";

        /// <summary>
        /// NONE
        /// </summary>
        public const string FILE_MAKE_OK_INFO_ID = "MWMA0006I";

        /// <summary>
        /// 中止ログ
        /// </summary>
        public const string WORK_CANSEL_LOG_ID = "MWMA0007I";

        /// <summary>
        /// 完了ログ
        /// </summary>
        public const string WORK_FINISH_LOG_ID = "MWMA0008I";
        #endregion

        #region 警告メッセージID
        /// <summary>
        /// 指定したファイルが存在しません。
        /// </summary>
        public const string FILE_NOT_FOUND_WARNING = "MWMA0002W";

        /// <summary>
        /// 削除確認メッセージ
        /// </summary>
        public const string DELETE_SELECTED_DATA_WARNING = "MWMA0003W";

        /// <summary>
        /// 画面データ制御メッセージ
        /// </summary>
        public const string DISP_DATA_CONTROL_WARNING = "MWMA0004W";

        /// <summary>
        /// 既にPG実行中メッセージ
        /// </summary>
        public const string PG_ALREADEY_EXECUTED = "MWMA0005W";
        #endregion

        #region エラーメッセージID
        /// <summary>
        /// 必須入力エラーメッセージ
        /// </summary>
        public const string HISSU_ERROR_MESSAGE_ID = "MWMA0001E";

        /// <summary>
        /// 最低〇桁エラーメッセージ文字数指定
        /// </summary>
        public const string MIN_LENGTH_ERROR_MESSAGE_ID = "MWMA0002E";

        /// <summary>
        /// 〇桁エラーメッセージ文字数指定
        /// </summary>
        public const string FIXED_LENGTH_ERROR_MESSAGE_ID = "MWMA0003E";

        /// <summary>
        /// 最大〇桁エラーメッセージ文字数指定
        /// </summary>
        public const string MAX_LENGTH_ERROR_MESSAGE_ID = "MWMA0004E";

        /// <summary>
        /// 半角表記エラーメッセージ
        /// </summary>
        public const string HANKAKU_ERROR_MESSAGE_ID = "MWMA0005E";

        /// <summary>
        /// 全角表記エラーメッセージ
        /// </summary>
        public const string ZENKAKU_ERROR_MESSAGE_ID = "MWMA0006E";

        /// <summary>
        /// 数値型エラーメッセージ
        /// </summary>
        public const string NUMBER_ERROR_MESSAGE_ID = "MWMA0007E";

        /// <summary>
        /// 半角英数記号エラーメッセージ
        /// </summary>
        public const string ALPHA_NUM_ERROR_MESSAGE_ID = "MWMA0008E";

        /// <summary>
        /// 全角かなエラーメッセージ
        /// </summary>
        public const string ZENKAKU_KANA_ERROR_MESSAGE_ID = "MWMA0009E";

        /// <summary>
        /// 西暦エラーメッセージ
        /// </summary>
        public const string SEIREKI_ERROR_MESSAGE_ID = "MWMA0010E";

        /// <summary>
        /// 和暦エラーメッセージ
        /// </summary>
        public const string WAREKI_ERROR_MESSAGE_ID = "MWMA0011E";

        /// <summary>
        /// 範囲エラーメッセージ
        /// </summary>
        public const string BREAK_ERROR_MESSAGE_ID = "MWMA0012E";

        /// <summary>
        /// 半角・カンマエラーメッセージ
        /// </summary>
        public const string HANKAKU_KANMA_ERROR_MESSAGE_ID = "MWMA0013E";

        /// <summary>
        /// 外字エラーメッセージ
        /// </summary>
        public const string GAIJI_ERROR_MESSAGE_ID = "MWMA0014E";

        /// <summary>
        /// 指定値検査エラーメッセージ
        /// </summary>
        public const string VALUE_BETWEEN_ERROR_MESSAGE_ID = "MWMA0015E";

        /// <summary>
        /// コードエラーメッセージ
        /// </summary>
        public const string CODE_ERROR_MESSAGE_ID = "MWMA0016E";

        /// <summary>
        /// From～To必須入力エラーメッセージ
        /// </summary>
        public const string FROM_TO_MINYURYOKU_ERROR_MESSAGE_ID = "MWMA0022E";

        /// <summary>
        /// From～To関係エラーメッセージ
        /// </summary>
        public const string FROM_TO_KANKEI_ERROR_MESSAGE_ID = "MWMA0023E";

        /// <summary>
        /// 修正対象選択エラーメッセージ
        /// </summary>
        public const string EDIT_SELECTED_CHECK_ERROR__MESSAGE_ID = "MWMA0026E";

        /// <summary>
        /// 削除対象選択エラーメッセージ
        /// </summary>
        public const string DELETE_SELECTED_CHECK_ERROR__MESSAGE_ID = "MWMA0027E";

        /// <summary>
        /// 半角全角入力エラーメッセージ
        /// </summary>
        public const string ALL_ZENKAKU_ALL_HANKAKU_ERROR_MESSAGE_ID = "MWMA0028E";

        /// <summary>
        /// 最低〇バイトエラーメッセージ文字数指定
        /// </summary>
        public const string MIN_LENGTH_BYTE_ERROR_MESSAGE_ID = "MWMA0029E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_01_ERROR_MESSAGE_ID = "MWMA0201E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_02_ERROR_MESSAGE_ID = "MWMA0201E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_03_ERROR_MESSAGE_ID = "MWMA0203E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_04_ERROR_MESSAGE_ID = "MWMA0204E";

        /// <summary>
        /// 診療年月の取得が出来ません。
        /// </summary>
        public const string SOKAN_05_ERROR_MESSAGE_ID = "MWMA0205E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_06_ERROR_MESSAGE_ID = "MWMA0206E";

        /// <summary>
        /// 診療年月の取得が出来ません。
        /// </summary>
        public const string SOKAN_07_ERROR_MESSAGE_ID = "MWMA0207E";

        /// <summary>
        /// 送付する疑義情報が存在しません。再度ご確認ください。
        /// </summary>
        public const string SOKAN_08_ERROR_MESSAGE_ID = "MWMA0208E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_09_ERROR_MESSAGE_ID = "MWMA0209E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_10_ERROR_MESSAGE_ID = "MWMA0210E";

        /// <summary>
        /// 既に同じ送付先機関番号と診療年月で取込済みです。
        /// </summary>
        public const string SOKAN_11_ERROR_MESSAGE_ID = "MWMA0211E";

        /// <summary>
        /// 全ての疑義情報データがデータベースに登録されました。
        /// </summary>
        public const string SOKAN_12_ERROR_MESSAGE_ID = "MWMA0212E";

        /// <summary>
        /// 疑義情報データがファイル内に存在しません。
        /// </summary>
        public const string SOKAN_13_ERROR_MESSAGE_ID = "MWMA0213E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_14_ERROR_MESSAGE_ID = "MWMA0214E";

        /// <summary>
        /// 送付先機関番号と診療年月でデータが見つかりません。
        /// </summary>
        public const string SOKAN_15_ERROR_MESSAGE_ID = "MWMA0215E";

        /// <summary>
        /// 請求一覧のエクセル書き込みに失敗しました。
        /// このまま続行するとデフォルト値で書き込みます。
        /// </summary>
        public const string SOKAN_16_ERROR_MESSAGE_ID = "MWMA0216E";

        /// <summary>
        /// 表示データを作成中です。
        /// この間は別の操作を行う事が出来ません。
        /// </summary>
        public const string SOKAN_17_ERROR_MESSAGE_ID = "MWMA0217E";

        /// <summary>
        /// 送付が完了しました。
        /// </summary>
        public const string SOKAN_18_ERROR_MESSAGE_ID = "MWMA0218E";

        /// <summary>
        /// 送付中に異常が発生しました。
        /// ご迷惑をおかけしますが最初から送付をやり直してください。
        /// </summary>
        public const string SOKAN_19_ERROR_MESSAGE_ID = "MWMA0219E";

        /// <summary>
        /// 送付中に異常が発生しました。ご迷惑をおかけしますが
        /// 最初から送付をやり直してください。
        /// </summary>
        public const string SOKAN_20_ERROR_MESSAGE_ID = "MWMA0220E";

        /// <summary>
        /// ファイル削除エラー
        /// </summary>
        public const string SOKAN_21_ERROR_MESSAGE_ID = "MWMA0221E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_22_ERROR_MESSAGE_ID = "MWMA0222E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_23_ERROR_MESSAGE_ID = "MWMA0223E";

        /// <summary>
        /// 診療年月の取得が出来ません。
        /// </summary>
        public const string SOKAN_24_ERROR_MESSAGE_ID = "MWMA0224E";

        /// <summary>
        /// 送付する疑義情報が存在しません。再度ご確認ください。
        /// </summary>
        public const string SOKAN_25_ERROR_MESSAGE_ID = "MWMA0225E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_26_ERROR_MESSAGE_ID = "MWMA0226E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_27_ERROR_MESSAGE_ID = "MWMA0227E";

        /// <summary>
        /// 診療年月の取得が出来ません。
        /// </summary>
        public const string SOKAN_28_ERROR_MESSAGE_ID = "MWMA0228E";

        /// <summary>
        /// 送付する疑義情報が存在しません。再度ご確認ください。
        /// </summary>
        public const string SOKAN_29_ERROR_MESSAGE_ID = "MWMA0229E";

        /// <summary>
        /// 送付先機関番号エラー
        /// </summary>
        public const string SOKAN_30_ERROR_MESSAGE_ID = "MWMA0230E";

        /// <summary>
        /// 送付先機関番号がマイコン請求を行っていない医療機関に紐付いています。
        /// </summary>
        public const string SOKAN_31_ERROR_MESSAGE_ID = "MWMA0231E";

        /// <summary>
        /// 診療年月の取得が出来ません。
        /// </summary>
        public const string SOKAN_32_ERROR_MESSAGE_ID = "MWMA0232E";

        /// <summary>
        /// 送信可能データが1件もありません。
        /// </summary>
        public const string SOKAN_33_ERROR_MESSAGE_ID = "MWMA0233E";

        /// <summary>
        /// 更新中です。この間はPGを終了できません。
        /// </summary>
        public const string SOKAN_34_ERROR_MESSAGE_ID = "MWMA0234E";

        /// <summary>
        /// 送付の設定が中断しました。ご迷惑をおかけしますが
        /// 最初から送付の設定をやり直してください。
        /// </summary>
        public const string SOKAN_35_ERROR_MESSAGE_ID = "MWMA0235E";

        /// <summary>
        /// データを削除中です。この間はPGを終了できません。
        /// </summary>
        public const string SOKAN_36_ERROR_MESSAGE_ID = "MWMA0236E";

        #region 汎用検索画面
        /// <summary>
        /// 【%1】で検索を行うフィールドを選択して下さい。
        /// <para>0:無し、1:メッセージID、2:検索を行うフィールド</para>
        /// </summary>
        public const string EMC_SELECT_FIELD = "MWMC0001I";

        /// <summary>
        /// 入力した文字列を含む最初のレコードに移動しました。
        /// <para>0:無し、1:メッセージID</para>
        /// </summary>
        public const string EMC_MOVE_FIRST_RECORD = "MWMC0007I";

        /// <summary>
        /// 存在し合致しました。
        /// <para>0:無し、1:メッセージID</para>
        /// </summary>
        public const string EMC_EXIST_MATCH = "MWMC0008I";

        /// <summary>
        /// 存在しませんでした。
        /// <para>0:無し、1:メッセージID</para>
        /// </summary>
        public const string EMC_NONEXISTENT = "MWMC0009I";

        /// <summary>
        /// 【%1】より下には【%2】は見つかりませんでした。
        /// ファイルの最後まで検索しましたが、指定した条件を満たすデータが見つかりませんでした。
        /// 向きを変更して再度検索を行しますか？
        /// <para>0:無し、1:上、2:【入力した文字列】</para>
        /// </summary>
        public const string EMC_CANT_FIND_DOWN = "MWMC0012Q";

        /// <summary>
        /// 【%1】より上には【%2】は見つかりませんでした。
        /// ファイルの最後まで検索しましたが、指定した条件を満たすデータが見つかりませんでした。
        /// 向きを変更して再度検索を行しますか？
        /// <para>0:無し、1:下、2:【入力した文字列】</para>
        /// </summary>
        public const string EMC_CANT_FIND_UP = "MWMC0013Q";
        #endregion

        /// <summary>
        /// システムエラーの場合ログに書き込むメッセージID
        /// </summary>
        public const string SYSTEM_ERROR_MESSAGE_ID = "MWMA9999E";
        #endregion

        #region デバッグ用のパターン
        /// <summary>
        /// 処理開始ログのメッセージログID（デバッグ用）
        /// </summary>
        public const string DEBUG_WORK_START_LOG_ID = "MWMA0001D";

        /// <summary>
        /// 処理終了メッセージログのメッセージログID（デバッグ用）
        /// </summary>
        public const string DEBUG_WORK_END_LOG_ID = "MWMA0002D";
        #endregion
    }
}
