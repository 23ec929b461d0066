/*
 * Adds a settable mouse handler slot to DrawableElement. The slot is only stored and returned, and
 * it stays null until ControlMouseHandler is assigned.
 */
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// Element - represents interactive elements
    /// </summary>
    internal abstract class InteractiveElement : DrawableElement
    {
        protected InteractiveElement()
        {
        }

        public IMouseHandler ControlMouseHandler
        {
            get
            {
                return mouseHandler;
            }
            set
            {
                mouseHandler = value;
            }
        }

        private IMouseHandler mouseHandler;
    }
}
