/*
 * Placeholder action with no links, a null drillthrough and type None, which reports itself as
 * empty through IsEmpty.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class EmptyAction : ActionBase, IAction
    {
        /// <summary>
        /// One shared instance is enough because the type holds no state.
        /// </summary>
        public static readonly IAction Instance = new EmptyAction();

        /// <inheritdoc />
        public string BookmarkLink => string.Empty;

        /// <inheritdoc />
        public string HyperLink => string.Empty;

        /// <inheritdoc />
        public IDrillthrough Drillthrough => null!;

        /// <inheritdoc />
        public ActionType ActionType => ActionType.None;

        internal override bool IsEmpty => true;
    }
}
