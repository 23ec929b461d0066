/*
 * A label shape prototype that can be given an angle and a junction layouter, and that reads or
 * sets its BELROVANPosition through one method with an optional argument.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public interface IRotatableLabelShapePrototype : ILabelShapePrototype, IShapePrototype
    {
        void _setAngle(double angle);

        void _setJunctionLayouter(IJunctionLayouter junctionlayouter);

        BELROVANPosition _position(BELROVANPosition? value = null);
    }
}
