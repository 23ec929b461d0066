/*
 * Static helpers for the page-report designer. They replay keystrokes and mouse button presses
 * through the native input API, copy and destroy report items through the designer host, and walk
 * parent chains to find enclosing controls or data regions. They also turn a field, parameter or
 * image picked from a data navigator into binding expressions. The binding path runs from
 * AdjustDataBinding into GetFieldValue, which asks GetAggregate for an aggregate name based on the
 * field type. The results are then written as shadow properties inside one designer transaction.
 * The service lookup helpers try the type-descriptor context first and fall back to the context's
 * container or the instance's site.
 */
using System;
using System.Collections;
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
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class ReportDesignHelpers
	{

		#region public static methods

		/// <summary>
		/// Dispatches to the variant whose INPUT struct matches the process bitness; each variant
		/// sends exactly one record, sized with Marshal.SizeOf of the struct it built.
		/// </summary>
		public static void ReSendInput(KeyEventArgs e)
		{
			if (NativeMethods.Is64BitProcess())
				ReSendInput64(e);
			else
				ReSendInput32(e);
		}

		private static void ReSendInput32(KeyEventArgs e)
		{
			// Builds one keyboard record in which only the virtual key is set; scan code,
			// timestamp, flags and extra info are all zeroed.
			var xk = new NativeMethods.INPUT();
			xk.type = 1;
			xk.ki.wScan = 0;
			xk.ki.time = 0;
			xk.ki.dwFlags = 0;
			xk.ki.dwExtraInfo = 0;
			// KeyEventArgs.KeyCode excludes modifier bits, so for Ctrl+C only the C key is
			// replayed, not the Ctrl state.
			xk.ki.wVk = (ushort)e.KeyCode;
			NativeMethods.SendInput(1, ref xk, Marshal.SizeOf(xk));
		}

		private static void ReSendInput64(KeyEventArgs e)
		{
			// Same record as the 32-bit variant, built on INPUT64.
			var xk = new NativeMethods.INPUT64();
			xk.type = 1;
			xk.ki.wScan = 0;
			xk.ki.time = 0;
			xk.ki.dwFlags = 0;
			xk.ki.dwExtraInfo = 0;
			xk.ki.wVk = (ushort)e.KeyCode;
			NativeMethods.SendInput(1, ref xk, Marshal.SizeOf(xk));
		}

		/// <summary>
		/// Replays a single mouse button event for the current process bitness; only left and right
		/// buttons produce input.
		/// </summary>
		public static void ReSendInput(MouseButtons button, System.Drawing.Point location)
		{
			if (NativeMethods.Is64BitProcess())
				ReSendInput64(button);
			else
				ReSendInput32(button);
		}

		private static void ReSendInput32(MouseButtons button)
		{
			// Middle and X buttons, and combined values such as Left|Right, return without sending
			// anything.
			if (button != MouseButtons.Left && button != MouseButtons.Right)
				return;
			var xm = new NativeMethods.INPUT();
			xm.type = 0;
			xm.mi.time = 0;
			// Picks one of two flag values depending on whether the button is Left or Right; dx
			// and dy stay zero, so the event carries no movement.
			xm.mi.dwFlags = button == MouseButtons.Left ? 2 : 8;
			xm.mi.dx = 0;
			xm.mi.dy = 0;
			xm.mi.dwExtraInfo = IntPtr.Zero;
			xm.mi.mouseData = 0;
			NativeMethods.SendInput(1, ref xm, Marshal.SizeOf(xm));
		}

		private static void ReSendInput64(MouseButtons button)
		{
			if (button != MouseButtons.Left && button != MouseButtons.Right)
				return;
			var xm = new NativeMethods.INPUT64();
			xm.type = 0;
			xm.mi.time = 0;
			xm.mi.dwFlags = button == MouseButtons.Left ? 2 : 8;
			xm.mi.dx = 0;
			xm.mi.dy = 0;
			xm.mi.dwExtraInfo = IntPtr.Zero;
			xm.mi.mouseData = 0;
			NativeMethods.SendInput(1, ref xm, Marshal.SizeOf(xm));
		}

		/// <summary>
		/// Copies the report item by generating the temporary report for its serialization.
		/// </summary>
		/// <param name="item">The report item to copy.</param>
		/// <returns>Copied ReportItem.</returns>
		public static ReportItem CopyItemRecursively(ReportItem item)
		{
			// An unsited item has no designer host to deserialize into, so null is returned.
			if (item == null || item.Site == null)
				return null;
			var srv = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (srv == null)
				return null;
			// The copy is produced by serializing the item and deserializing the result against
			// the same designer host.
			var serItem = new SerializedReportItem(item);
			var resultItem = serItem.Deserialize(srv);
			if (resultItem == null)
				return null;
			return resultItem;
		}

		/// <summary>
		/// Destroys the components recursively.
		/// </summary>
		/// <param name="item">The item to destroy.</param>
		public static void DestroyComponentRecursively(ReportItem item)
		{
			if (item == null || item.Site == null)
				return;
			var host = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return;
			// The item's designer is treated as a Control; child controls that are
			// ReportItemDesigners have their items destroyed first, depth first, so nested items
			// go before their container.
			var designer = host.GetDesigner(item) as Control;
			if (designer != null && designer.Controls.Count > 0)
			{
				foreach (var child in designer.Controls)
				{
					var childReportDesigner = child as ReportItemDesigner;
					if (childReportDesigner != null)
					{
						DestroyComponentRecursively(childReportDesigner.ReportItem);
					}
				}
			}
			host.DestroyComponent(item);
		}

		/// <summary>
		/// Gets the background color of control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns>Color.</returns>
		public static Color GetBackgroundColor(Control control)
		{
			// A null control counts as transparent, and transparent resolves to the system Window
			// color, so the caller always gets a color to paint with.
			var bg = control != null ? control.BackColor : Color.Transparent;
			return (bg == Color.Transparent) ?
				Color.FromKnownColor(KnownColor.Window) :
				bg;
		}

		/// <summary>
		/// Determines whether the specified control is parent of another one.
		/// </summary>
		public static bool IsParentOf(Control parent, Control child)
		{
			if (parent == null || child == null)
				return false;
			// The walk starts at child.Parent, so IsParentOf(c, c) is false; any ancestor, not
			// only the direct parent, makes the result true.
			Control walk = child.Parent;
			while (walk != null)
			{
				if (walk == parent)
					return true;
				walk = walk.Parent;
			}
			return false;
		}

		/// <summary>
		/// Gets the item type.
		/// </summary>
		/// <param name="item">Item to get the type for.</param>
		/// <returns>Type.</returns>
		public static Type GetType(ToolboxItem item)
		{
			if (item == null) return null;
			// Resolves the type by name inside the toolbox item's assembly; Assembly.GetType
			// returns null when the name is not found there.
			var asm = Assembly.Load(item.AssemblyName);
			if (null == asm)
				return null;

			return asm.GetType(item.TypeName);
		}

		public static PageReportModel.DataRegion GetParentDataRegion(IReportComponent comp)
		{
			// Custom report items that act as data regions are not counted here; a component that
			// is itself a DataRegion is returned as is.
			return GetParentDataRegionEx(comp, false) as PageReportModel.DataRegion;
		}

		public static void ResizeColumnsRowsSet(ICollection indexes, PageReportModel.Length rowColsSizeDelta, PageReportModel.Length minSize,
			PageReportModel.Length firstNegativeValue, bool resizeFirstRowCol,
			Func<int, GridRowColumn> getRowColByIndex, Func<GridRowColumn, PageReportModel.Length> getRowColSize, Action<int, PageReportModel.Length, PageReportModel.Length> resizeRowColByIndex)
		{
			// Enumerable.Min and Max throw on an empty sequence, so indexes must hold at least one
			// int.
			var min = indexes.Cast<int>().Min();
			var max = indexes.Cast<int>().Max();
			// The neighbouring row or column that gives up space lies just before the set when
			// resizeFirstRowCol is true and just after it otherwise; for indexes {2,3} that is 1
			// or 4.
			var firstRowColIndex = resizeFirstRowCol ? min - 1 : max + 1;
			var firstRowCol = getRowColByIndex(firstRowColIndex);

			var firstRowColSizeDelta = getRowColSize(firstRowCol) - rowColsSizeDelta;
			var newRowColSizeDelta = rowColsSizeDelta;
			// If the neighbour would drop below firstNegativeValue, the delta is cut to what it
			// can spare. For a 0.75in neighbour, a 1in delta and a 0.25in limit, the delta becomes
			// 0.5in.
			if (firstRowColSizeDelta < firstNegativeValue)
			{
				newRowColSizeDelta = getRowColSize(firstRowCol) - firstNegativeValue;
			}
			else
			{
				// Otherwise each row or column in the set is checked. If adding the full delta
				// takes one below firstNegativeValue, the delta is raised to firstNegativeValue
				// minus that row's size, when that is larger.
				foreach (int index in indexes)
				{
					var curRowCol = getRowColByIndex(index);
					var size = getRowColSize(curRowCol) + rowColsSizeDelta;
					if (size < firstNegativeValue && newRowColSizeDelta < firstNegativeValue - getRowColSize(curRowCol))
						newRowColSizeDelta = firstNegativeValue - getRowColSize(curRowCol);
				}
			}

			// The neighbour changes by the negated delta and the delta is split evenly across the
			// set. With a 1in delta and two indexes, the neighbour shrinks 1in and each grows
			// 0.5in; minSize is passed through to the callback.
			resizeRowColByIndex(firstRowColIndex, PageReportModel.Length.Multiply(newRowColSizeDelta, -1), minSize);
			foreach (int index in indexes)
				resizeRowColByIndex(index, PageReportModel.Length.Multiply(newRowColSizeDelta, 1f / indexes.Count), minSize);
		}

		#endregion public static methods

		#region private helpers

		/// <summary>
		/// Gets the data region for the specified component.
		/// </summary>
		/// <param name="comp">The component to get data region for.</param>
		/// <param name="includeCustomItem">if set to <c>true</c> considers the custom report item as data region.</param>
		/// <returns>Parent data region, or null if component has no data region parent.</returns>
		private static ReportItem GetParentDataRegionEx(IReportComponent comp, bool includeCustomItem)
		{
			// A null component has no data region.
			if (comp == null)
				return null;

			var ri = comp as ReportItem;
			// When comp is not a ReportItem, ri is null, both type tests fail and only the parent
			// chain is searched.
			if (ri is DataRegion ||
				(includeCustomItem && ri is CustomReportItem && (ri as CustomReportItem).IsDataRegion))
				return ri;

			var container = comp.Parent;
			while (container != null)
			{
				// The nearest ancestor that qualifies wins; custom items count only when
				// includeCustomItem is set and their IsDataRegion flag is true.
				if (container is DataRegion ||
					(includeCustomItem && container is CustomReportItem &&
					 (container as CustomReportItem).IsDataRegion))
					return container as ReportItem;

				container = container.Parent;
			}

			return null;
		}

		#endregion private helpers

		/// <summary>
		/// Determines whether the specified component is nested data region.
		/// </summary>
		/// <param name="comp">The component.</param>
		/// <returns>true if component is nested data region; otherwise, false.</returns>
		public static bool IsNestedDataRegion(ReportItem comp)
		{
			if (!IsDataRegionEx(comp))
				return false;

			// The search starts at the parent so the region does not find itself.
			var container = comp.Parent;
			if (container == null)
				return false;

			// Custom data-region items count as enclosing regions here. Only the nearest one is
			// examined, and if it is a FixedPage the result is false.
			var dataRegion = GetParentDataRegionEx(container, true);
			return dataRegion != null && !(dataRegion is FixedPage);
		}

		public static bool IsHostedInTable(IReportComponent c)
		{
			DataRegion dr;
			// A data region would match itself, so its search starts from its parent; for other
			// components the search begins at the component. True only when the nearest enclosing
			// data region is a Table, and false for null input.
			if (c is DataRegion)
			{
				dr = GetParentDataRegion(c.Parent);
			}
			else
			{
				dr = GetParentDataRegion(c);
			}
			return dr is PageReportModel.Table;
		}

		public static bool IsNumericType(Type t)
		{
			// Arrays are excluded explicitly.
			if (t.IsArray)
				return false;

			// Byte and SByte are not treated as numeric. Nullable types such as int? report
			// TypeCode.Object and are not numeric either.
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.Single:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return true;
				default:
					return false;
			}
		}

		private static bool IsDateTimeType(Type t)
		{
			if (t.IsArray)
				return false;

			return Type.GetTypeCode(t) == TypeCode.DateTime;
		}
		public static bool IsNumericOrDateField(SchemaField f)
		{
			return IsNumericType(f.DataType) || IsDateTimeType(f.DataType);
		}

		public static string GetAggregate(SchemaField f)
		{
			return GetAggregate(f, false);
		}

		private static string GetAggregate(SchemaField f, bool designParent)
		{
			// A missing field, an unset or object type, or a numeric type gives "Sum". Other
			// types, such as string or DateTime, give "First", or "Count" when designParent is
			// set.
			if (f == null || f.DataType == null || f.DataType == typeof(object) ||
				IsNumericType(f.DataType))
			{
				return "Sum";
			}
			if (!designParent)
				return "First";
			return "Count";
		}

		public static ExpressionInfo GetFieldValue(ReportItem component, DataObjectNavigator currentField, bool checkDataSetName, bool designParent,
			out ExpressionInfo valueExpression, out string currentDataSetName, out string currentFieldName)
		{
			// The out values are set first so every early return leaves them empty rather than
			// unassigned.
			currentDataSetName = string.Empty;
			valueExpression = ExpressionInfo.FromString(string.Empty);
			currentFieldName = string.Empty;

			if (component == null || currentField == null)
				return ExpressionInfo.FromString(string.Empty);

			// The navigator must point at a data set, with the field as its first node.
			var ds = currentField.GetObject() as IDataSet;
			if (ds == null || currentField.Nodes.Count == 0)
				return ExpressionInfo.FromString(string.Empty);

			var f = currentField.Nodes[0].GetObject() as SchemaField;
			if (f == null)
				return ExpressionInfo.FromString(string.Empty);

			var nameMustBeSpecifiedExplicitly = false;
			// For a data region, the aggregate and explicit data set name are forced only when the
			// region's DataSetName is set and differs from the field's data set. The comparison is
			// case-insensitive in the current culture; otherwise checkDataSetName stays as passed.
			if (component is PageReportModel.DataRegion)
			{
				var dataRegion = (PageReportModel.DataRegion)component;
				if (!string.IsNullOrEmpty(dataRegion.DataSetName) && string.Compare(dataRegion.DataSetName, ds.Name, true, System.Globalization.CultureInfo.CurrentCulture) != 0)
				{
					checkDataSetName = true;
					nameMustBeSpecifiedExplicitly = true;
				}
			}
			else
			{
				// For any other component the value is always wrapped in an aggregate. The data
				// set name is added when the report has more than one data set, or when its first
				// data set is not the field's.
				if (component.Site != null)
				{
					var host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						var rpt = host.RootComponent as PageReport;
						if ((rpt != null) && (rpt.Report != null))
						{
							if ((rpt.Report.DataSets.Count > 1) || (string.Compare(rpt.Report.DataSets[0].Name, ds.Name, true, System.Globalization.CultureInfo.CurrentCulture) != 0))
							{
								nameMustBeSpecifiedExplicitly = true;
							}
						}
					}
				}
				checkDataSetName = true;
			}

			currentDataSetName = ds.Name;
			currentFieldName = f.Name;
			// Inserts a space before each uppercase letter that follows a non-uppercase one,
			// giving a readable label. For example, "OrderDate" becomes "Order Date", "customerID"
			// becomes "customer ID", and "ID" is left as is.
			var expName = Regex.Replace(currentFieldName, "([^A-Z])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();
			valueExpression = ExpressionInfo.FromString(expName);

			// For a decimal field in data set Sales with the name required, this builds "=Sum("
			// plus the field expression plus ", \"Sales\")". Without checkDataSetName it is "="
			// plus the field expression.
			var sb = new StringBuilder("=");
			var aggrName = checkDataSetName ? GetAggregate(f, designParent) : string.Empty;
			if (checkDataSetName && string.IsNullOrEmpty(aggrName))
				aggrName = "First";
			if (checkDataSetName)
				sb.Append(aggrName).Append("(");
			sb.Append(GenerateFieldValueExpression(f.Name));
			if (checkDataSetName)
			{
				if (nameMustBeSpecifiedExplicitly)
					sb.Append(", \"")
						.Append(ds.Name)
						.Append("\")");
				else
					sb.Append(")");
			}

			var retVal = ExpressionInfo.FromString(sb.ToString());
			return retVal;
		}

		public static string GetFieldAggregate(ReportItem component, DataObjectNavigator currentField, bool designParent)
		{
			// Returns an empty string unless the navigator points at a field of a data set;
			// otherwise it uses the same aggregate choice as GetFieldValue, without any data set
			// comparison.
			if (component == null || currentField == null ||
				currentField.GetObject() as IDataSet == null ||
				currentField.Nodes.Count == 0)
				return string.Empty;

			var f = currentField.Nodes[0].GetObject() as SchemaField;
			if (f == null)
				return string.Empty;

			var aggrName = GetAggregate(f, designParent);
			if (string.IsNullOrEmpty(aggrName))
				aggrName = "First";
			return aggrName;
		}

		public static ExpressionInfo GetFieldValueForCustomReportItem(ReportItem component, DataObjectNavigator currentField, bool checkDataSetName, bool designParent,
			out string currentDataSetName, out string currentFieldName)
		{
			currentDataSetName = string.Empty;
			currentFieldName = string.Empty;

			if (component == null || currentField == null)
				return ExpressionInfo.FromString(string.Empty);

			var ds = currentField.GetObject() as IDataSet;
			if (ds == null || currentField.Nodes.Count == 0)
				return ExpressionInfo.FromString(string.Empty);

			var f = currentField.Nodes[0].GetObject() as SchemaField;
			if (f == null)
				return ExpressionInfo.FromString(string.Empty);

			var nameMustBeSpecifiedExplicitly = false;
			// Mirrors GetFieldValue, except the data-region case is a custom report item acting as
			// a data region whose data set name comes from CustomData, and no display label is
			// produced.
			if (component is CustomReportItem && (component as CustomReportItem).IsDataRegion)
			{
				var cri = (CustomReportItem)component;
				if (!string.IsNullOrEmpty(cri.CustomData.DataSetName) && string.Compare(cri.CustomData.DataSetName, ds.Name, true, System.Globalization.CultureInfo.CurrentCulture) != 0)
				{
					checkDataSetName = true;
					nameMustBeSpecifiedExplicitly = true;
				}
			}
			else
			{
				if (component.Site != null)
				{
					var host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						var rpt = host.RootComponent as PageReport;
						if ((rpt != null) && (rpt.Report != null))
						{
							if ((rpt.Report.DataSets.Count > 1) || (string.Compare(rpt.Report.DataSets[0].Name, ds.Name, true, System.Globalization.CultureInfo.CurrentCulture) != 0))
							{
								nameMustBeSpecifiedExplicitly = true;
							}
						}
					}
				}
				checkDataSetName = true;
			}

			currentDataSetName = ds.Name;
			currentFieldName = f.Name;

			var sb = new StringBuilder("=");
			var aggrName = checkDataSetName ? GetAggregate(f, designParent) : string.Empty;
			if (checkDataSetName && string.IsNullOrEmpty(aggrName))
				aggrName = "First";
			if (checkDataSetName)
				sb.Append(aggrName).Append("(");
			sb.Append(GenerateFieldValueExpression(f.Name));
			if (checkDataSetName)
			{
				if (nameMustBeSpecifiedExplicitly)
					sb.Append(", \"")
						.Append(ds.Name)
						.Append("\")");
				else
					sb.Append(")");
			}

			var retVal = ExpressionInfo.FromString(sb.ToString());
			return retVal;
		}

		public static bool AdjustDataBinding(ReportItemDesigner designer, DataObjectNavigator navigator)
		{
			// The item must be sited in a parent and its designer must implement
			// IFieldSelectorDesigner; otherwise nothing is bound and false is returned.
			if (designer == null || designer.ReportItem == null ||
				designer.ReportItem.Parent == null ||
				navigator == null)
				return false;
			if (!(designer is IFieldSelectorDesigner))
				return false;
			// The enclosing data region, if any, supplies the data set context for the field
			// expression and may receive the field's data set name.
			var dataContainer = GetParentDataRegion(designer.ReportItem);
			var currentDataSetName = string.Empty;
			var currentFieldName = string.Empty;
			var navigatorObject = navigator.GetObject();

			ExpressionInfo valueExpression;
			// Source is only applied when the bound item is an Image; parameters and report
			// expressions keep Database.
			ImageSource source = ImageSource.Database;
			if (navigatorObject is ReportParameterCollection)
			{
				var p = navigator.Nodes[0].GetObject() as ReportParameter;
				if (p == null)
					return false;
				// The parameter expression is prefixed with "=" so it is stored as an expression
				// rather than literal text.
				valueExpression = ExpressionInfo.FromString(string.Format(CultureInfo.InvariantCulture, "={0}", GenerateParameterValueExpression(p.Name)));
			}
			else if (navigatorObject is PageReportModel.Report)
			{
				var expr = navigator.Nodes[0].GetObject() as ExpressionInfo;
				if (expr == null)
					return false;
				valueExpression = expr;
			}
			else
			{
				if (navigatorObject is EmbeddedImageCollection)
				{
					var item = navigator.Nodes[0].GetObject();
					if (item == null)
						return false;

					ExpressionInfo mimeType, val;
					// Embedded images bind by name with source Embedded; theme images bind to an
					// ImageData expression with source Database. Any other node returns false.
					if (item is EmbeddedImage)
					{
						source = ImageSource.Embedded;
						mimeType = ExpressionInfo.FromString((item as EmbeddedImage).MIMEType);
						val = ExpressionInfo.FromString((item as EmbeddedImage).Name);
					}
					else
					{
						var imageInfo = item as GrapeCity.ActiveReports.Rdl.Themes.Image;
						if (imageInfo != null)
						{
							source = ImageSource.Database;
							mimeType = ExpressionInfo.FromString(imageInfo.MIMEType);
							// as a case we bind to Theme.Images['myimage'].ImageData
							val = ExpressionInfo.FromString(string.Format("={0}.ImageData", GenerateThemeImageExpression(imageInfo.Name)));
						}
						else
						{
							return false;
						}
					}

					// All four properties are set in one transaction, and finally ensures
					// EndTransaction runs even if a setter throws; this path returns before the
					// general binding below.
					designer.StartTransaction();
					try
					{
						designer.SetShadowProperty("Source", source);
						designer.SetShadowProperty("MIMEType", mimeType);
						designer.SetShadowProperty("Value", val);
						designer.SetShadowProperty("Sizing", ImageSizing.AutoSize);
					}
					finally
					{
						designer.EndTransaction();
					}
					return true;
				}

				ExpressionInfo nameExpr;
				// Passing the data region, when present, makes the data set comparison use its
				// DataSetName; without one the item itself is passed, which always wraps the value
				// in an aggregate.
				valueExpression = GetFieldValue(dataContainer ?? designer.ReportItem, navigator, false, false,
					out nameExpr, out currentDataSetName, out currentFieldName);
				var f = navigator.Nodes[0].GetObject() as SchemaField;
				// A field that is not an array, or whose type is unset, is bound as Embedded, and an
				// array field such as byte[] is bound as Database.
				source = f != null && (f.DataType == null || !f.DataType.IsArray) ? ImageSource.Embedded : ImageSource.Database;
			}

			designer.StartTransaction();
			try
			{
				// A region with no data set yet is given the field's data set name through its own
				// designer, within the same transaction as the value.
				if (dataContainer != null && string.IsNullOrEmpty(dataContainer.DataSetName) && !string.IsNullOrEmpty(currentDataSetName))
				{
					var host = dataContainer.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host != null)
					{
						var dataContainerDesigner = host.GetDesigner(dataContainer) as ReportItemDesigner;
						if (dataContainerDesigner != null)
						{
							dataContainerDesigner.SetShadowProperty("DataSetName", currentDataSetName);
						}
					}
				}
				// Images get a fixed "image/bmp" MIME type and the chosen source. Other items get
				// Value, plus DataElementName when a field name is known; it is empty for
				// parameters and report expressions.
				if (designer.ReportItem is PageReportModel.Image)
				{
					designer.SetShadowProperty("Source", source);
					designer.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
					designer.SetShadowProperty("Value", valueExpression);
					designer.SetShadowProperty("Sizing", ImageSizing.AutoSize);
				}
				else
				{
					designer.SetShadowProperty("Value", valueExpression);
					if (!string.IsNullOrEmpty(currentFieldName))
						designer.SetShadowProperty("DataElementName", currentFieldName);
				}
			}
			finally
			{
				designer.EndTransaction();
			}
			return true;
		}

		public static bool IsDataSuitableForImage(DataObjectNavigator navigator)
		{
			if (navigator == null)
				return false;

			// Only report-data navigators qualify; accepted items are a single embedded-image node
			// or a field typed byte[].
			if (navigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
				return false;

			if (navigator.Nodes.Count == 1 && navigator.Nodes[0].ObjectType == typeof(EmbeddedImage))
			{
				return true;
			}

			var ds = navigator.GetObject() as IDataSet;
			if (ds == null || navigator.Nodes.Count == 0)
				return false;

			var f = navigator.Nodes[0].GetObject() as SchemaField;
			if (f == null)
				return false;

			return f.DataType == typeof(byte[]);
		}

		public static Guid GetUserContextForComponent(object component, IDesignerHost host)
		{
			if (component == null || host == null)
				return UIContexts.DefaultUIContext;

			// The checks run in order and the first match returns.
			if (component is PageReportModel.Report)
				return UIContexts.ReportUIContext;

			if (component is PageReportModel.PageHeaderFooter)
				return UIContexts.HeaderFooterUIContext;

			if (component is PageReportModel.Body)
				return UIContexts.BodyUIContext;

			if (component is PageReportModel.ReportSection)
				return UIContexts.ReportSectionUIContext;

			if (component is PageReportModel.Container)
				return UIContexts.RectangleUIContext;

			if (component is PageReportModel.Image)
				return UIContexts.ImageUIContext;

			if (component is PageReportModel.Line)
				return UIContexts.LineUIContext;

			if (component is PageReportModel.List)
				return UIContexts.ListUIContext;

			if (component is PageReportModel.Subreport)
				return UIContexts.SubreportUIContext;

			if (component is PageReportModel.CustomReportItem)
			{
				var cri = component as PageReportModel.CustomReportItem;
				if (IsBandedList(cri))
					return UIContexts.BandedListUIContext;

				// Custom item types are compared case-insensitively with the invariant culture, so
				// "Barcode" and "BARCODE" both match.
				if (string.Compare(cri.Type, "formattedtext", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					return UIContexts.FormattedTextUIContext;

				if (string.Compare(cri.Type, "barcode", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					return UIContexts.BarcodeUIContext;
			}

			// Anything unmatched, including other custom items and children of report items, takes
			// the UI context from the control glyph of the owning item's designer. The default
			// context is used when no such designer exists.
			Guid retVal = UIContexts.DefaultUIContext;
			var reportItem = component as ReportItem;
			if (reportItem == null)
			{
				var child = component as IReportItemChild;
				if (child != null)
				{
					reportItem = child.Parent;
				}
			}
			if (reportItem != null)
			{
				var designer = host.GetDesigner(reportItem) as ReportComponentDesigner;
				if (designer != null)
				{
					retVal = designer.ControlGlyph.UIContext;
				}
			}
			return retVal;
		}

		internal static object GetServiceFromTypeDescriptorContext(Type serviceType, ITypeDescriptorContext context)
		{
			// Lookup order is the context's own service, then its Container as a designer host,
			// then the site of the context's instance; the first non-null result is returned.
			object retVal = context.GetService(serviceType);
			IDesignerHost host;
			if (retVal == null)
			{
				host = context.Container as IDesignerHost;
				if (host != null)
				{
					retVal = host.GetService(serviceType);
				}
			}
			var component = context.Instance as IComponent;
			if (retVal == null && component != null && component.Site != null)
			{
				retVal = component.Site.GetService(serviceType);
			}
			return retVal;
		}

		internal static IDesignerHost GetDesignerHostFromContextParent(ITypeDescriptorContext context)
		{
			// Reads a public "Parent" property from the context's runtime type and then
			// "Container" from that object. If either property is absent, GetProperty returns null
			// and the GetValue call throws; a container that is not a designer host yields null.
			var behaviorContext = context.GetType().GetProperty("Parent").GetValue(context, null);

			var container = behaviorContext.GetType().GetProperty("Container").GetValue(behaviorContext, null);

			return container as IDesignerHost;
		}

	}
}
