using GrapeCity.Enterprise.Data.Expressions.Tools;
namespace GrapeCity.Data.ExpressionInfo.Compilation
{
    /// <summary>
    /// トークンの範囲情報をあらわします。
    /// </summary>
    internal sealed class SourceSpan
    {
        /// <summary>
        /// トークンの開始位置を返します。
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.Parser.Location Start { get; }
        /// <summary>
        /// トークンの終了位置を返します。
        /// </summary>
        public GrapeCity.Enterprise.Data.Expressions.Parser.Location Finish { get; }
        /// <summary>
        /// トークンのファイルを返します。
        /// </summary>
        public string File { get; }
        /// <summary>
        /// トークンの行を返します。
        /// </summary>
        public long Line { get; }

        /// <summary>
        /// <see cref="SourceSpan"/>を初期化します。
        /// </summary>
        /// <param name="start">トークンの開始位置。</param>
        /// <param name="finish">トークンの終了位置。</param>
        /// <param name="file">トークンのファイル。</param>
        /// <param name="line">トークンの行。</param>
        public SourceSpan(GrapeCity.Enterprise.Data.Expressions.Parser.Location start, GrapeCity.Enterprise.Data.Expressions.Parser.Location finish, string file, long line)
        {
            // Start and Finish are stored as given; nothing here checks that Finish comes after
            // Start or that both refer to File.
            this.Start = start;
            this.Finish = finish;
            // File may be null; no check is made, so callers that read it must allow for that.
            this.File = file;
            this.Line = line;
        }
    }
}
