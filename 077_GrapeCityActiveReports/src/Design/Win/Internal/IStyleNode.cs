/*
 * Declares a style tree node with a Style value, a parent and children. It reports its full name
 * and evaluated values, and it applies itself to an IComponent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{

    internal interface IStyleNode
    {
        string Name { get; }

        Style Value { get; }

        IStyleNode Parent { get; }

        IList<IStyleNode> Children { get; }

        string GetFullName();

        StyleValueSet GetEvaluatedValue();

        void ApplyStyle(IComponent component);
    }
}
