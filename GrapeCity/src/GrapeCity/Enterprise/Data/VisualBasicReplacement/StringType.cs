using VB = Microsoft.VisualBasic;
using VBLike = Microsoft.VisualBasic.CompilerServices.LikeOperator;

namespace GrapeCity.Enterprise.Data.VisualBasicReplacement
{
    /// <summary>
    /// The Like operator of Visual Basic (wildcards ?, *, #, [list]) as expressions and filters
    /// call it, handing on to the Visual Basic runtime. Written from its callers.
    /// </summary>
    public static class StringType
    {
        public static bool StrLike(string Source, string Pattern, CompareMethod CompareOption)
            => VBLike.LikeString(Source, Pattern, (VB.CompareMethod)CompareOption);

        public static bool StrLikeBinary(string Source, string Pattern) => StrLike(Source, Pattern, CompareMethod.Binary);

        public static bool StrLikeText(string Source, string Pattern) => StrLike(Source, Pattern, CompareMethod.Text);
    }
}
