/*
 * Helpers for a report designer. They turn a report item's computed style into font data, check
 * font weights and value types, and replay keyboard or mouse input through SendInput. They also
 * copy or destroy report items through the design host, search up the parent chain for data
 * regions, and resize grid rows or columns. The rest build field-value expressions when a schema
 * field is dropped on an item. GetFieldValue and GetFieldValueForCustomReportItem pick the dataset
 * scope and call GetAggregate to wrap the field in an aggregate call when the field's dataset
 * differs from the item's own scope.
 */
using DataFieldAggregate = GrapeCity.Enterprise.Data.DataEngine.Aggregates.AggregateFunction;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using FontInfo = GrapeCity.ActiveReports.Drawing.FontInfo;
using PageReport = GrapeCity.ActiveReports.PageReport;
using NativeMethods = GrapeCity.ActiveReports.Design.DdrDesigner.NativeMethods;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static partial class DesignerUtilities
    {
        /// <summary>
        /// Builds the font that draws a report item on the design surface. It evaluates each part
        /// of the computed style's Font with the designer's evaluator and falls back to default
        /// family and size values. The result is scaled by the conversion service. A null designer
        /// throws before any evaluation.
        /// </summary>
        public static FontInfo CreateFontFrodalteVikStyles(ReportComponentDesigner designer)
        {
            if (designer == null)
                throw new ArgumentNullException("designer");

            var font = designer.StyleDesigner.ComputedStyle.Font;

            string weight = designer.Evaluator.EvaluateAsString(font.FontWeight);
            string fontStyle = designer.Evaluator.EvaluateAsString(font.FontStyle);

            ExpressionInfo sTextDecoration;
            // TextDecoration is read from the designer's shadow properties, not from the computed
            // style. When there is no such property, EmptyExpressionString is evaluated instead.
            var prop = designer.ShadowProperties["TextDecoration"];
            if (prop != null)
                sTextDecoration = prop.GetComputedValue(designer.Component) as ExpressionInfo;
            else
                sTextDecoration = EmptyExpressionString;
            // The null-conditional keeps textDecoration null when evaluation returns null, rather
            // than throwing on ToLowerInvariant.
            string textDecoration = designer.Evaluator.EvaluateAsString(sTextDecoration)?.ToLowerInvariant();

            string fontFamily = string.Empty;

            // An unset family expression and one that evaluates to an empty string both end up as
            // DefaultFontFamily.
            if (font.FontFamily != null && font.FontFamily.Expression.Length > 0)
                fontFamily = designer.Evaluator.EvaluateAsString(font.FontFamily);
            if (string.IsNullOrEmpty(fontFamily))
                fontFamily = DefaultFontFamily;

            float fontSize = 0f;

            // The size text is parsed as a Length and used only when it is valid and not
            // Length.Empty. For example, "10pt" gives 10 points, while unparsable text leaves
            // fontSize at 0.
            if (font.FontSize != null && font.FontSize.Expression.Length > 0)
            {
                var length = new PageReportModel.Length(designer.Evaluator.EvaluateAsString(font.FontSize));
                if (length.IsValid)
                {
                    var empty = PageReportModel.Length.Empty;
                    if (!empty.Equals(length))
                        fontSize = length.ToPoints();
                }
            }
            // Any size under one point is replaced by DefaultFontHeight. This covers an unset or
            // invalid size (0) and also tiny values such as 0.5pt.
            if (fontSize < 1)
                fontSize = DefaultFontHeight;

            return new FontInfo(fontFamily, designer.ConversionService.ScaleFontSize(fontSize), fontStyle, weight, textDecoration);
        }

        /// <summary>
        /// Compares the weight case-insensitively against a fixed set of bold names and numeric
        /// weights. For example, "Bold" becomes "bold" and returns true, while "normal", "500" or
        /// null return false.
        /// </summary>
        public static bool IsBold(string weight)
        {
            if (!string.IsNullOrEmpty(weight))
                switch (weight.ToLower(CultureInfo.InvariantCulture))
                {
                    case "semibold":
                    case "600":
                    case "bold":
                    case "bolder":
                    case "heavy":
                    case "800":
                    case "700":
                    case "extrabold":
                    case "900":
                        return true;
                }
            return false;
        }

        /// <summary>
        ///   Emits key strokes
        /// </summary>
        public static void ReSendInput(KeyEventArgs e)
        {
            // The INPUT structure layout differs between 32- and 64-bit processes, so the process
            // bitness picks which struct is filled and marshalled.
            if (NativeMethods.Is64BitProcess())
            {
                ReSendInput64(e);
                return;
            }
            ReSendInput32(e);
        }

        /// <summary>
        ///   Emits key strokes
        /// </summary>
        private static void ReSendInput32(KeyEventArgs e)
        {
            NativeMethods.INPUT input = new NativeMethods.INPUT();
            input.type = NativeMethods.INPUT_KEYBOARD;
            input.ki.wScan = 0;
            input.ki.time = 0;
            input.ki.dwFlags = 0;
            input.ki.dwExtraInfo = 0;
            // Only the virtual key code is sent. KeyCode carries no modifier bits, and dwFlags 0
            // makes this a single key-down event.
            input.ki.wVk = (ushort)e.KeyCode;

            // Marshal.SizeOf of the filled struct is passed as the structure size SendInput
            // expects, which is why each bitness uses its own struct.
            NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input));
        }

        /// <summary>
        ///   Emits key strokes
        /// </summary>
        private static void ReSendInput64(KeyEventArgs e)
        {
            NativeMethods.INPUT64 input = new NativeMethods.INPUT64();
            input.type = NativeMethods.INPUT_KEYBOARD;
            input.ki.wScan = 0;
            input.ki.time = 0;
            input.ki.dwFlags = 0;
            input.ki.dwExtraInfo = 0;
            input.ki.wVk = (ushort)e.KeyCode;

            NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input));
        }

        /// <summary>
        ///   Emits mouse clicks
        /// </summary>
        public static void ReSendInput(MouseButtons button, Point mouseLoc)
        {
            // Picks the 32- or 64-bit INPUT layout for the current process, like the keyboard
            // overload.
            if (NativeMethods.Is64BitProcess())
            {
                ReSendInput64(button);
                return;
            }
            ReSendInput32(button);
        }

        /// <summary>
        ///   Emits mouse clicks
        /// </summary>
        private static void ReSendInput32(MouseButtons button)
        {
            // Only left and right buttons produce input; any other button returns without sending
            // anything.
            if (button != MouseButtons.Left && button != MouseButtons.Right) return;

            NativeMethods.INPUT input = new NativeMethods.INPUT();
            input.type = NativeMethods.INPUT_MOUSE;
            input.mi.time = 0;
            // Only a button-down flag is set. With dx and dy zero and no move flag, the press
            // happens at the current cursor position.
            input.mi.dwFlags = button == MouseButtons.Left ? NativeMethods.MOUSEEVENTF_LEFTDOWN : NativeMethods.MOUSEEVENTF_RIGHTDOWN;
            input.mi.dx = 0;
            input.mi.dy = 0;
            input.mi.dwExtraInfo = IntPtr.Zero;
            input.mi.mouseData = 0;

            NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input));
        }

        /// <summary>
        ///   Emits mouse clicks
        /// </summary>
        private static void ReSendInput64(MouseButtons button)
        {
            if (button != MouseButtons.Left && button != MouseButtons.Right) return;

            NativeMethods.INPUT64 input = new NativeMethods.INPUT64();
            input.type = NativeMethods.INPUT_MOUSE;
            input.mi.time = 0;
            input.mi.dwFlags = button == MouseButtons.Left ? NativeMethods.MOUSEEVENTF_LEFTDOWN : NativeMethods.MOUSEEVENTF_RIGHTDOWN;
            input.mi.dx = 0;
            input.mi.dy = 0;
            input.mi.dwExtraInfo = IntPtr.Zero;
            input.mi.mouseData = 0;

            NativeMethods.SendInput(1, ref input, Marshal.SizeOf(input));
        }

        /// <summary>
        /// Copies an item by serializing it with SerializedReportItem and deserializing the result
        /// into the designer host found through the source item's site. It returns null when the
        /// item, its site or the host is missing, or when deserialization yields nothing.
        /// </summary>
        public static PageReportModel.ReportItem CopyItemRecursively(this PageReportModel.ReportItem sourceItem)
        {
            if (sourceItem == null || sourceItem.Site == null)
                return null;

            var host = sourceItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return null;

            var sri = new SerializedReportItem(sourceItem, (PageReportModel.IComponentSerializationProvider)null);

            var result = sri.Deserialize(host, null);

            if (result == null)
                return null;

            return result;
        }

        /// <summary>
        /// Removes an item and the report items hosted inside it from the designer host. It returns
        /// quietly when the item has no site or host.
        /// </summary>
        public static void DestroyComponentRecursively(PageReportModel.ReportItem reportItem)
        {
            if (reportItem == null || reportItem.Site == null)
                return;

            var host = reportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null)
                return;

            // The item's designer is checked as a Control. Each child control that is a
            // ReportItemDesigner has its ReportItem destroyed first, depth first, so nested items
            // are removed before their container.
            Control designerForReportObject = host.GetDesigner(reportItem) as Control;
            if (designerForReportObject != null && designerForReportObject.Controls.Count > 0)
            {
                foreach (var control in designerForReportObject.Controls)
                {
                    var reportItemDesigner = control as ReportItemDesigner;
                    if (reportItemDesigner != null)
                        DestroyComponentRecursively(reportItemDesigner.ReportItem);
                }
            }

            // The item itself is destroyed only after every nested item handled above.
            host.DestroyComponent(reportItem);
        }

        /// <summary>
        ///   Gets a parent control color or, if it is transparent, a specific desktop color
        /// </summary>
        public static Color GetBackgroundColor(this Control control)
        {
            // A null control is treated like a transparent one. Both yield the system Window color
            // instead of Transparent.
            var bk = control != null ? control.BackColor : Color.Transparent;
            if (bk == Color.Transparent)
            {
                bk = Color.FromKnownColor(KnownColor.Window);
            }
            return bk;
        }

        /// <summary>
        ///  Checks whether the specified control is child of this parent control
        /// </summary>
        public static bool IsParentOf(Control parent, Control child)
        {
            if (parent == null || child == null)
                return false;

            // The walk starts at child.Parent, so a control is never reported as its own parent.
            // An ancestor at any depth counts, not only the direct parent.
            Control ctl = child.Parent;
            while (ctl != null)
            {
                if (ctl == parent)
                    return true;
                ctl = ctl.Parent;
            }
            return false;
        }

        /// <summary>
        /// Gets component type from toolbox item.
        /// </summary>
        public static Type GetType(ToolboxItem tool)
        {
            if (tool == null) return null;
            // Loads the toolbox item's assembly by name and resolves TypeName in it.
            // Assembly.GetType returns null when the type name is not found.
            Assembly asm = Assembly.Load(tool.AssemblyName);
            if (null == asm)
                return null;
            return asm.GetType(tool.TypeName);
        }

        public static PageReportModel.DataRegion GetParentDataRegion(this PageReportModel.IReportComponent reportComponent)
        {
            // Because GetParentDataRegionEx tests the component itself first, a DataRegion passed
            // here is returned as its own parent data region. Custom report items are not counted
            // here, since includeCri is false.
            return GetParentDataRegionEx(reportComponent, false) as PageReportModel.DataRegion;
        }

        /// <summary>
        /// Resizes a set of grid rows or columns by moving length from the neighbour just outside
        /// the set and spreading it evenly over the members through increaseAction. Callers supply
        /// accessors for the row or column at an index, its size and the resize action.
        /// </summary>
        public static void ResizeColumnsRowsSet(ICollection indexes, PageReportModel.Length lengthIncrease, PageReportModel.Length minSize, PageReportModel.Length limit, bool withLast, Func<int, GridRowColumn> getRowColumn, Func<GridRowColumn, PageReportModel.Length> getRowColumnSize, Action<int, PageReportModel.Length, PageReportModel.Length> increaseAction)
        {
            var minIndex = indexes.Cast<int>().Min();
            var maxIndex = indexes.Cast<int>().Max();

            // withLast takes the neighbour before the set (minIndex - 1); otherwise it takes the
            // one after it (maxIndex + 1). For indexes {2,3}, that is index 1 or index 4.
            var index = withLast ? minIndex - 1 : maxIndex + 1;

            GridRowColumn grc = getRowColumn(index);
            var remain = getRowColumnSize(grc) - lengthIncrease;
            var newIncrease = lengthIncrease;

            // The neighbour is never shrunk below limit. For example, with a neighbour of 1in, an
            // increase of 1in and a limit of 0.25in, remain is 0in, so newIncrease becomes 0.75in.
            if (remain < limit)
            {
                newIncrease = getRowColumnSize(grc) - limit;
            }
            else
            {
                // When the neighbour has room, each member is checked so that a shrinking change
                // cannot leave it under limit. For example, with an increase of -1in, a member of
                // 0.5in and a limit of 0.25in, newIncrease is capped at -0.25in.
                foreach (int rcIndex in indexes)
                {
                    var rc = getRowColumn(rcIndex);
                    if (getRowColumnSize(rc) + lengthIncrease < limit && newIncrease < limit - getRowColumnSize(rc))
                        newIncrease = limit - getRowColumnSize(rc);
                }
            }

            // The neighbour gets the negated amount, so the total size of the neighbour and the
            // set stays the same.
            increaseAction(index, PageReportModel.Length.Multiply(newIncrease, -1), minSize);

            // Each member gets an equal share of newIncrease. In the 0.75in example, two members
            // grow by 0.375in each.
            foreach (int rcIndex in indexes)
            {
                increaseAction(rcIndex, PageReportModel.Length.Multiply(newIncrease, 1.0f / indexes.Count), minSize);
            }
        }

        /// <summary>
        /// Gets the Parent DataRegion if Exists.
        /// </summary>
        /// <returns> Find the nearest parent DataRegion. If its parent isn't a DataRegion, null will be returned.</returns>
        private static PageReportModel.ReportItem GetParentDataRegionEx(PageReportModel.IReportComponent reportComponent, bool includeCri)
        {
            // Finds the nearest data region, starting with the component itself. When includeCri
            // is true, a CustomReportItem whose IsDataRegion is set also counts. It returns null
            // when nothing up the Parent chain matches.
            if (reportComponent == null)
                return null;
            if (reportComponent is PageReportModel.DataRegion ||
                (includeCri && (reportComponent is PageReportModel.CustomReportItem) &&
                (reportComponent as PageReportModel.CustomReportItem).IsDataRegion))
                return reportComponent as PageReportModel.ReportItem;
            // Each step casts Parent back to IReportComponent, so every ancestor in the chain is
            // expected to implement it.
            for (var parent = reportComponent.Parent; parent != null; parent = ((PageReportModel.IReportComponent)parent).Parent)
            {
                if (parent is PageReportModel.DataRegion ||
                    (includeCri && (parent is PageReportModel.CustomReportItem) &&
                    (parent as PageReportModel.CustomReportItem).IsDataRegion))
                    return parent as PageReportModel.ReportItem;
            }
            return null;
        }

        /// <summary>
        ///   Returns true if the specified Report Item is a DataRegion and it is not page scope.
        /// </summary>
        public static bool IsNestedDataRegion(PageReportModel.ReportItem reportItem)
        {
            // Only items that pass IsDataRegionEx are considered. Any other item returns false
            // without searching for parents.
            if (!IsDataRegionEx(reportItem))
                return false;

            var parent = reportItem.Parent;
            if (parent == null)
                return false;

            // The search starts at the parent so the region does not match itself. Custom report
            // items acting as data regions count as enclosing regions.
            var parentDataRegion = GetParentDataRegionEx(parent, true);
            // A FixedPage found as the enclosing region does not make the item nested.
            return parentDataRegion != null && !(parentDataRegion is PageReportModel.FixedPage);
        }

        /// <summary>
        /// Determines whether a ReportItem is hosted on the Table (through its parent)
        /// </summary>
        public static bool IsHostedInTable(PageReportModel.IReportComponent reportComponent)
        {
            PageReportModel.DataRegion parentDataRegion;
            // A data region would match itself in GetParentDataRegion, so the search starts from
            // its parent to find the enclosing region instead.
            if (reportComponent is PageReportModel.DataRegion)
            {
                parentDataRegion = GetParentDataRegion(reportComponent.Parent);
            }
            else
            {
                parentDataRegion = GetParentDataRegion(reportComponent);
            }

            if (parentDataRegion is PageReportModel.Table)
                return true;

            return false;
        }

        /// <summary>
        ///   Returns True if Type is a common numeric type.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            if (type.IsArray)
                return false;

            // Enums resolve to their underlying type code here, so an int-based enum counts as
            // numeric. Nullable types report TypeCode.Object and do not, and SByte, Char and
            // Boolean are excluded.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }

            return false;
        }

        /// <summary>
        ///   Returns True if Type is a common DateTime type.
        /// </summary>
        static bool IsDateTimeType(Type type)
        {
            if (type.IsArray)
                return false;

            // Arrays are rejected first, so only a plain DateTime type code passes.
            if (Type.GetTypeCode(type) == TypeCode.DateTime)
                return true;

            return false;
        }

        /// <summary>
        ///   Returns true if DataSchemaField is numeric or DateTime.
        /// </summary>
        public static bool IsNumericOrDateField(this ISchemaField field)
        {
            // Combines the numeric and DateTime checks on the field's DataType, for example to
            // tell whether a field can be charted or ordered as a value.
            return IsNumericType(field.DataType) || IsDateTimeType(field.DataType);
        }

        /// <summary>
        ///   Returns an aggregate represented as string for specified data type and scoping type.
        /// </summary>
        public static string GetAggregate(ISchemaField field)
        {
            return GetAggregate(field, false);
        }

        /// <summary>
        ///   Returns an aggregate represented as a string for specified data type.
        /// </summary>
        static string GetAggregate(ISchemaField field, bool numericRequired)
        {
            // Unknown, object and numeric field types all map to Sum. Other types map to First, or
            // to Count when numericRequired is set. For example, a string field with
            // numericRequired true gives "Count", and a DateTime field with false gives "First".
            if (field == null || field.DataType == null || field.DataType == typeof(object) || IsNumericType(field.DataType))
                return nameof(DataFieldAggregate.Sum);
            if (!numericRequired)
                return nameof(DataFieldAggregate.First);
            return nameof(DataFieldAggregate.Count);
        }

        /// <summary>
        /// Builds the value expression, label, dataset name and field name for a field dragged from
        /// the navigator onto an item. The navigator object must be an IDataSet, and its first node
        /// must be an ISchemaField; otherwise empty expressions and empty out values are returned.
        /// </summary>
        public static ExpressionInfo GetFieldValue(this PageReportModel.ReportItem reportItem, DataObjectNavigator navigator, bool aggregate,
            bool isNumeral, out ExpressionInfo label, out string dataSetName, out string dataElementName)
        {
            dataSetName = string.Empty;
            label = ExpressionInfo.FromString(string.Empty);
            dataElementName = string.Empty;
            if (reportItem == null || navigator == null)
                return ExpressionInfo.FromString(string.Empty);

            var dataSet = navigator.GetObject() as PageReportModel.IDataSet;
            if (dataSet == null || navigator.Nodes.Count == 0)
                return ExpressionInfo.FromString(string.Empty);

            var dataField = navigator.Nodes[0].GetObject() as ISchemaField;
            if (dataField == null)
                return ExpressionInfo.FromString(string.Empty);

            var changeOfScope = false;

            var dataRegion = reportItem as PageReportModel.DataRegion;
            var site = reportItem.Site;
            var host = site?.GetService(typeof(IDesignerHost));
            // A data region aggregates only when it is bound to a different dataset. The
            // case-insensitive compare makes "dataset1" and "DataSet1" the same scope. An unbound
            // region keeps the caller's aggregate flag.
            if (dataRegion != null)
            {
                if (!string.IsNullOrEmpty(dataRegion.DataSetName))
                {
                    if (string.Compare(dataRegion.DataSetName, dataSet.Name, true, CultureInfo.CurrentCulture) != 0)
                    {
                        aggregate = true;
                        changeOfScope = true;
                    }
                }
            }
            else
            {
                if (site != null)
                {
#pragma warning disable CA1416
                    if (site.GetService(typeof(IDesignerHost)) is IDesignerHost reportHost)
                    {
                        if (reportHost.RootComponent is PageReport reportTemplate)
                        {
                            var report = reportTemplate.Report;
                            if (report != null)
                            {
                                // Outside a data region, the dataset name is added to the
                                // aggregate when the report has more than one dataset or when its
                                // first dataset is not the field's dataset.
                                if (report.DataSets.Count > 1 || string.Compare(report.DataSets[0].Name, dataSet.Name, true, CultureInfo.CurrentCulture) != 0)
                                {
                                    changeOfScope = true;
                                }
                            }
                        }
                    }
#pragma warning restore CA1416
                }
                // Any item that is not a data region always gets an aggregate, whatever the caller
                // passed.
                aggregate = true;
            }

            dataSetName = dataSet.Name;
            dataElementName = dataField.Name;

            // The label inserts a space before each capital letter that follows a non-capital. For
            // example, "UnitPrice" becomes "Unit Price" and "ProductID" becomes "Product ID".
            var label1 = Regex.Replace(dataElementName, "([^A-Z])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();
            label = ExpressionInfo.FromString(label1);
            var stringBuilder = new StringBuilder("=");
            // GetAggregate always returns a name, so the First fallback below applies only if it
            // returns empty.
            var aggregate_r = aggregate ? GetAggregate(dataField, isNumeral) : string.Empty;
            if (aggregate && string.IsNullOrEmpty(aggregate_r))
            {
                aggregate_r = nameof(DataFieldAggregate.First);
            }
            if (aggregate)
            {
                stringBuilder.Append(aggregate_r).Append("(");
            }
            stringBuilder.Append(GenerateFieldValueExpression(dataField.Name));
            if (aggregate)
            {
                // With a change of scope, the dataset name is added as a quoted second argument.
                // The result looks like =Sum(<field expression>, "Sales"), and without the change
                // of scope it is =Sum(<field expression>).
                if (changeOfScope)
                    stringBuilder.Append(", \"").Append(dataSet.Name).Append("\")");
                else
                    stringBuilder.Append(")");
            }

            return ExpressionInfo.FromString(stringBuilder.ToString());
        }

        /// <summary>
        /// Returns only the aggregate name that GetFieldValue would use for the navigator's field.
        /// It returns an empty string when the item is null, the navigator object is not a dataset,
        /// or the first node is not a schema field.
        /// </summary>
        public static string GetFieldAggregate(PageReportModel.ReportItem reportItem, DataObjectNavigator navigator, bool isNumeral)
        {
            if (reportItem == null || !(navigator?.GetObject() is PageReportModel.IDataSet) || navigator.Nodes.Count == 0)
                return string.Empty;

            var dataField = navigator.Nodes[0].GetObject() as ISchemaField;
            if (dataField == null)
                return string.Empty;

            var aggregate_r = GetAggregate(dataField, isNumeral);
            if (string.IsNullOrEmpty(aggregate_r))
            {
                aggregate_r = nameof(DataFieldAggregate.First);
            }

            return aggregate_r;
        }
        /// <summary>
        /// Works like GetFieldValue but produces no label. It is meant for custom report items,
        /// whose bound dataset is read from CustomData.
        /// </summary>
        public static ExpressionInfo GetFieldValueForCustomReportItem(PageReportModel.ReportItem reportItem,
            DataObjectNavigator navigator, bool aggregate, bool isNumeral, out string dataSetName, out string dataElementName)
        {
            dataSetName = string.Empty;
            dataElementName = string.Empty;
            if (reportItem == null || navigator == null)
                return ExpressionInfo.FromString(string.Empty);

            var dataSet = navigator.GetObject() as PageReportModel.IDataSet;
            if (dataSet == null || navigator.Nodes.Count == 0)
                return ExpressionInfo.FromString(string.Empty);

            var dataField = navigator.Nodes[0].GetObject() as ISchemaField;
            if (dataField == null)
                return ExpressionInfo.FromString(string.Empty);

            var changeOfScope = false;
            var customReportItem = reportItem as PageReportModel.CustomReportItem;
            // Only a custom report item flagged IsDataRegion uses its CustomData.DataSetName as
            // the scope. Any other item goes through the report-level dataset check below.
            if ((customReportItem != null) && customReportItem.IsDataRegion)
            {
                if (!string.IsNullOrEmpty(customReportItem.CustomData.DataSetName))
                {
                    if (string.Compare(customReportItem.CustomData.DataSetName, dataSet.Name, true, CultureInfo.CurrentCulture) != 0)
                    {
                        aggregate = true;
                        changeOfScope = true;
                    }
                }
            }
            else
            {
                if (reportItem.Site != null)
                {
                    if (reportItem.Site.GetService(typeof(IDesignerHost)) is IDesignerHost host)
                    {
                        if (host.RootComponent is PageReport)
                        {
                            var reportTemplate = host.RootComponent as PageReport;
                            var report = reportTemplate.Report;
                            if (report != null)
                            {
                                if (report.DataSets.Count > 1 || string.Compare(report.DataSets[0].Name, dataSet.Name, true, CultureInfo.CurrentCulture) != 0)
                                {
                                    changeOfScope = true;
                                }
                            }
                        }
                    }
                }
                // As in GetFieldValue, an item that does not act as a data region always gets an
                // aggregate.
                aggregate = true;
            }
            dataSetName = dataSet.Name;
            dataElementName = dataField.Name;

            var stringBuilder = new StringBuilder("=");
            var aggregate_r = aggregate ? GetAggregate(dataField, isNumeral) : string.Empty;
            if (aggregate && string.IsNullOrEmpty(aggregate_r))
            {
                aggregate_r = nameof(DataFieldAggregate.First);
            }
            if (aggregate)
            {
                stringBuilder.Append(aggregate_r).Append("(");
            }
            stringBuilder.Append(GenerateFieldValueExpression(dataField.Name));
            if (aggregate)
            {
                if (changeOfScope)
                    stringBuilder.Append(", \"").Append(dataSet.Name).Append("\")");
                else
                    stringBuilder.Append(")");
            }

            return ExpressionInfo.FromString(stringBuilder.ToString());
        }
    }
}
