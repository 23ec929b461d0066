/*
 * Delegate with the same parameters as IParseNodeInitializer.Init: a node context and a parse tree
 * node.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate void NodeInitializer(NodeContext context, ParseTreeNode parseNode);
}
