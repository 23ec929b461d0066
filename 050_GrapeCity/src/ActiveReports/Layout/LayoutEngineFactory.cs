using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Layout
{
    /// <summary>
    /// Creates an instance of <see cref="ILayoutEngine"/>
    /// </summary>
    public sealed class LayoutEngineFactory : ILayoutEngineFactory
    {
        /// <summary>
        /// Creates an instance of <see cref="ILayoutEngine"/>
        /// </summary>
        /// <returns>An instance of <see cref="ILayoutEngine"/></returns>
        ILayoutEngine ILayoutEngineFactory.GetLayoutEngine()
        {
            return GetLayoutEngine();
        }

        /// <summary>
        /// Creates an instance of <see cref="ILayoutEngine"/>
        /// </summary>
        /// <returns>An instance of <see cref="ILayoutEngine"/></returns>
        public static ILayoutEngine GetLayoutEngine()
        {
            return new ReportLayoutEngine();
        }
    }
}
