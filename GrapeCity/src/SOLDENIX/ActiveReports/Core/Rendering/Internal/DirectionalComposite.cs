/*
 * Sized layout container that holds a sequence of child items together with a direction; it
 * carries no arrangement, and its text form lists each child's text.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class DirectionalComposite : SizedItem, ILayoutContainer2, ILayoutItem
    {
        private Direction _d;
        /// <summary>
        /// The given sequence is kept as is, so Content and ToString enumerate it each time they
        /// are read.
        /// </summary>
        private readonly IEnumerable<ILayoutItem> _items;

        public Direction Direction
        {
            get => _d;
            private set => _d = value;
        }

        public IEnumerable<ILayoutItem> Content
        {
            get => _items;
        }

        /// <summary>
        /// Leaves the underlying item null.
        /// </summary>
        public DirectionalComposite(Direction d, int width, int height, IEnumerable<ILayoutItem> items)
            : this(d, null, width, height, items)
        { }
        
        public DirectionalComposite(Direction d, object item, int width, int height, IEnumerable<ILayoutItem> items)
            :base(item, width, height, Arrangement2.None)
        {
            Direction = d;
            _items = items;
        }
        
        public override string ToString()
        {
            // Forces a full enumeration of the children.
            return $"composite {base.ToString()} [{string.Join(", ", Content.Select(c => c.ToString()).ToArray())}]";
        }
    }
}
