/*
 * Shared static helpers for the report designer: name checks and rename support, deserialization
 * of report components, path resolution against the report's location, pixel-to-twip and rectangle
 * geometry, typed expression evaluation, and checks on report kind and on what a component allows.
 * The methods shown hold no state of their own; they read designers and services from the
 * IDesignerHost or component site they are given. A grouping rename reaches nested items through
 * ChangeGroupingNameInExpressions, which calls itself for each contained item.
 * DeserializeReportComponent deserializes before it sites the result. GetAbsolutePath builds on
 * GetReportPath, and the report-kind checks unwrap a component to its report definition before
 * testing it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.ComponentModel.Design.Data;
using System.Text;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System.Linq;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Core.Rdl;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using Matrix = GrapeCity.ActiveReports.PageReportModel.Matrix;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Contains common static functions.
    /// </summary>
    internal static partial class DesignerHelpers
    {
        /// <summary>
        /// Gives a top-level report item a DataElementName that no ReportItem in the container
        /// already uses. Items with a parent are left alone, and a null item or a container without
        /// a component collection ends the method early. The taken names are gathered with the
        /// default, case-sensitive string comparer, so names that differ only in case are distinct.
        /// On a clash, PersistenceFilter.CreateDataElementName picks a new name given that set.
        /// </summary>
        private static void SetUniqueDataElementName(ReportItem elem, IContainer c)
        {
            if (elem == null || c.Components == null) return;
            if (elem.Parent != null) return;
            var uniqueNames = new HashSet<string>(c.Components.OfType<ReportItem>().Select(r => r.DataElementName));
            if (uniqueNames.Contains(elem.DataElementName))
                elem.DataElementName = PersistenceFilter.CreateDataElementName(uniqueNames, elem);
        }

        /// <summary>
        /// Carries a grouping rename into the expressions of a report item and, recursively, of
        /// items nested in it. Each expression is rebuilt through ReplaceIdentifier with a callback
        /// that applies string.Replace of oldName by newName to the text it receives, and the new
        /// expression is assigned back. The type checks are separate ifs rather than an else chain,
        /// so every branch that matches the item runs.
        /// </summary>
        private static void ChangeGroupingNameInExpressions(ReportItem reportItem, string oldName, string newName)
        {
            // Charts: rewrites the parent expressions of category and series groupings and every
            // data point value; items inside a chart are not recursed into.
            if (reportItem is Chart chart)
            {
                foreach (var categoryGrouping in chart.CategoryGroupings)
                {
                    categoryGrouping.DynamicCategories.Grouping.Parent = categoryGrouping.DynamicCategories.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                }
                foreach (var seriesGrouping in chart.SeriesGroupings)
                {
                    seriesGrouping.DynamicSeries.Grouping.Parent = seriesGrouping.DynamicSeries.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                }

                foreach (var chartSeries in chart.ChartData)
                {
                    foreach (DataPoint dataPoint in chartSeries.DataPoints)
                    {
                        foreach (DataValue dataValue in dataPoint.DataValues)
                        {
                            dataValue.Value = dataValue.Value.ReplaceIdentifier(r => r.Replace(oldName, newName));
                        }
                    }
                }
            }

            // Tables are handled only when Details exists. The details and group parents are
            // rewritten, but the recursion covers only items in the detail rows' cells.
            if (reportItem is Table table && table.Details != null)
            {
                table.Details.Grouping.Parent = table.Details.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                foreach (var tableGroup in table.TableGroups)
                {
                    tableGroup.Grouping.Parent = tableGroup.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                }

                foreach (var tableRow in table.Details.TableRows)
                {
                    foreach (var tableCell in tableRow.TableCells)
                    {
                        foreach (ReportItem item in tableCell.ReportItems)
                        {
                            ChangeGroupingNameInExpressions(item, oldName, newName);
                        }
                    }
                }
            }

            // Matrices: rewrites the column and row grouping parents, then recurses into every
            // item in scope.
            if (reportItem is GrapeCity.ActiveReports.PageReportModel.Matrix matrix)
            {
                foreach (var mColumnGrouping in matrix.ColumnGroupings)
                {
                    mColumnGrouping.DynamicColumns.Grouping.Parent = mColumnGrouping.DynamicColumns.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                }

                foreach (var mRowGrouping in matrix.RowGroupings)
                {
                    mRowGrouping.DynamicRows.Grouping.Parent = mRowGrouping.DynamicRows.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName));
                }
                
                foreach (ReportItem item in matrix.ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions(item, oldName, newName);
                }

            }

            // Custom items are reached through IScopeDefinition. Each child DataGrouping gets its
            // parent rewritten and its own items recursed, and then all items in scope are
            // recursed as well.
            if (reportItem is CustomReportItem cri)
            {
                foreach (var grouping in ((IScopeDefinition)cri).ChildScopes.OfType<DataGrouping>())
                {
                    grouping.Grouping.Parent = grouping.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName)); ;
                    foreach (ReportItem item in grouping.ReportItems)
                    {
                        ChangeGroupingNameInExpressions(item, oldName, newName);
                    }
                }
                foreach (ReportItem item in ((IScopeDefinition)cri).ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions(item, oldName, newName);
                }
            }

            // Tablix uses the same two passes: first its child groupings with their items, then
            // every item in scope.
            if (reportItem is Tablix tablix)
            {
                foreach (var grouping in tablix.ChildScopes.OfType<DataGrouping>())
                {
                    grouping.Grouping.Parent = grouping.Grouping.Parent.ReplaceIdentifier(r => r.Replace(oldName, newName)); ;
                    foreach (ReportItem item in grouping.ReportItems)
                    {
                        ChangeGroupingNameInExpressions(item, oldName, newName);
                    }
                }
                foreach (ReportItem item in tablix.ReportItemsInScope)
                {
                    ChangeGroupingNameInExpressions(item, oldName, newName);
                }
            }

            // Text boxes are the leaf case: only their Value expression is rewritten.
            if (reportItem is TextBox tb)
            {
                tb.Value = tb.Value.ReplaceIdentifier(r => r.Replace(oldName, newName));
            }


        }


        /// <summary>
        /// Copies localized values from sourceName to newName in the report that belongs to the
        /// component's designer. Names that are equal under the invariant culture change nothing.
        /// Nothing is copied either when the designer is not a ReportComponentDesigner or its
        /// report is null.
        /// </summary>
        private static void CopyItemResources( IDesignerHost host, IComponent comp, string sourceName, string newName )
        {
            if( string.Equals( sourceName, newName, StringComparison.InvariantCulture ) ) { return; }
            if( host.GetDesigner( comp ) is ReportComponentDesigner repCompDes )
            {
                Report rep = repCompDes.ReportDesigner.Report;
                if( rep != null )
                {
                    CopyLocalizedValues( rep, sourceName, newName );
                }
            }
        }

        /// <summary>
        /// With a ComponentNameCreator service, the instance check receives comp and can skip it.
        /// Any other service, including null, falls back to the static container check, which gets
        /// no component to skip.
        /// </summary>
        internal static bool NameExists( INameCreationService service, IContainer container, string name, IComponent comp )
        {
            if( !( service is ComponentNameCreator ) ) { return ComponentNameCreator.NameExists( container, name ); }
            return ( service as ComponentNameCreator ).CheckNameExists( container, name, comp );
        }

        /// <summary>
        /// Checks any enumerable of components and skips componentToIgnore; the two-argument
        /// overload below passes null, so no component is skipped.
        /// </summary>
        internal static bool NameExists( IEnumerable list, string name, IComponent componentToIgnore)
        {
            return ComponentNameCreator.CheckNameExists( list, name, componentToIgnore);
        }

        internal static bool NameExists( IEnumerable col, string name )
        {
            return ComponentNameCreator.CheckNameExists( col, name, null );
        }

        #region other methods

        /// <summary>
        /// Deserializes the specified stream into a object associated with the provided serialization manager.
        /// </summary>
        /// <param name="host">IDesignerHost</param>
        /// <param name="serializer">IComponentSerializationService</param>
        /// <param name="fromStream">Stream</param>
        /// <param name="pd">PropertyDescriptor</param>
        /// <returns>object</returns>
        public static IReportComponent DeserializeReportComponent(IDesignerHost host, IComponentSerializationService serializer, Stream fromStream, PropertyDescriptor pd)
        {
            // Deserialization and siting are separate steps:
            // DeserializeReportComponentWithoutSiting returns an unsited component, and this
            // wrapper sites it right away. A null result, from a stream that holds no
            // IReportComponent, is passed to SiteReportComponent as it is.
            var reportComponent = DeserializeReportComponentWithoutSiting(host, serializer, fromStream, pd);

            SiteReportComponent(host, reportComponent);

            return reportComponent;
        }

        internal static IReportComponent DeserializeReportComponentWithoutSiting(IDesignerHost host, IComponentSerializationService serializer, Stream fromStream, PropertyDescriptor pd)
        {
            // A null host, serializer or stream raises ArgumentNullException before anything is
            // read; pd is not checked.
            if (host == null)
                throw new ArgumentNullException("host");
            if (serializer == null)
                throw new ArgumentNullException("serializer");
            if (fromStream == null)
                throw new ArgumentNullException("fromStream");

            object obj = serializer.Deserialize(fromStream);

            // Anything that deserializes to an object that is not an IReportComponent yields null
            // rather than an exception.
            if (!(obj is IReportComponent rc))
                return null;

            return rc;
        }

        /// <summary>
        /// Gets the path of the 'path' relative to the current one.
        /// </summary>
        /// <param name="path">the path which is relative</param>
        /// <param name="relativeTo">the current path</param>
        /// <returns></returns>
        internal static string GetPathRelativeTo( string path, string relativeTo )
        {
            // some sanity checks
            if ( path == null )
                throw new ArgumentNullException( "path" );
            if ( path.Length == 0 )
                throw new ArgumentException( "Empty argument", "path" );
            if ( relativeTo == null )
                throw new ArgumentNullException( "relativeTo" );
            if ( relativeTo.Length == 0 )
                throw new ArgumentException( "Empty argument", "relativeTo" );

            // if the roots of the paths are different
            if ( !string.Equals( Path.GetPathRoot( path ), Path.GetPathRoot( relativeTo ) ) )
                return path;

            // the length of the shortest path
            int minLength = System.Math.Min( path.Length, relativeTo.Length );

            // gets the last index of the largest root of path and relativeTo
            int maxRootLastIndex = -1;
            // Walks the shared prefix character by character, case-sensitively, and records the
            // index of the last separator both strings share, so folders "ab" and "ac" are not
            // taken as common. If the loop reaches the last character of the shorter string
            // without a mismatch, the index just past it is recorded instead. Example: path
            // "C:\a\b\f.txt" and relativeTo "C:\a\c" share separators at 2 and 4 and differ at 5,
            // so maxRootLastIndex is 4.
            for ( int i = 0; i < minLength; i++ )
            {
                // if we find out that the paths of folders are different
                if ( path[ i ] != relativeTo[ i ] )
                    break;

                if ( IsDirectorySeparatorChar( path[ i ] ) )
                    maxRootLastIndex = i;
                else if ( ( minLength - 1 ) == i )
                    maxRootLastIndex = i + 1;
            }

            // calculates the count of the folders upwards
            int depth = 0;
            // Counts the folders of relativeTo below the shared part. Each separator after
            // maxRootLastIndex adds one, and so does the final character. A trailing separator is
            // also the final character and is counted once. For "C:\a\c" only index 5 qualifies,
            // giving depth 1.
            int length = maxRootLastIndex;
            for ( int i = maxRootLastIndex + 1; i < relativeTo.Length; i++ )
            {
                if ( IsDirectorySeparatorChar( relativeTo[ i ] ) || i == ( relativeTo.Length - 1 ) )
                {
                    if ( i > length )
                        depth++;
                }
            }

            // calculates the prefix ../../../
            StringBuilder result = new StringBuilder();
            // Adds one ".." and a separator per level, then the rest of path after the shared
            // separator, so the example gives "..\b\f.txt" with the platform separator. For path
            // "C:\a\b.txt" against "C:\a", depth is 0 and the result is "b.txt".
            for ( int j = 0; j < depth; j++ )
                result.Append( ".." ).Append( Path.DirectorySeparatorChar );

            if ( maxRootLastIndex < path.Length )
                result.Append( path.Substring( maxRootLastIndex + 1 ) );
            return result.ToString();
        }

        /// <summary>
        /// Gets the absolute path of 'path' relative to the report location.
        /// Ex.
        /// path's value - 'Subreports/MyReport.rdlx'
        /// report's location - 'C:/Reports'
        /// the result will be 'C:/Reports/Subreports/MyReport.rdlx'
        /// </summary>
        /// <param name="serviceProvider">serviceProvider</param>
        /// <param name="path">relative path of a file</param>
        /// <returns></returns>
        internal static string GetAbsolutePath(IServiceProvider serviceProvider, string path)
        {
            // Rooted paths come back unchanged. Relative ones are combined with the folder of the
            // report document, and stay as given when GetReportPath yields null or an empty
            // string.
            if (Path.IsPathRooted(path))
                return path;
            string dirPath = GetReportPath(serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            if (string.IsNullOrEmpty(dirPath))
                return path;
            else
                return Path.Combine(Path.GetDirectoryName(dirPath), path);
        }

        /// <summary>
        /// Gets the report path.
        /// </summary>
        /// <param name="host">The host.</param>
        /// <returns></returns>
        internal static string GetReportPath(IDesignerHost host)
        {
            // Looks for a page report component first and falls back to a section report; a null
            // host yields null.
            IComponent rc = null;
            if (host != null)
            {
                rc = GetReportFromServiceProvider(host);
                if (rc == null)
                    rc = GetSectionReportFromServiceProvider(host);
            }

            // Section reports give their resource locator's base URI as a local path. Other
            // reports give the Path of the designer's document data, or null when the designer is
            // not a ReportDesigner or has no document data.
            if (rc is SectionReport)
                return ((SectionReport)rc).ResourceLocator.BaseUri.LocalPath;

            var designer = (rc != null) ? (host.GetDesigner(rc) as ReportDesigner) : null;
            ITextDocument dd = ( designer != null ) ? designer.DocData : null;
            return ( dd == null ) ? null : dd.Path;
        }

        /// <summary>
        /// Determines whether the specified character is a directory separator.
        /// </summary>
        /// <param name="c">The character to evaluate.</param>
        /// <returns>
        /// 	<c>true</c> if the specified character is a directory separator; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsDirectorySeparatorChar(char c)
        {
            // Accepts both the primary and the alternate separator, so paths that mix '\' and '/'
            // have their folder boundaries found the same way on Windows.
            return (c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Draws a background image into Graphics.
        /// This method fills the part of background image seen through the rect.
        /// </summary>
        /// <param name="graph">Graphics</param>
        /// <param name="provider">ITextMetricsProvider</param>
        /// <param name="currentImage">DesignImage</param>
        /// <param name="rect">Rectangle</param>
        /// <param name="clipRect">Rectangle</param>
        public static void FillBackgroundThroughRectangle(Graphics graph, ITextMetricsProvider provider, DesignImage currentImage, Rectangle rect, Rectangle clipRect)
        {
            // Nothing is drawn without a Graphics or an image.
            if (graph == null)
                return;
            if (currentImage == null) { return; }

            // Twips per pixel from the device DPI, truncated to an int: 96 DPI gives 1440 / 96 =
            // 15, and 120 DPI gives 12. Both rectangles are converted from pixels to twips. The
            // destination is the clip rectangle, and the source offset is the clip's position
            // relative to rect. Only the exposed part is drawn, and the image stays anchored at
            // rect's top-left corner.
            int w = (int)(1440 / graph.DpiX);
            int h = (int)(1440/ graph.DpiY);
            clipRect = clipRect.Scale(w, h);
            rect = rect.Scale(w, h);

            // draws background picture in redraw area
            currentImage.Draw(graph, provider, new RectangleF(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height), new RectangleF((clipRect.X - rect.X),(clipRect.Y - rect.Y), clipRect.Width, clipRect.Height), null);
        }

        /// <summary>
        /// Calculates scaled Rectangle.
        /// </summary>
        /// <param name="rect">The Rectangle to scale.</param>
        /// <param name="widthScale">Width scale factor.</param>
        /// <param name="heightScale">Height scale factor.</param>
        public static Rectangle Scale( this Rectangle rect, int widthScale, int heightScale )
        {
            // Position and size are multiplied alike. Rectangle is a struct, so the caller's value
            // is untouched and the scaled copy is returned: (2, 3, 10, 4) scaled by 15 and 15
            // becomes (30, 45, 150, 60).
            rect.X *= widthScale;
            rect.Y *= heightScale;

            rect.Width *= widthScale;
            rect.Height *= heightScale;
            return rect;
        }

        /// <summary>
        /// Checks whether the paper size is one of the custom sizes.
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static bool IsCustomPaperSize(string size)
        {
            // Null or empty counts as custom. Enum.TryParse ignores case and also accepts numbers,
            // so "custom" and "0" both return true. "A4" parses to another kind and returns false,
            // as does an unknown name.
            if (string.IsNullOrEmpty(size))
                return true;

            if (Enum.TryParse(size, true, out PaperKind kind))
                if (kind == PaperKind.Custom) return true;

            return false;
        }

        /// <summary>
        /// The comparison is strict, so a zero length returns false.
        /// </summary>
        public static bool GreaterThenZero(Length length)
        {
            return length > Length.Zero;
        }

        /// <summary>
        /// Each dimension goes through ToDisplayLength, which keeps its original unit.
        /// </summary>
        public static DesignSize EnsureSize(DesignSize size)
        {
            return new DesignSize(ToDisplayLength(size.Width), ToDisplayLength(size.Height));
        }
        /// <summary>
        /// Shorthand that falls back to default(T), such as null or 0, when nothing can be
        /// evaluated.
        /// </summary>
        public static T Evaluate<T>(this IExpressionEvaluatorService ees, ExpressionInfo info)
        {
            return ees.Evaluate(info, default(T));
        }

        public static T Evaluate<T>(this IExpressionEvaluatorService ees, ExpressionInfo info, T defaultValue)
        {
            // Without a service, or for an empty expression, defaultValue is returned without
            // evaluating.
            if (ees == null)
                return defaultValue;
            if (IsEmptyExpression(info))
                return defaultValue;

            var type = typeof(T);
            // Enums are evaluated as text and accepted only when the text is exactly a defined
            // member name, case-sensitively. So "Left" parses, while "left" or "0" returns
            // defaultValue.
            if (type.IsEnum)
            {
                var str = ees.Evaluate<string>(info);
                if (str != null && Enum.IsDefined(type, str))
                    return (T)Enum.Parse(type, str);
                return defaultValue;
            }

            // A null result falls back to defaultValue. A nullable target such as int? is
            // converted to its underlying type, and the boxed result is then unboxed as T.
            object value = ees.Evaluate(info);
            if (value == null)
                return defaultValue;

            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                type = nullable;

            // Strings go through Convert.ToString with the invariant culture. Other types go
            // through Convert.ChangeType, so 3.7 requested as int becomes 4, and a value that
            // cannot be converted throws instead of returning defaultValue.
            if (type == typeof(string))
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static T EvaluateIfConstant<T>(this IExpressionEvaluatorService ees, ExpressionInfo info, T defaultValue)
        {
            if (ees == null)
                return defaultValue;

            // Only constant expressions are evaluated. A null or non-constant expression returns
            // defaultValue without evaluating, as does a missing service.
            if (info != null)
            {
                if (info.IsConstant)
                {
                    return ees.Evaluate(info, defaultValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Rounds the length to four decimals in its own unit, through the same conversion used for
        /// sizes.
        /// </summary>
        public static Length EnsureLength(Length length)
        {
            return ToDisplayLength(length);
        }

        /// <summary>
        /// Re-expresses the length in its original unit, rounds it to four decimals and parses it
        /// back from invariant text, so 1.234567 inches becomes "1.2346in". A unit outside the
        /// switch leaves the value 0 with no suffix, so the text is "0".
        /// </summary>
        private static Length ToDisplayLength(Length length)
        {
            string unitString = string.Empty;
            float trimmedValue = 0;
            switch (length.OriginalUnit)
            {
                case Length.Unit.Centimeters:
                    unitString = "cm";
                    trimmedValue = length.ToCentimeters();
                    break;
                case Length.Unit.Inches:
                    unitString = "in";
                    trimmedValue = length.ToInches();
                    break;
                case Length.Unit.Millimeters:
                    unitString = "mm";
                    trimmedValue = length.ToMillimeters();
                    break;
                case Length.Unit.Picas:
                    unitString = "pc";
                    trimmedValue = length.ToPica();
                    break;
                case Length.Unit.Points:
                    unitString = "pt";
                    trimmedValue = length.ToPoints();
                    break;
            }
            trimmedValue = (float)Math.Round(trimmedValue, 4);
            return new Length(string.Format(CultureInfo.InvariantCulture, "{0}{1}", trimmedValue, unitString));
        }
        public static Rectangle Normalize(Rectangle rect)
        {
            Rectangle r = rect;
            // A negative width moves the left edge to the smaller coordinate: X 10 with Width -4
            // becomes X 6 with Width 4. Height is handled the same way, and zero sizes are
            // unchanged.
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
        /// Averages each edge with Math.Round's default round-to-even rule: lefts 0 and 10 give 5,
        /// lefts 1 and 2 give 2, and 2 and 3 also give 2. Width and height are derived from the
        /// averaged right and bottom edges.
        /// </summary>
        public static Rectangle MiddleRect(Rectangle a, Rectangle b)
        {
            var left = (int)Math.Round((a.Left + b.Left) / 2f);
            var top = (int)Math.Round((a.Top + b.Top) / 2f);
            var right = (int)Math.Round((a.Right + b.Right) / 2f);
            var bottom = (int)Math.Round((a.Bottom + b.Bottom) / 2f);
            return new Rectangle(left, top, right - left, bottom - top);
        }
        internal static bool AreItemsOverlapped(ReportItem item1, ReportItem item2, PointF ptSub)
        {
            // Items on different layers, with names compared ignoring case, never overlap; lines
            // and containers are also excluded.
            if (!string.Equals(item1.LayerName, item2.LayerName, StringComparison.InvariantCultureIgnoreCase))
                return false;
            // in case line and container don't do anything
            if (item1 is Line || item1 is Container || item2 is Line || item2 is Container)
                return false;

            // ptSub offsets only item1, so item1 can be tested at a shifted position against item2
            // where it stands; all values are in twips.
            var itemRectF = new RectangleF(ptSub.X + item1.Left.ToTwips(), ptSub.Y + item1.Top.ToTwips(),
                item1.Width.ToTwips(), item1.Height.ToTwips());
            var otherItemRectF = new RectangleF(item2.Left.ToTwips(), item2.Top.ToTwips(),
                item2.Width.ToTwips(), item2.Height.ToTwips());

            // Shrink the rectangle because nearby items will be recognized as overlapped
            // because of floating point numbers imprecision
            otherItemRectF.Inflate(-0.0001f, -0.0001f);

            return itemRectF.IntersectsWith(otherItemRectF);
        }

        public static string GetReportItemTypeName(ReportItem reportItem)
        {
            // Custom items are named by their Type string, and all other items by their CLR class
            // name.
            return reportItem is CustomReportItem item ? item.Type : reportItem.GetType().Name;
        }

        private static void Swap<T>(ref T a, ref T b)
        {
            T tmp = a;
            a = b;
            b = tmp;
        }
        /// <summary>
        /// Reorders two corner points so that start is top-left and end is bottom-right: (10, 5)
        /// and (2, 8) become (2, 5) and (10, 8).
        /// </summary>
        public static void ConvertToLTRB(ref Point start, ref Point end)
        {
            int l = start.X;
            int t = start.Y;
            int r = end.X;
            int b = end.Y;
            if (l > r)
                Swap(ref l, ref r);
            if (t > b)
                Swap(ref t, ref b);
            start = new Point(l, t);
            end = new Point(r, b);
        }

        internal static bool CanDeleteComponent(IMasterContentService mcs, object comp)
        {
            // Protected content placeholders are refused first. After that, any non-null component
            // other than a Body, FixedPage or PageDescriptor can be deleted.
            if (IsProtectedContentPlaceHolder(mcs, comp as ReportItem))
                return false;

            return comp != null && !(comp is Body || comp is FixedPage || comp is PageDescriptor);
        }

        internal static bool CanCutCopyComponent(IMasterContentService mcs, object comp)
        {
            // The same rule as deletion, except that page headers and footers also can't be cut or
            // copied.
            if (IsProtectedContentPlaceHolder(mcs, comp as ReportItem))
                return false;

            return comp != null && !(comp is Body || comp is PageHeaderFooter || comp is FixedPage || comp is PageDescriptor);
        }

        internal static bool CanLayoutComponent(IDesignerHost host, object comp)
        {
            // Layout commands apply only to report items that have a parent, and that parent must
            // be a Page or have a composite report item designer.
            return
                comp is ReportItem item && item.Parent != null && (
                    item.Parent is Page ||
                    host.GetDesigner(item.Parent) is IReportItemCompositeDesigner
                );
        }

        internal static IReportItemCompositeDesigner GetParentContainerDesigner(IDesignerHost host, ReportItem comp)
        {
            // Uses the designer of the item's parent. If that is not a composite designer, it
            // falls back to the Parent of the item's own ReportComponentDesigner, and returns null
            // when neither applies.
            var parentContainer = host.GetDesigner(comp.Parent) as IReportItemCompositeDesigner;

            if (parentContainer == null)
            {
                var cd = host.GetDesigner(comp) as ReportComponentDesigner;
                if (cd != null)
                    parentContainer = cd.Parent as IReportItemCompositeDesigner;
            }

            return parentContainer;
        }

        /// <summary>
        /// Items whose designer yields no glyph are left out of the result.
        /// </summary>
        internal static IEnumerable<Glyph> GetItemGlyphs(IDesignerHost host, IEnumerable<ReportItem> items) =>
            items.Select( c => GetGlyph( c)).Where(d => d != null);

        internal static Glyph GetGlyph(ReportComponent comp)
        {
            Glyph glyph = null;
            // The host comes from the component's own site. The glyph is the ControlGlyph of its
            // ReportComponentDesigner, or null for any other designer.
            var designer = GetService<IDesignerHost>(comp.Site, "Unable to get IDesignerHost").GetDesigner(comp) as ReportComponentDesigner;
            if (designer != null)
            {
                glyph = designer.ControlGlyph;
            }
            return glyph;
        }

        internal static T GetService<T>( IServiceProvider provider, string noServiceMessage ) where T : class
        {
            // Returns null when there is no provider or when the service is missing or is not a T;
            // it does not throw.
            if( provider == null ) { return null;}

            T var = provider.GetService( typeof( T ) ) as T;
            return var;
        }

        public static void DrawDraggedDataObject(IComponent obj, Rectangle container, Type dataType, Color contourLineColor)
        {
            // Lines are drawn with the line glyph's outline and other types with a frame; the
            // shadow follows in both cases.
            if (dataType == typeof(Line))
                LineBodyGlyph.DrawDragged(obj, container, false, false, contourLineColor);
            else
                Glyph.DrawDragged(obj, container); // simply draws a frame of the component

            Glyph.DrawShadow(obj, container);  // actually draws a shadow
        }

        #endregion other methods

        #region utilities
        /// <summary>
        /// Determines whether the current report item is in a FPL report.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static bool IsInFpl(IComponent component)
        {
            // Components that are not report components are never in a fixed-page report.
            if( !( component is IReportComponent rc ) ) { return false; }

            // An item without a parent is checked as a report itself. Otherwise the parent chain
            // is climbed until a FixedPage is found or the top is reached.
            IReportComponentContainer rcc = rc.Parent;
            if( rcc == null ) { return IsFplReport( (IComponent)rc ); }

            do
            {
                if( rcc is FixedPage ) { return true; }
                rcc = rcc.Parent;
            } while( rcc != null );

            return false;
        }
        public static bool IsDashboardReport(IComponent report)
        {
            // Each overload unwraps one level, from component to report definition and from page
            // report to Report, and returns false for null at any level. Only ViewerType.Dashboard
            // counts.
            return report != null && IsDashboardReport(GetReportDefinition(report));
        }
        public static bool IsDashboardReport(PageReport report)
        {
            return report != null && IsDashboardReport(report.Report);
        }
        public static bool IsDashboardReport(Report report)
        {
            return report != null && report.ViewerType == ViewerType.Dashboard;
        }

        public static bool IsMultiSectionReportsAllowed(Designer designer)
        {
            // With no types configurator this returns false. Otherwise the designer's report types
            // must include RdlMultiSection.
            if (designer.ReportTypesConfigurator == null)
                return false;

            return designer.ReportTypesConfigurator.GetDesignerReportTypes()
                .Contains( DesignerReportType.RdlMultiSection);
        }

        public static bool IsFplReport(IComponent component)
        {
            // Uses the same unwrapping as the dashboard check; the final test is whether
            // GetFixedPageDefinition returns a definition for the report.
            return component != null && IsFplReport(GetReportDefinition(component));
        }
        public static bool IsFplReport(PageReport report)
        {
            return report != null && IsFplReport(report.Report);
        }
        public static bool IsFplReport(Report report)
        {
            return GetFixedPageDefinition(report) != null;
        }

        internal static bool IsFixedSizeApplicable(ReportItem reportItem)
        {
            // Only items with a parent that are data regions or tables of contents qualify. Even
            // then, GetParentDataRegionEx, started from their parent, must return a FixedPage.
            if (reportItem == null || reportItem.Parent == null)
                return false;

            if (IsDataRegionEx(reportItem) || reportItem is TableOfContents)
                return GetParentDataRegionEx(reportItem.Parent, true) is FixedPage;

            return false;
        }

        public static bool IsDataRegionEx(ReportItem reportItem)
        {
            // List, Table, Matrix and Tablix always count; custom items count when their Type is
            // in DataRegionCris.
            if (reportItem is List || reportItem is Table || reportItem is Matrix || reportItem is Tablix)
                return true;

            return reportItem is CustomReportItem item && DataRegionCris.Contains(item.Type);
        }
        #endregion utilities
    }
}
