/*
 * Builds ColorExpressionDesigner items over a list of palette colour expressions. All of them
 * share that list and the parent report item, so each designer can write back to its own entry.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal sealed class DesignColorExpressionCollection : DesignCollection<ExpressionInfo, ColorExpressionDesigner>
    {
        private readonly IList<ExpressionInfo> _expressions;
        private readonly ReportItem _parent;

        internal DesignColorExpressionCollection(IList<ExpressionInfo> expressions, ReportItem parent)
        {
            _parent = parent;
            // A null list is rejected before Initialize, since every designer created here writes
            // into it.
            _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
            Initialize(expressions);
        }

        protected override ExpressionInfo CreateItem(Type type)
        {
            // New palette entries start as the "Silver" default, whatever type is requested.
            return ExpressionInfo.FromString(ColorExpressionDesigner.DefaultPaletteColor);
        }

        public override ColorExpressionDesigner CreateDesigner(ExpressionInfo item)
        {
            return new ColorExpressionDesigner(_expressions, item, _parent);
        }

        /// <summary>
        /// Adds the designer to this collection and also to the host container, which sites it.
        /// </summary>
        public void AddItem(ExpressionInfo item, IDesignerHost host)
        {
            var designer = CreateDesigner(item);
            Add(designer);
            host.Container.Add(designer);
        }
    }
}
