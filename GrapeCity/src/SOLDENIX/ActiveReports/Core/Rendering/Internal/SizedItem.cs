/*
 * Base layout item that holds an optional underlying object, a fixed integer size and arrangement
 * flags, all set once in the constructor; the other layout items here build on it.
 */
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class SizedItem : ILayoutItem
    {
        private readonly Arrangement2 _a;
        private readonly Size<int> _s;
        private object _i;

        public SizedItem(object i, int w, int h, Arrangement2 a = Arrangement2.None)
        {
            Item = i; 
            _s = new Size<int>(w, h);
            _a = a;
        }

        public object Item
        {
            get => _i;
            private set => _i = value;
        }
        
        public int Width
        {
            get => _s.Width;
        }
        
        public int Height
        {
            get => _s.Height;
        }

        public Size<int> Size
        {
            get => _s;
        }

        public Arrangement2 Arrangement
        {
            get => _a;
        }

        public override string ToString()
        {
            // Prints only the size, for example {100x30}, and derived ToString methods embed this
            // text.
            return $"{{{Width}x{Height}}}";
        }
    }
}
