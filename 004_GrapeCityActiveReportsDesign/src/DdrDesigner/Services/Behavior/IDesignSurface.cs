using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Behavior
{
    internal interface IDesignSurface
    {
        /// <summary>
        /// Starts a move for the given snap point providers; EndMove ends it.
        /// </summary>
        void BeginMove(IList<ISnapPointProvider> controlViews, HitTestPoints hitTestPoints);
        /// <summary>
        /// Ends the move started by BeginMove.
        /// </summary>
        void EndMove();

        /// <summary>
        /// Paints decoration when selected items are moved
        /// </summary>
        /// <param name="delta">Delta to move</param>
        void PaintDecoration(SizeF delta, MoveControlsOptions options);

        /// <summary>
        /// Moves the selected controls
        /// </summary>
        /// <remarks>If the response of avaibable controls exceeds, only allowable controls are moved.</remarks>
        /// <param name="delta">Delta to move</param>
        /// <returns>Length of moving components</returns>
        SizeF MoveControls(SizeF delta, MoveControlsOptions options);

        /// <summary>
        /// Moves the components on the direction defined by keys pressed (arrow keys + Ctrl modifier)
        /// </summary>
        /// <param name="direction">direction to move</param>
        /// <returns>Length of moving components</returns>
        SizeF MoveByStep(SizeF direction, MoveControlsOptions options, SnapLineType restrictedTypes);
    }
}
