/*
 * Connector line shapes: elbow, curve or straight, with TypeMixed as 1.
 */
namespace GrapeCity.SharpCells 
{
    internal enum ConnectorType
    {
        Elbow = 0,
        TypeMixed = 1,
        Curve = 2,
        Straight = 3
    }
}
