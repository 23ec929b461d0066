/*
 * Collects the expressions that a report, its sections and its items carry, so callers can tell
 * which of them depend on data, parameters or slicers. Each Exprs overload takes one piece of the
 * model, such as a section body, header or footer, style, action, visibility or item kind, and
 * flattens its expression properties into one sequence, mostly through LINQ. ItemExprs picks the
 * properties to read by item type, and StyleExprs resolves named styles through the context's
 * style sheet service. Fields keeps only data-time expressions and adds the field expressions
 * found inside them. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        /// <summary>
        /// Flattens the per-item field lists into one sequence, keeping the order of the items.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Fields(IEnumerable<ReportItem> items, Context ctx)
        {
            return items.SelectMany(it => Fields(it, ctx), (it, f) => f);
        }

        private static IEnumerable<ExpressionInfo> Fields(IEnumerable<ExpressionInfo> expressions)
        {
            return expressions.SelectMany(Fields);
        }

        private static IEnumerable<ExpressionInfo> Fields(params ExpressionInfo[] expressions)
        {
            // A params array passed as an explicit null gives an empty result instead of throwing.
            return (expressions ?? Enumerable.Empty<ExpressionInfo>()).SelectMany(Fields);
        }

        /// <summary>
        /// Null or empty expressions, constants and expressions that are not data-time give
        /// nothing. Otherwise the result is the parts Exprs(e) keeps, followed by each distinct
        /// field expression inside e. Distinct covers only the field part, so an expression can
        /// appear in both parts.
        /// </summary>
        public static IEnumerable<ExpressionInfo> Fields(ExpressionInfo e)
        {
            if (e.IsNullOrEmpty() || e.IsConstant || !e.IsDataTime())
                return Enumerable.Empty<ExpressionInfo>();

            var fields = ExpressionBuilder.AllFieldExpressions(e).Distinct();
            return Exprs(e).Concat(fields);
        }

        /// <summary>
        /// For each section, in the order GetSections returns them, yields the body style, then the
        /// page footer style, then the page header style, and then the section's DisplayName and
        /// Visibility.Hidden.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(Report report)
        {
            if (report is null)
                return Enumerable.Empty<ExpressionInfo>();

            return GetSections(report)
                .SelectMany(s => Concat(
                    Exprs(s.Body),
                    Exprs(s.Page.PageFooter),
                    Exprs(s.Page.PageHeader),
                    new[] { s.DisplayName, s.Visibility.Hidden }
                ));
        }

        private static IEnumerable<ExpressionInfo> Exprs(PageHeaderFooter? pageHeaderFooter)
        {
            // A missing header or footer, or one without a style, contributes nothing.
            if (pageHeaderFooter == null || pageHeaderFooter.Style == null)
                return Enumerable.Empty<ExpressionInfo>();

            return Exprs(pageHeaderFooter.Style);
        }

        private static IEnumerable<ExpressionInfo> Exprs(Body? body)
        {
            if (body == null || body.Style == null)
                return Enumerable.Empty<ExpressionInfo>();

            return Exprs(body.Style);
        }

        /// <summary>
        /// Lists add their style plus ToolTip, Label and Bookmark. No Visibility is read here, and
        /// the List arm in Exprs(ReportItem) also leaves Visibility out.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(List? item)
        {
            if (item is null)
                return Enumerable.Empty<ExpressionInfo>();

            return Exprs(item.Style)
                .Concat(new[] { item.ToolTip, item.Label, item.Bookmark });
        }

        /// <summary>
        /// Lines read only the Default border values, while Shape below also reads the Left, Right,
        /// Top and Bottom border values and the background color.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(Line line)
        {
            return new[]
            {
                line.AccessibleDescription,
                line.Visibility.Hidden,
                line.Style.BorderColor.Default,
                line.Style.BorderStyle.Default,
                line.Style.BorderWidth.Default,
            };
        }

        private static IEnumerable<ExpressionInfo> Exprs(Shape shape)
        {
            var style = shape.Style;
            return new[]
            {
                shape.AccessibleDescription,
                shape.Visibility.Hidden,
                style.BackgroundColor,
                style.BorderStyle.Default, style.BorderStyle.Left, style.BorderStyle.Right, style.BorderStyle.Top, style.BorderStyle.Bottom,
                style.BorderColor.Default, style.BorderColor.Left, style.BorderColor.Right, style.BorderColor.Top, style.BorderColor.Bottom,
                style.BorderWidth.Default, style.BorderWidth.Left, style.BorderWidth.Right, style.BorderWidth.Top, style.BorderWidth.Bottom
            };
        }

        /// <summary>
        /// Joins the common parts (resolved style, action, ToolTip, Label, Bookmark) with the
        /// type-specific ones from ItemExprs. The order depends on the kind: Subreport puts its own
        /// expressions first, List omits Visibility, and every other item ends with Visibility.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(ReportItem item, Context ctx)
        {
            if (item is null)
                return Enumerable.Empty<ExpressionInfo>();

            var sectionExpr = StyleExprs(item.Style, ctx).Concat(Exprs(item.Action)).Concat(new[] {
                item.ToolTip, item.Label, item.Bookmark
            });

            var itemExprs = ItemExprs(item);
            return item switch
            {
                Subreport => itemExprs.Concat(sectionExpr).Concat(Exprs(item.Visibility)),
                List _ => sectionExpr.Concat(itemExprs),
                _ => sectionExpr.Concat(itemExprs).Concat(Exprs(item.Visibility)),
            };
        }

        /// <summary>
        /// Without a style sheet service only the item's own style is read. With a service and a
        /// constant StyleName, the named style is merged into the item's style before reading. With
        /// an expression as StyleName, the style in use cannot be known ahead of time, so the
        /// expressions of every style in the sheet are appended.
        /// </summary>
        private static IEnumerable<ExpressionInfo> StyleExprs(Style? reportItemStyle, Context ctx)
        {
            var resStyle = reportItemStyle;
            IEnumerable<ExpressionInfo> styleExprs = Enumerable.Empty<ExpressionInfo>();
            if (ctx.StyleSheetService != null)
            {
                if (!resStyle!.StyleName.IsEmptyString)
                {
                    if (resStyle.StyleName.IsConstant)
                    {
                        var style = ctx.StyleSheetService.GetStyle((string)resStyle.StyleName);
                        resStyle = Style.Merge(resStyle, style);
                    }
                    else
                        styleExprs = ctx.StyleSheetService.StyleSheet.SelectMany(Exprs);
                }
            }
            return Exprs(resStyle).Concat(styleExprs);
        }

        /// <summary>
        /// The Container arm comes before the ShapeBase arm, because a Container converts to
        /// ShapeBase and the general arm would otherwise match it first. TextBox reads its CSS
        /// classes only when their string form is not empty. Item kinds with no arm here go to
        /// ReportItemsFactories, and a null from it becomes an empty sequence.
        /// </summary>
        private static IEnumerable<ExpressionInfo> ItemExprs(ReportItem item) => item switch
        {
            TextBox tb => Concat(
                tb.GetAllLocalizedValues(nameof(TextBox.Value), ExpressionInfo.FromString),
                Exprs(tb.Value),
                MapOrDefault(tb.ToggleImage, i => new[] { i.InitialState }),
                MapOrDefault(tb.UserSort, s => new[] { s.SortExpression }),
                string.IsNullOrEmpty((string)tb.CustomCSSClasses) ? System.Array.Empty<ExpressionInfo>() : Exprs(tb.CustomCSSClasses)
            ),
            Container c => Concat(Exprs((ShapeBase)c), new[] { c.PageName }),
            ShapeBase sb => Exprs(sb),
            Chart chart => Exprs(chart.ChartCustomPaletteColors),
            TableOfContents toc => Exprs(toc.Levels),
            CheckBox cb => Concat(new[] { cb.Text, cb.Checked, cb.CustomCSSClasses }),
            Image image => Concat(
                image.GetAllLocalizedValues(nameof(Image.Value), ExpressionInfo.FromString),
                image.GetAllLocalizedValues(nameof(Image.MIMEType), ExpressionInfo.FromString),
                new[] { image.Value, image.MIMEType, image.VerticalAlignment, image.HorizontalAlignment }),
            Subreport subreport => Concat(
                subreport.Parameters.SelectMany(p => new[] { p.Value, p.Omit }, (p, e) => e),
                new[] { subreport.NoRows ,subreport .PageName}),
            PartItem p => PartProperties(p.Properties),
            _ => ReportItemsFactories.GetItemExpressions(item) ?? Enumerable.Empty<ExpressionInfo>()
        };

        /// <summary>
        /// An expression with no data-time, parameter or slicer reference gives nothing. A delayed
        /// content, theme or part property expression is replaced by its children, each checked
        /// again by this same method. Any other expression comes back as a single element.
        /// </summary>
        public static IEnumerable<ExpressionInfo> Exprs(ExpressionInfo expr)
        {
            if (!expr.HasDataTimeRefs() && !expr.HasParamsRefs() && !expr.HasSlicersRefs())
                return Enumerable.Empty<ExpressionInfo>();
            if (expr.IsDelayedContentExpression() || expr.IsThemeExpression() || expr.IsPartPropertyExpression())
                return expr.Children().SelectMany(Exprs);

            IEnumerable<ExpressionInfo> res = new[] { expr };
            return res;
        }

        /// <summary>
        /// Builds the list eagerly, one level style after another in level order.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(IEnumerable<TableOfContentsLevel> levels)
        {
            var res = new List<ExpressionInfo>();
            foreach (var level in levels)
            {
                res.AddRange(Exprs(level.Style));
            }
            return res;
        }

        /// <summary>
        /// Runs as an iterator, so the null check happens only when the result is enumerated. Size
        /// expressions come before position expressions.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(ShapeBase? shape)
        {
            if (shape is null)
                yield break;

            foreach (var e in Exprs(shape.Size))
                yield return e;

            foreach (var e in Exprs(shape.Position))
                yield return e;
        }

        /// <summary>
        /// Only Hidden is read from a visibility.
        /// </summary>
        private static IEnumerable<ExpressionInfo> Exprs(Visibility? v)
        {
            if (v is null)
                return Enumerable.Empty<ExpressionInfo>();

            IEnumerable<ExpressionInfo> res = new[] { v.Hidden };
            return res;
        }

        private static IEnumerable<ExpressionInfo> Exprs(Action? action)
        {
            if (action is null)
                return Enumerable.Empty<ExpressionInfo>();

            // Hyperlink and BookmarkLink come first, then drillthrough, slice and apply-parameter
            // values.
            return Concat(new[] { action.Hyperlink, action.BookmarkLink }, Exprs(action.Drillthrough), Exprs(action.Slice), Exprs(action.ApplyParameters));
        }

        private static IEnumerable<ExpressionInfo> Exprs(ApplyParametersAction? action)
        {
            // An action with no parameters gives an empty sequence, the same as a null action.
            if (action is not null && action.Parameters.Count != 0)
            {
                return action.Parameters.Select(x => x.Value);
            }

            return Enumerable.Empty<ExpressionInfo>();
        }

        private static IEnumerable<ExpressionInfo> Exprs(SliceAction? slice)
        {
            if (slice is not null && slice.Slicers.Count != 0)
            {
                return slice.Slicers.Select(x => x.Value);
            }

            return Enumerable.Empty<ExpressionInfo>();
        }

        private static IEnumerable<ExpressionInfo> Exprs(Drillthrough? d)
        {
            // A drillthrough without a report name contributes nothing, not even its parameters.
            // Otherwise the result is each parameter's Value and Omit, with ReportName last.
            if (d == null || ((ExpressionInfo)d.ReportName).IsNullOrEmpty())
                return Enumerable.Empty<ExpressionInfo>();
            return d.Parameters.SelectMany(p => new[] { p.Value, p.Omit }, (p, e) => e).Concat(new[] { d.ReportName });
        }
    }
}
