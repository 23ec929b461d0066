/*
 * Container whose children sit at explicit points: each PositionedItem pairs an x/y position with
 * a layout item. The group exposes only the items through Content, while its own size and
 * arrangement come from SizedItem.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class PositionedGroup : SizedItem, ILayoutContainer2, ILayoutItem
    {
        private IEnumerable<PositionedItem> itemSource;
        public IEnumerable<PositionedItem> Items
        {
            get => itemSource;
            private set => itemSource = value;
        }

        public IEnumerable<ILayoutItem> Content
        {
            // Projected lazily from Items, so positions are dropped and each read enumerates the
            // source again.
            get => Items.Select(i => i.Content);
        }
        
        public PositionedGroup(object i, int w, int h, Arrangement2 a, IEnumerable<PositionedItem> items)
            :base(i, w, h, a)
        {
            Items = items;
        }
        
        public override string ToString()
        {
            return $"cf {base.ToString()} [{string.Join(", ", Items.Select(i => i.ToString()).ToArray())}]";
        }
    }


    internal struct PositionedItem
    {
        public readonly Point<int> Position;
        public readonly ILayoutItem Content;

        public PositionedItem(int x, int y, ILayoutItem c)
            :this(new Point<int> (x, y), c)
        {
        }

        public PositionedItem(Point<int> p, ILayoutItem c)
        {
            Position = p;
            Content = c;
        }

        public override string ToString()
        {
            // Prints the position and the content's size, for example cfi {10x20}:{100x30},
            // followed by the content text.
            return $"cfi {$"{{{Position.X}x{Position.Y}}}"}:{$"{{{Content.Width}x{Content.Height}}}"} [{Content.ToString()}]";
        }
    } 
}
