/*
 * Wraps the members and level sizes of one rendered tablix hierarchy. The members go into a lazy
 * item collection and the level sizes into an ordinary item collection, both at construction, and
 * neither can be replaced afterwards.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class TablixHierarchy2 : ITablixHierarchy
    {
        private IItemCollection<ITablixMember> memberCollection;
        private IItemCollection<int> levelSizes;

        public TablixHierarchy2(IEnumerable<ITablixMember> members, IList<int> levelSizes)
        {
            MemberCollection = members.ToLazyItemCollection();
            LevelSizes = levelSizes.ToItemCollection();
        }

        public IItemCollection<ITablixMember> MemberCollection
        {
            get => memberCollection;
            private set => memberCollection = value;
        }

        public IItemCollection<int> LevelSizes
        {
            get => levelSizes;
            private set => levelSizes = value;
        }
    }
}
