/*
 * Immutable event data carrying updated rectangle roundings together with the corner the change
 * targets.
 */
using System;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    internal sealed class RoundingChangedEventArgs : EventArgs
    {
        private readonly RectangleRoundings _rectangleRoundings;
        private readonly CornerType _cornerType;

        public RoundingChangedEventArgs(CornerType cornerType, RectangleRoundings rectangleRoundings)
        {
            _rectangleRoundings = rectangleRoundings;
            _cornerType = cornerType;
        }

        /// <summary>
        /// When no corner is given, the chained constructor tags the change with CornerType.All,
        /// then the roundings are assigned again here.
        /// </summary>
        public RoundingChangedEventArgs(RectangleRoundings rectangleRoundings) : this(CornerType.All, rectangleRoundings)
        {
            _rectangleRoundings = rectangleRoundings;
        }

        public RectangleRoundings RectangleRoundings => _rectangleRoundings;

        public CornerType CornerType => _cornerType;
    }
}
