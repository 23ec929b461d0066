namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class SliceResultExtensions
    {
        /// <summary>
        /// Is the layout result not empty.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lr">The lr.</param>
        /// <returns></returns>
        public static bool IsNotEmpty<T>(this ILayoutSegment<T> lr)
        {
            // A page break result has no body to place, so it counts as empty even though it did
            // not fail.
            return !lr.IsFailed && !lr.IsPageBreak;
        }
    }
}
