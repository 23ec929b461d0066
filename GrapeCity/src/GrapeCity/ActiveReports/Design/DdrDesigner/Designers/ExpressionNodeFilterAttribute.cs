/*
 * Attribute that carries a list of expression node names; it starts out empty until the
 * constructor replaces the list.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal class ExpressionNodeFilterAttribute : Attribute
    {
        public string[] Nodes = new string[0];

        public ExpressionNodeFilterAttribute(string[] nodes)
        {
            Nodes = nodes;
        }
    }
}
