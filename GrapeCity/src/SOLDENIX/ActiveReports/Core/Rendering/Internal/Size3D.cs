/*
 * Mutable triple of integer width, height and depth.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal struct Size3D
    {
        private int width;
        private int height;
        private int depth;
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }
        public Size3D(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }
        public bool IsEmpty
        {
            // Empty only when all three values are zero, so (100, 0, 0) is not empty;
            // default(Size3D) equals Empty.
            get { return (width == 0) && (height == 0) && (depth == 0); }
        }
        public static readonly Size3D Empty = new Size3D(0, 0, 0);
    }
}
