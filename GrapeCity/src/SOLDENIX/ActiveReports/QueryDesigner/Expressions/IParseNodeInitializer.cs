/*
 * Declares an Init step that binds a node context to a parse tree node.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IParseNodeInitializer
    {
        void Init(NodeContext context, ParseTreeNode parseNode);
    }
}
