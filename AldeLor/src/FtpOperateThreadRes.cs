/*
 * Holds the status code and scale success flag that DoAction returns for one exchange.
 */
namespace AldeLor
{
    /// <summary>
    /// FTPアップロードの結果を格納するクラス.
    /// </summary> 
    public class FtpOperateThreadRes
    {
        /// <summary>処理結果ステータス</summary>
        public int sts { get; set; }
        /// <summary>
        /// Starts false and is set from the flag shared across DoAction's steps.
        /// </summary>
        public bool isScaleSuccess { get; set; }

        /// <summary>
        /// FTPアップロードの結果を格納するクラスを初期化します。
        /// </summary>
        public FtpOperateThreadRes()
        {
            this.sts = 0;
            isScaleSuccess = false;
        }
    }
}
