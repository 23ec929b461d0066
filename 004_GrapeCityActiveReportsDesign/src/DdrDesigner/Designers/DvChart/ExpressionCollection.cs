/*
 * Adapts a list of group expressions for the collection editor. Each expression is wrapped in an
 * ExpressionDesigner with a read-only name, GroupExpression followed by a running id, and new
 * entries start as empty expressions. The id counter rises with each designer created and falls
 * with each one destroyed, so after a removal the next new entry reuses the freed number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Core.DataProviders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DesignExpressionCollection : DesignCollection<ExpressionInfo, ExpressionDesigner>
    {
        private readonly IList<ExpressionInfo> _expressions;
        private int _id;

        internal DesignExpressionCollection(IList<ExpressionInfo> expressions)
        {
            // Null is rejected because the same list is stored and handed to every designer.
            if (expressions == null)
            {
                throw new ArgumentNullException(nameof(expressions));
            }
            Title = Resources.Ddr.Resources.ExpressionDesigner_CollectionEditorTitle;
            _expressions = expressions;

            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type type)
        {
            return ExpressionInfo.FromString(String.Empty);
        }

        public override ExpressionDesigner CreateDesigner(ExpressionInfo item)
        {
            // The pre-increment makes ids start at 1, so the first designer is named
            // GroupExpression1.
            return new ExpressionDesigner(_expressions, item, ++_id);
        }

        public override void DestroyInstance(object instance)
        {
            // The counter drops before the base call, keeping it equal to the number of designers
            // created and not yet destroyed.
            _id--;
            base.DestroyInstance(instance);
        }
    }

    internal sealed class ExpressionDesigner : DesignExpression
    {
        public ExpressionDesigner(IList<ExpressionInfo> expressions, ExpressionInfo expression, int id)
            : base(expressions, expression, null)
        {
            Name = $"GroupExpression{id}";

            // Registering Name lets the grid show it, and the ReadOnly attribute keeps it from
            // being edited.
            this.AddProperty(this, x => x.Name);
        }

        [ReadOnly(true)]
        public string Name { get; }
    }
}
