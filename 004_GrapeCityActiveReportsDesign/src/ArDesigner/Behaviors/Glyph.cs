/*
 * Declares an empty Glyph type with only a constructor; behaviors take it as a parameter in their
 * mouse handlers.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
    using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;

    internal class Glyph
    {
        /// <summary>
        /// Creates a new Glyph
        /// </summary>
        public Glyph()
        {
        }
    }
}
