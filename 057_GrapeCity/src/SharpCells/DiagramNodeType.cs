/*
 * Diagram node kinds: assistant is 0 and ordinary node is 1.
 */
namespace GrapeCity.SharpCells
{
    internal enum DiagramNodeType
    {
        DiagramAssistant = 0,
        DiagramNode = 1
    }
}
