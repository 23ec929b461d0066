/*
 * Attribute holding a name-to-ExpressionInfo map that ExpressionMapConverter reads from a property
 * descriptor to translate names to expressions and back; a null map throws.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    //Wraps supplied values map (containing ExpressionInfos)
    internal sealed class ExpressionMapAttribute : Attribute
    {
        public ExpressionMapAttribute(IDictionary<string, ExpressionInfo> map)
        {
            if (map == null)
                throw new ArgumentNullException(nameof(map));
            Map = map;
        }

        public IDictionary<string, ExpressionInfo> Map { get; private set; }
    }
}
