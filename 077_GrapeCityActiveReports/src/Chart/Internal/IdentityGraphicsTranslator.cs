/*
 * Supplies one shared IBackdropTranslator whose Translate overloads return their input unchanged,
 * ignoring preserveColor, and whose ResetMap does nothing.
 */
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class IdentityGraphicsTranslator : IBackdropTranslator
    {
        private static IBackdropTranslator instance = new IdentityGraphicsTranslator();

        /// <summary>
        /// Private, so the static Instance is the only object of this type.
        /// </summary>
        private IdentityGraphicsTranslator() { }

        public static IBackdropTranslator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Hands back the same reference, not a copy, so any change the caller makes reaches the
        /// original.
        /// </summary>
        public Backdrop Translate(Backdrop originalBackdrop, bool preserveColor)
        {
            return originalBackdrop;
        }

        public Line Translate(Line originalLine, bool preserveColor)
        {
            return originalLine;
        }

        public TextStyle Translate(TextStyle ts, bool preserveColor)
        {
            return ts;
        }
        public void ResetMap()
        {
        }
    }
}
