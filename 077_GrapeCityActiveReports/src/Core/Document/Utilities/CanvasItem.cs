using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Core.Document.Utilities
{
    internal class StaticHelpers
    {
        private StaticHelpers()
        {
        }
    }

    /// <summary>
    /// A structure that specifies the size in both Width and Height dimensions. 
    /// </summary>
    internal struct Dimensions
    {

        /// <summary>
        /// The width.
        /// </summary>
        public readonly float Width;

        /// <summary>
        /// The height.
        /// </summary>
        public readonly float Height;

        /// <summary>
        /// Both dimensions are fixed at construction since the fields are readonly.
        /// </summary>
        public Dimensions(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }
}
