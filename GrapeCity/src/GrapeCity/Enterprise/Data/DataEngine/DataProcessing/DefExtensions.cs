using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataEngine.DataProcessing
{
    public static class DefExtensions
    {
        public static bool IsLeaf(this Definitions.TablixMember member)
        {
            // A null and an empty Members array both count as a leaf.
            return member.Members == null || member.Members.Length == 0;
        }

        /// <summary>
        /// Check the given group instance is a detail group or not.
        /// </summary>
        public static bool IsDetail(this Definitions.Group grp)
        {
            // A null group is never a detail group; a group with no group expressions is one.
            // GroupExpressions must not be null.
            return grp != null && grp.GroupExpressions.Length == 0;
        }

        /// <summary>
        /// Find the index of the given <see cref="ExpressionInfo"/> among the given array of 
        /// <see cref="ExpressionInfo"/>'s.
        /// </summary>
        public static int IndexOfField(this Definitions.Content content, ExpressionInfo field)
        {
            if (content == null)
                return -1;
            // Returns -1 when content is null or no field is equal.
            return Array.FindIndex(content.Fields, f => object.Equals(f, field));
        }

        public static int IndexOfListField(this Definitions.Content content, ExpressionInfo field)
        {
            if (content == null)
                return -1;
            // A function field with arguments matches on its first argument's expression text, so
            // a field wrapped in a function is found by its inner expression; other fields match
            // by equality.
            return Array.FindIndex(content.Fields, f =>
            {
                var functionExpressionInfo = f as FunctionExpressionInfo;
                return functionExpressionInfo != null && functionExpressionInfo.Arguments.Any() ? functionExpressionInfo.Arguments[0].Expression.Equals(field.Expression) : object.Equals(f, field);
            });
        }
    }
}
