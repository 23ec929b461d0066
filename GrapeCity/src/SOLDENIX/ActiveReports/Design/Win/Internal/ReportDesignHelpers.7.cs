/*
 * Static helpers for the report designer, grouped by task. One group checks whether names are
 * unique and renames grouping identifiers inside expressions. Another deserializes report
 * components and resolves file paths against the path of the current report document. Others
 * evaluate expressions into typed values, restate lengths in their original unit, do rectangle
 * arithmetic, and decide whether a component may be deleted, cut, copied or laid out. Several
 * helpers chain: GetAbsolutePath relies on GetReportPath, the Evaluate overloads funnel into one
 * implementation, EnsureSize and EnsureLength share ToDisplayLength, and IsInFpl falls back to
 * IsFplReport for top-level components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Linq;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Common;
using System.Runtime;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class ReportDesignHelpers
    {
        /// <summary>
        /// Check if new global level CRI name already exists
        /// </summary>
        /// <param name="collection">Current document CRI object collection</param>
        /// <param name="newFieldName">Field name to be checked</param>
        /// <returns>Returns true, if name already exists; false, if not</returns>
        static bool ExistsFieldName(List<CustomReportItem> collection, string newFieldName)
        {
            // The match ignores case under the current culture. Items whose FieldName is null or
            // empty never match, so an empty or null newFieldName always yields false.
            return collection.Any(by =>
            {
                string val = by.GetCustomPropertyAsString("FieldName");
                return !string.IsNullOrEmpty(val) && string.Equals(val, newFieldName, StringComparison.CurrentCultureIgnoreCase);
            });
        }

        /// <summary>
        /// Sets the unique DataElementName if the provided ReportItem has the same DataElementName as any of the
        /// sibling ReportItems. This check is only valid when the ReportItem.Parent == null, if not do not change the DataElementName.
        /// </summary>
        /// <param name="item"><see cref="ReportItem"/></param>
        /// <param name="container">Container for the <see cref="ReportItem"/></param>
        static void SetUniqueDataElementName(ReportItem item, IContainer container)
        {
            // With no item or no component list there is nothing to compare against, so the name
            // stays as it is.
            if (item == null || container.Components == null)
                return;
            if (item.Parent != null)
                return; // changing the DataElementName for an item in a container.(body/pageheader/pagefooter) shouldn't be allowed.
            // The set holds the DataElementName of every ReportItem among the container's
            // components; the HashSet collapses duplicate names into one entry.
            HashSet<string> dataElementNames = new HashSet<string>(container.Components.OfType<ReportItem>().Select(cb => cb.DataElementName));
            // A new name is generated only on a collision. The set of existing names and the item
            // are passed to PersistenceFilter.CreateDataElementName, and its result replaces the
            // old name.
            if (dataElementNames.Contains(item.DataElementName))
            {
                item.DataElementName = PersistenceFilter.CreateDataElementName(dataElementNames, item);
            }
        }

        /// <summary>
        /// Walks an item tree and rewrites grouping names in Parent expressions and value
        /// expressions through ReplaceIdentifier, recursing into contained report items. Replace
        /// works on substrings, so each occurrence inside an identifier changes: with oldName "Grp"
        /// and newName "Cat", an identifier "Grp1" becomes "Cat1". The type checks are separate ifs
        /// rather than else-ifs, so an item matching several types is processed for each.
        /// </summary>
        static void ChangeGroupingNameInExpressions(ReportItem item, string oldName, string newName)
        {
            // For a Chart, the Parent expressions of the category and series groupings change,
            // followed by every data value of every data point in ChartData.
            if (item is Chart)
            {
                foreach (var cc in (item as Chart).CategoryGroupings)
                {
                    cc.DynamicCategories.Grouping.Parent = cc.DynamicCategories.Grouping.Parent.ReplaceIdentifier(by => by.Replace(oldName, newName));
                }

                foreach (var cg in (item as Chart).SeriesGroupings)
                {
                    cg.DynamicSeries.Grouping.Parent = cg.DynamicSeries.Grouping.Parent.ReplaceIdentifier(by => by.Replace(oldName, newName));
                }

                foreach (var ry in (item as Chart).ChartData)
                {
                    foreach (var rx in ry.DataPoints)
                    {
                        foreach (var @if in rx.DataValues)
                        {
                            @if.Value = @if.Value.ReplaceIdentifier(@do => @do.Replace(oldName, newName));
                        }
                    }
                }
            }

            // Table groups and detail rows are visited only when Details is non-null; without
            // Details the whole Table branch is skipped.
            if (item is Table && (item as Table).Details != null)
            {
                (item as Table).Details.Grouping.Parent = (item as Table).Details.Grouping.Parent.ReplaceIdentifier(ey => ey.Replace(oldName, newName));

                foreach (var cs in (item as Table).TableGroups)
                {
                    cs.Grouping.Parent = cs.Grouping.Parent.ReplaceIdentifier(fk => fk.Replace(oldName, newName));
                }

                // Only detail rows are walked for nested items; each cell item is processed
                // recursively.
                foreach (var rs in (item as Table).Details.TableRows)
                {
                    foreach (var rr in rs.TableCells)
                    {
                        foreach (object ss in rr.ReportItems)
                        {
                            ChangeGroupingNameInExpressions((ReportItem)ss, oldName, newName);
                        }
                    }
                }
            }

            // For a Matrix, the column and row grouping parents change first, then each item in
            // scope is processed recursively.
            if (item is Matrix)
            {
                foreach (var dt in (item as Matrix).ColumnGroupings)
                {
                    dt.DynamicColumns.Grouping.Parent = dt.DynamicColumns.Grouping.Parent.ReplaceIdentifier(fn => fn.Replace(oldName, newName));
                }

                foreach (var dy in (item as Matrix).RowGroupings)
                {
                    dy.DynamicRows.Grouping.Parent = dy.DynamicRows.Grouping.Parent.ReplaceIdentifier(fr => fr.Replace(oldName, newName));
                }

                foreach (object sp in (item as Matrix).ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions((ReportItem)sp, oldName, newName);
                }
            }

            if (item is CustomReportItem)
            {
                // The custom item is treated as a scope definition, and only its child scopes that
                // are DataGrouping instances are rewritten and recursed into.
                foreach (DataGrouping el in (((IScopeDefinition)item).ChildScopes.Cast<Object>()).Where(fs => fs is DataGrouping).Cast<DataGrouping>())
                {
                    el.Grouping.Parent = el.Grouping.Parent.ReplaceIdentifier(ft => ft.Replace(oldName, newName));
                    foreach (object sg in el.ReportItems)
                    {
                        ChangeGroupingNameInExpressions((ReportItem)sg, oldName, newName);
                    }
                }
                // Items in the custom item's own scope are processed as well, outside any data
                // grouping.
                foreach (object sf in ((IScopeDefinition)item).ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions((ReportItem)sf, oldName, newName);
                }
            }

            if (item is Tablix)
            {
                // A Tablix is handled like a custom item: its DataGrouping child scopes first,
                // then its items in scope.
                foreach (DataGrouping ex in ((item as Tablix).ChildScopes.Cast<Object>()).Where(fx => fx is DataGrouping).Cast<DataGrouping>())
                {
                    ex.Grouping.Parent = ex.Grouping.Parent.ReplaceIdentifier(fy => fy.Replace(oldName, newName));
                    foreach (object sc in ex.ReportItems)
                    {
                        ChangeGroupingNameInExpressions((ReportItem)sc, oldName, newName);
                    }
                }
                foreach (object sb in (item as Tablix).ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions((ReportItem)sb, oldName, newName);
                }
            }

            // TextBox is the leaf case, where the name occurs directly in the value expression.
            if (item is TextBox)
            {
                (item as TextBox).Value = (item as TextBox).Value.ReplaceIdentifier(hd => hd.Replace(oldName, newName));
            }
        }

        /// <summary>
        /// Copies localized values stored under oldName to newName on the owning report. Nothing
        /// happens when the item has no ReportComponentDesigner or its designer has no report.
        /// </summary>
        static void CopyItemResources(IDesignerHost host, IComponent item, string oldName, string newName)
        {
            // The comparison is ordinal and case-sensitive, so "Name" and "name" still count as
            // different and do trigger a copy.
            if (string.Equals(oldName, newName, StringComparison.InvariantCulture))
                return;
            ReportComponentDesigner? designer = host.GetDesigner(item) as ReportComponentDesigner;
            if (designer != null)
            {
                var report = designer.ReportDesigner.Report;
                if (report != null)
                    CopyLocalizedValues(report, oldName, newName);
            }
        }

        /// <summary>
        /// Any service other than NameCreationService2, null included, falls back to the static
        /// container check, which ignores the component. The instance check also receives the
        /// component.
        /// </summary>
        internal static bool NameExists(INameCreationService service, IContainer container, string checkName, IComponent component)
        {
            if (!(service is NameCreationService2))
            {
                return NameCreationService2.NameExists(container, checkName);
            }
            return ((service as NameCreationService2)!).CheckNameExists(container, checkName, component);
        }

        /// <summary>
        /// Checks an arbitrary sequence through the same static check as the other overloads,
        /// passing the component along.
        /// </summary>
        internal static bool NameExists(IEnumerable enumerable, string checkName, IComponent component)
        {
            return NameCreationService2.CheckNameExists(enumerable, checkName, component);
        }

        internal static bool NameExists(IEnumerable enumerable, string checkName)
        {
            // use overloaded enumerable, component as the item can be null here.
            return NameCreationService2.CheckNameExists(enumerable, checkName, null!);
        }
        /// <summary>
        /// Deserializes and then sites the component. The result is handed to SiteReportComponent
        /// as is, even when it is null.
        /// </summary>
        public static IReportComponent? DeserializeReportComponent(IDesignerHost host, IComponentSerializationService? serializer, Stream fromStream, PropertyDescriptor? parentScope)
        {
            IReportComponent? reportComponent = DeserializeReportComponentWithoutSiting(host, serializer, fromStream, parentScope);
            SiteReportComponent(host, reportComponent);
            return reportComponent;
        }

        /// <summary>
        /// Validates the arguments and returns the deserialized object only when it implements
        /// IReportComponent, otherwise null. Siting is left to the caller.
        /// </summary>
        internal static IReportComponent? DeserializeReportComponentWithoutSiting(IDesignerHost host, IComponentSerializationService? serializer, Stream fromStream, PropertyDescriptor? parentScope)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host");
            }
            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }
            if (fromStream == null)
            {
                throw new ArgumentNullException("fromStream");
            }
            IReportComponent? val = serializer!.Deserialize(fromStream) as IReportComponent;
            if (val == null) { return null; }
            return val;
        }

        /// <summary>
        /// Builds a path to path from the directory relativeTo, which is treated as a directory
        /// even when it names a file. Example: path "C:\a\b\f.txt" and relativeTo "C:\a\c" share up
        /// to index 4, the last common separator. One entry, "c", follows it, so the result is
        /// "..\b\f.txt". Paths with different roots are returned unchanged.
        /// </summary>
        internal static string GetPathRelativeTo(string path, string relativeTo)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (path!.Length == 0)
            {
                throw new ArgumentException("Empty argument", "path");
            }
            if (relativeTo == null)
            {
                throw new ArgumentNullException("relativeTo");
            }
            if (relativeTo!.Length == 0)
            {
                throw new ArgumentException("Empty argument", "relativeTo");
            }

            // The roots are compared ordinally and case-sensitively, so "C:\" and "c:\" count as
            // different roots and path comes back untouched.
            if (!string.Equals(Path.GetPathRoot(path), Path.GetPathRoot(relativeTo)))
            {
                return path;
            }

            // The scan records the position of the last separator shared by both strings. If the
            // shorter string ends inside the common part, that end position counts as the boundary
            // instead.
            int lastCommonPos = Math.Min(path!.Length, relativeTo!.Length);
            var lastSlash = -1;
            for (int i = 0; i < lastCommonPos; i++)
            {
                if (path![i] != relativeTo[i])
                    break;

                if (IsDirectorySeparatorChar(path![i]))
                    lastSlash = i;
                else if (lastCommonPos - 1 == i) // if one is a prefix of another
                    lastSlash = i + 1;
            }

            int upCount = 0;
            var lastSepStart = lastSlash;
            // count up only non-empty path entries
            for (int i = lastSlash + 1; i < relativeTo.Length; i++)
            {
                // Each separator, plus the final character, after the common boundary counts as
                // one level up. A trailing separator on relativeTo adds no extra level, because it
                // is both the separator and the last character.
                if (IsDirectorySeparatorChar(relativeTo[i]) || i == (relativeTo.Length - 1))
                {
                    if (i > lastSepStart)
                        upCount++;
                }
            }

            var result = new StringBuilder();
            // One ".." plus the platform separator is emitted for each level, and then the part of
            // path after the common separator is appended.
            for (int i = 0; i < upCount; i++)
            {
                result.Append("..").Append(Path.DirectorySeparatorChar);
            }
            if (lastSlash < path.Length)
                result.Append(path.Substring(lastSlash + 1));
            return result.ToString();
        }

        /// <summary>
        /// Rooted paths are returned as is. Relative paths are combined with the directory of the
        /// current report document, found through the IDesignerHost service.
        /// </summary>
        internal static string? GetAbsolutePath(IServiceProvider services, string path)
        {
            if (Path.IsPathRooted(path))
                return path;

            string reportPath = GetReportPath(services.GetService(typeof(IDesignerHost)) as IDesignerHost);
            if (reportPath == null)
                return path; // no current document

            return Path.Combine(Path.GetDirectoryName(reportPath)!, path);
        }

        /// <summary>
        /// Looks for a page report first and then a section report. A section report's path comes
        /// from its resource locator's base URI; otherwise the path comes from the ReportDesigner's
        /// document data. The result is null when there is no host, designer or document.
        /// </summary>
        internal static string? GetReportPath(IDesignerHost? host)
        {
            IComponent? reportComponent = host != null ? GetReportFromServiceProvider(host) : null;
            if (reportComponent == null)
                reportComponent = host != null ? GetSectionReportFromServiceProvider(host) : null;
            if (reportComponent is SectionReport)
                return (reportComponent as SectionReport)!.ResourceLocator.BaseUri.LocalPath;
            ReportDesigner? reportDesigner = reportComponent != null ? host!.GetDesigner(reportComponent) as ReportDesigner : null;
            DocumentData? dataSource = reportDesigner != null ? reportDesigner.DocData : null;

            return dataSource?.Path;
        }

        private static bool IsDirectorySeparatorChar(char c)
        {
            // Both the primary and the alternate separator count, so '\' and '/' are both treated
            // as boundaries.
            return c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar;
        }

        /// <summary>
        /// designImage is rendered 1:1, so can be only larger than graphics area
        /// let's render it even more, up to background rectangle.
        /// visibleClipBounds - visible region, background rectangle - where background should be rendered
        /// </summary>
        public static void FillBackgroundThroughRectangle(Graphics g, ITextMetricsProvider textMetricsProvider, DesignImage designImage, Rectangle visibleClipBounds, Rectangle backgroundRectangle)
        {
            // A missing Graphics or image draws nothing.
            if (g == null)
                return;
            if (designImage == null)
                return;
            // The multipliers convert pixels to twips and are truncated to int: at 96 DPI, 1440 /
            // 96 gives 15, while at 200 DPI, 7.2 becomes 7.
            int wMul = (int)(1440 / g.DpiX);
            int hMul = (int)(1440 / g.DpiY);

            backgroundRectangle = backgroundRectangle.Scale(wMul, hMul);
            visibleClipBounds = visibleClipBounds.Scale(wMul, hMul);

            // Draw receives the scaled background rectangle and a copy of it shifted by the clip
            // origin. Example at 96 DPI: background X 10 px and clip X 4 px become 150 and 60
            // twips, so the shifted X is 90.
            designImage.Draw(g, textMetricsProvider, new RectangleF(backgroundRectangle.X, backgroundRectangle.Y,
                backgroundRectangle.Width, backgroundRectangle.Height),
                new RectangleF(backgroundRectangle.X - visibleClipBounds.X, backgroundRectangle.Y - visibleClipBounds.Y,
                    backgroundRectangle.Width, backgroundRectangle.Height), null);
        }

        /// <summary>
        /// Rectangle is a struct, so the caller's value changes only if the result is assigned
        /// back, as FillBackgroundThroughRectangle does.
        /// </summary>
        public static Rectangle Scale(this Rectangle r, int wMul, int hMul)
        {
            r.X *= wMul;
            r.Y *= hMul;
            r.Width *= wMul;
            r.Height *= hMul;
            return r;
        }

        public static bool GreaterThenZero(Length length)
        {
            // The comparison is strict: a zero length returns false.
            return length > Length.Zero;
        }

        public static DesignSize EnsureSize(DesignSize size)
        {
            // Both dimensions go through ToDisplayLength, so each keeps its own original unit.
            return new DesignSize(ToDisplayLength(size.Width), ToDisplayLength(size.Height));
        }

        public static T Evaluate<T>(this IExpressionEvaluatorService ees, ExpressionInfo? expression)
        {
            // default(T) serves as the fallback: null for reference types, 0 for numbers, and the
            // zero value for enums.
            return Evaluate(ees, expression, default(T)!);
        }

        /// <summary>
        /// Returns defaultResult when the evaluator is missing, the expression is empty, or the
        /// evaluated value is null. Otherwise the value is converted to T using the invariant
        /// culture.
        /// </summary>
        public static T Evaluate<T>(this IExpressionEvaluatorService? ees, ExpressionInfo? expression, T defaultResult)
        {
            if (ees == null)
                return defaultResult;
            if (IsEmptyExpression(expression))
                return defaultResult;
            Type type = typeof(T);
            // Enums are evaluated as strings and then matched by name. Enum.IsDefined is
            // case-sensitive and checks names only, so "left" or "1" yields defaultResult where
            // "Left" parses.
            if (type.IsEnum)
            {
                var value = Evaluate<string>(ees, expression);
                if (value == null)
                    return defaultResult;
                if (!Enum.IsDefined(type, value))
                    return defaultResult; // wrong string value for expression
                return (T)Enum.Parse(type, value);
            }
            var evaluated = ees.Evaluate(expression!);
            if (evaluated == null)
                return defaultResult; // null expressions are not acceptable for graphical components
            // For Nullable<T> the conversion targets the underlying type; the boxed result then
            // unboxes into the nullable T.
            Type? nullUnderlyingType = Nullable.GetUnderlyingType(type);
            if (nullUnderlyingType != null)
                type = nullUnderlyingType;
            if (type == typeof(string))
                return (T)(object)Convert.ToString(evaluated, CultureInfo.InvariantCulture)!;
            // Convert.ChangeType throws when no conversion exists, for example a value of "abc"
            // with T int raises FormatException. That exception is not caught here.
            return (T)Convert.ChangeType(evaluated, type, CultureInfo.InvariantCulture);
        }

        public static T EvaluateIfConstant<T>(this IExpressionEvaluatorService? ees, ExpressionInfo? expression, T defaultResult)
        {
            if (ees == null)
                return defaultResult;
            // Only constant expressions are evaluated; null or non-constant expressions return
            // defaultResult without contacting the evaluator.
            if (expression != null && expression.IsConstant)
                return Evaluate(ees, expression, defaultResult);
            return defaultResult;
        }

        public static Length EnsureLength(Length length)
        {
            return ToDisplayLength(length);
        }

        /// <summary>
        /// Restates the length in its original unit, rounded to four decimals, and rebuilds it from
        /// the resulting text. If the original unit is none of the five handled ones, the text is
        /// just "0".
        /// </summary>
        private static Length ToDisplayLength(Length length)
        {
            string unit = string.Empty;
            float val = 0f;
            switch (length.OriginalUnit)
            {
                case Length.Unit.Centimeters:
                    unit = "cm";
                    val = length.ToCentimeters();
                    break;
                case Length.Unit.Inches:
                    unit = "in";
                    val = length.ToInches();
                    break;
                case Length.Unit.Millimeters:
                    unit = "mm";
                    val = length.ToMillimeters();
                    break;
                case Length.Unit.Picas:
                    unit = "pc";
                    val = length.ToPica();
                    break;
                case Length.Unit.Points:
                    unit = "pt";
                    val = length.ToPoints();
                    break;
            }
            val = (float)Math.Round(val, 4); // round the value to 4 decimal places and fix the floating point numbers
            // The invariant culture keeps '.' as the decimal mark. Example: 2.54000001 cm rounds
            // to 2.54 and is rebuilt from the text "2.54cm".
            return new Length(string.Format(CultureInfo.InvariantCulture, "{0}{1}", val, unit));
        }

        /// <summary>
        /// Returns rectangle, normalized so width and height are always positive
        /// </summary>
        public static Rectangle Normalize(Rectangle rect)
        {
            Rectangle r = rect;
            // A negative width moves X to the other edge: X 10 and Width -4 become X 6 and Width
            // 4. A zero width leaves X unchanged; Height is handled the same way.
            if (r.Width <= 0)
            {
                r.X += r.Width;
                r.Width = -r.Width;
            }
            if (r.Height <= 0)
            {
                r.Y += r.Height;
                r.Height = -r.Height;
            }
            return r;
        }

        /// <summary>
        /// Returns mid of two rectangles
        /// </summary>
        public static Rectangle MiddleRect(Rectangle r1, Rectangle r2)
        {
            // Each edge is averaged, and Math.Round rounds halves to even: 1.5 becomes 2 while 2.5
            // becomes 2. Example: r1 (0,0,10,10) and r2 (4,2,10,10) give (2,1,10,10).
            int left = (int)Math.Round((r1.Left + r2.Left) / 2f);
            int top = (int)Math.Round((r1.Top + r2.Top) / 2f);
            int right = (int)Math.Round((r1.Right + r2.Right) / 2f);
            int bottom = (int)Math.Round((r1.Bottom + r2.Bottom) / 2f);

            return new Rectangle(left, top, right - left, bottom - top);
        }

        internal static bool AreItemsOverlapped(ReportItem ri1, ReportItem ri2, PointF offset)
        {
            // Items on different layers, compared without regard to case, never overlap. Lines and
            // containers are excluded entirely.
            if (!string.Equals((ri1).LayerName, ri2.LayerName, StringComparison.InvariantCultureIgnoreCase))
                return false;
            if (ri1 is Line || ri1 is Container || ri2 is Line || ri2 is Container)
                return false;
            // Using Bounds in this case might be dangerous because clearance may be too large under complex routing
            RectangleF rect1 = new RectangleF(offset.X + ri1.Left.ToTwips(), offset.Y + ri1.Top.ToTwips(), ri1.Width.ToTwips(), ri1.Height.ToTwips());
            RectangleF rect2 = new RectangleF(ri2.Left.ToTwips(), ri2.Top.ToTwips(), ri2.Width.ToTwips(), ri2.Height.ToTwips());
            // Mind the tangential case that two rectangles meets with coincidental boundary. We will not view the case as overlapping.
            rect2.Inflate(-0.0001f, -0.0001f);
            return rect1.IntersectsWith(rect2);
        }

        public static string GetReportItemTypeName(ReportItem item)
        {
            // Custom report items report their declared Type string; all other items report their
            // CLR class name, such as "TextBox".
            if (item is CustomReportItem)
                return (item as CustomReportItem)!.Type;
            return item.GetType().Name;
        }

        static void Swap<T>(ref T a, ref T b)
        {
            T c = a;
            a = b;
            b = c;
        }

        // convert to left-top-right-bottom
        public static void ConvertToLTRB(ref Point p1, ref Point p2)
        {
            int left = p1.X;
            int top = p1.Y;
            int right = p2.X;
            int bottom = p2.Y;
            if (left > right)
                Swap(ref left, ref right);
            if (top > bottom)
                Swap(ref top, ref bottom);
            p1 = new Point(left, top);
            p2 = new Point(right, bottom);
        }

        internal static bool CanDeleteComponent(IMasterContentService masterContentService, object o)
        {
            // Protected content placeholders are checked first and cannot be deleted.
            if (IsProtectedContentPlaceHolder(masterContentService, o as ReportItem))
                return false;
            // Body, FixedPage and PageDescriptor can never be deleted; page headers and footers
            // are not excluded here, unlike in CanCutCopyComponent.
            if (o == null || o is Body || o is FixedPage || o is PageDescriptor)
                return false;

            return true;
        }

        internal static bool CanCutCopyComponent(IMasterContentService masterContentService, object o)
        {
            if (IsProtectedContentPlaceHolder(masterContentService, o as ReportItem))
                return false;
            // Cut and copy additionally exclude PageHeaderFooter, and reject null.
            return (o != null && !(o is Body || o is PageHeaderFooter || o is FixedPage || o is PageDescriptor));
        }

        internal static bool CanLayoutComponent(IDesignerHost host, object o)
        {
            ReportItem? item1 = o as ReportItem;
            // Only items with a parent can be laid out: the parent must be a Page, or its designer
            // must be a composite designer. Top-level items and non-ReportItems return false.
            if (item1 != null && item1.Parent != null)
            {
                return item1.Parent is Page || host.GetDesigner((IComponent)item1.Parent) is IReportItemCompositeDesigner;
            }
            return false;
        }

        internal static IReportItemCompositeDesigner? GetParentContainerDesigner(IDesignerHost host, ReportItem item)
        {
            // The parent's designer is tried first; failing that, the Parent of the item's own
            // ReportComponentDesigner is used. The result is null when neither is a composite
            // designer.
            IReportItemCompositeDesigner designer = host.GetDesigner((IComponent)item.Parent) as IReportItemCompositeDesigner;
            if (designer == null)
            {
                ReportComponentDesigner? designer2 = host.GetDesigner(item) as ReportComponentDesigner;
                if (designer2 != null)
                {
                    designer = designer2!.Parent as IReportItemCompositeDesigner;
                }
            }
            return designer;
        }

        internal static IEnumerable<Glyph> GetItemGlyphs(IDesignerHost host, IEnumerable<ReportItem> items)
        {
            // Items whose designer provides no glyph are dropped from the sequence.
            return (from ri in items select GetGlyph(ri) into cb where cb != null select cb);
        }

        internal static Glyph? GetGlyph(ReportComponent component)
        {
            Glyph? p = null;
            // The designer host comes from the component's Site. Designers other than
            // ReportComponentDesigner yield a null glyph.
            ReportComponentDesigner? item2 = GetService<IDesignerHost>(component.Site, "Unable to get IDesignerHost")!.GetDesigner(component) as ReportComponentDesigner;
            if (item2 != null)
            {
                p = item2!.ControlGlyph;
            }
            return p;
        }

        internal static T? GetService<T>(IServiceProvider? provider, string message) where T : class
        {
            // A missing provider gives null, as does a service that is absent or not of type T.
            if (provider == null)
            {
                return default(T);
            }
            T? service = provider!.GetService(typeof(T)) as T;
            return service;
        }

        public static void DrawDraggedDataObject(IComponent component, Rectangle bounds, Type type, Color clearanceGuideLinesColor)
        {
            // Lines use the line glyph's dragged rendering with the clearance guide color; all
            // other types use the generic one. Both then get a shadow.
            if (type == typeof(Line))
            {
                LineDesigner.LineBodyGlyph.DrawDragged(component, bounds, false, false, clearanceGuideLinesColor);
            }
            else
            {
                Glyph.DrawDragged(component, bounds);
            }
            Glyph.DrawShadow(component, bounds);
        }

        /// <summary>
        /// Checks the component for parenting to FixedPage. Also validates against Report.
        /// </summary>
        /// <param name="component">component to check</param>
        /// <returns>True if the component is FPL Component.</returns>
        /// <remarks>
        /// FPL is when composite components are nested inside a FixedPage.
        /// </remarks>
        public static bool IsInFpl(IComponent component)
        {
            // Non-report components are not FPL. A component without a parent is judged by whether
            // its whole report is FPL.
            IReportComponent? reportComponent = component as IReportComponent;
            if (reportComponent is null)
                return false;
            IReportComponentContainer? parent = reportComponent.Parent;
            if (parent is null)
                return IsFplReport((IComponent)reportComponent);
            // The ancestor chain is walked upward until a FixedPage is found or the chain ends;
            // the do-while is safe because parent is non-null on entry.
            do
            {
                if (parent is FixedPage)
                    return true;
                parent = parent.Parent;
            } while (parent != null);
            return false;
        }

        /// <summary>
        /// Check to see if the ReportComponent is a Dashboard report.
        /// </summary>
        /// <param name="component">Component to test.</param>
        /// <returns>True if the report is a Dashboard report.</returns>
        public static bool IsDashboardReport(IComponent? component) =>
            component != null && IsDashboardReport(GetReportDefinition(component));

        /// <summary>
        /// Check to see if the PageReport is a Dashboard report.
        /// </summary>
        /// <param name="pageReport">PageReport to test.</param>
        /// <returns>True if the report is a Dashboard report.</returns>
        public static bool IsDashboardReport(PageReport? pageReport) =>
            pageReport != null && IsDashboardReport(pageReport.Report);

        /// <summary>
        /// Check to see if the Report is a Dashboard report.
        /// </summary>
        /// <param name="report">Report to test.</param>
        /// <returns>True if the report is a Dashboard report.</returns>
        public static bool IsDashboardReport(Report? report) =>
            report != null && report.ViewerType == ViewerType.Dashboard;

        /// <summary>
        /// Check to see if the designer allows multi-section reports.
        /// </summary>
        /// <param name="designer">Designer to test.</param>
        /// <returns>True if multi-section reports are allowed.</returns>
        public static bool IsMultiSectionReportsAllowed(Designer designer)
        {
            // Without a report types configurator, multi-section reports count as not allowed.
            if (designer.ReportTypesConfigurator == null)
                return false;
            return designer.ReportTypesConfigurator.GetDesignerReportTypes().Contains(DesignerReportType.RdlMultiSection);
        }

        /// <summary>
        /// Check to see if the ReportComponent is a FixedPage report.
        /// </summary>
        /// <param name="component">Component to test.</param>
        /// <returns>True if the report is FPL.</returns>
        public static bool IsFplReport(IComponent? component) =>
            component != null && IsFplReport(GetReportDefinition(component));

        /// <summary>
        /// Check to see if the PageReport is an FPL report.
        /// </summary>
        /// <param name="pageReport">PageReport to test.</param>
        /// <returns>True if the report is FPL.</returns>
        public static bool IsFplReport(PageReport? pageReport) =>
            pageReport != null && IsFplReport(pageReport.Report);

        /// <summary>
        /// Check to see if the Report is an FPL report.
        /// </summary>
        /// <param name="report">Report to test.</param>
        /// <returns>True if the report is FPL.</returns>
        public static bool IsFplReport(Report? report) => GetFixedPageDefinition(report) != null;
    }
}
