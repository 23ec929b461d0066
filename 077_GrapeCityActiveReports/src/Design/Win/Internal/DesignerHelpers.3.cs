/*
 * Design-time helpers for a page-report designer that work on report items, their designers and
 * the data tree the user drags from. Copy and destroy helpers reach the IDesignerHost through the
 * item's Site, so they do nothing for unsited items. The data-binding path runs from
 * AdjustDataBinding through GetFieldValue and GetAggregate, which build an "=" expression,
 * possibly wrapped in an aggregate and scoped to a dataset, and write it to shadow properties
 * between StartTransaction and EndTransaction. The remaining helpers walk parent chains of report
 * components or designer glyphs to find containing data regions, UI contexts and drop targets.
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
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal static partial class DesignerHelpers
{
	/// <summary>
	/// Makes a copy by serializing the item and deserializing it into the same designer host.
	/// Returns null for a null or unsited item, when the site gives no IDesignerHost, or when
	/// deserialization yields nothing.
	/// </summary>
	public static GrapeCity.ActiveReports.PageReportModel.ReportItem CopyItemRecursively(GrapeCity.ActiveReports.PageReportModel.ReportItem item)
	{
		if (item == null)
		{
			return null;
		}
		if (item.Site == null)
		{
			return null;
		}
		IDesignerHost designerHost = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
		if (designerHost == null)
		{
			return null;
		}
		SerializedReportItem serializedReportItem = new SerializedReportItem(item);
		GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = serializedReportItem.Deserialize(designerHost);
		if (reportItem == null)
		{
			return null;
		}
		return reportItem;
	}

	/// <summary>
	/// Sends one synthesized mouse input through SendInput using the 32-bit INPUT layout;
	/// ReSendInput64 is the same for the 64-bit layout. Buttons other than exactly Left or Right,
	/// including combined flags, are ignored.
	/// </summary>
	private static void ReSendInput32(MouseButtons mouseButtons)
	{
		if (mouseButtons != MouseButtons.Left && mouseButtons != MouseButtons.Right)
		{
			return;
		}
		NativeMethods.INPUT input = default(NativeMethods.INPUT);
		input.type = 0u;
		input.mi.time = 0;
		// The flag value is the only field that depends on the button; position, time, wheel data
		// and extra info stay zero.
		input.mi.dwFlags = ((mouseButtons == MouseButtons.Left) ? 2 : 8);
		input.mi.dx = 0;
		input.mi.dy = 0;
		input.mi.dwExtraInfo = IntPtr.Zero;
		input.mi.mouseData = 0;
		NativeMethods.INPUT pInputs = input;
		// Marshal.SizeOf supplies the size of the struct layout in use, which SendInput takes
		// together with the count of one record.
		NativeMethods.SendInput(1u, ref pInputs, Marshal.SizeOf(pInputs));
	}

	private static void ReSendInput64(MouseButtons mouseButtons)
	{
		if (mouseButtons != MouseButtons.Left && mouseButtons != MouseButtons.Right)
		{
			return;
		}
		// Same record as ReSendInput32 but built on INPUT64, so the size passed to SendInput
		// matches the 64-bit layout.
		NativeMethods.INPUT64 input = default(NativeMethods.INPUT64);
		input.type = 0u;
		input.mi.time = 0;
		input.mi.dwFlags = ((mouseButtons == MouseButtons.Left) ? 2 : 8);
		input.mi.dx = 0;
		input.mi.dy = 0;
		input.mi.dwExtraInfo = IntPtr.Zero;
		input.mi.mouseData = 0;
		NativeMethods.INPUT64 pInputs = input;
		NativeMethods.SendInput(1u, ref pInputs, Marshal.SizeOf(pInputs));
	}

	/// <summary>
	/// Destroys an item and, depth first, every report item whose designer is a direct child
	/// control of this item's designer, so children are destroyed before their parent.
	/// </summary>
	public static void DestroyComponentRecursively(GrapeCity.ActiveReports.PageReportModel.ReportItem item)
	{
		if (item == null)
		{
			return;
		}
		if (item.Site == null)
		{
			return;
		}
		IDesignerHost designerHost = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
		if (designerHost == null)
		{
			return;
		}
		// The designer is treated as a Control; child items are found through its child controls
		// that are ReportItemDesigner instances, not through the report model.
		Control control = designerHost.GetDesigner(item) as Control;
		if (control != null && control.Controls.Count > 0)
		{
			foreach (Control childControl in control.Controls)
			{
				ReportItemDesigner reportItemDesigner = childControl as ReportItemDesigner;
				if (reportItemDesigner != null)
				{
					DestroyComponentRecursively(reportItemDesigner.ReportItem);
				}
			}
		}
		designerHost.DestroyComponent(item);
	}

	/// <summary>
	/// Returns the owner's BackColor, but a null owner or a Transparent back color falls back to
	/// the system Window color, so callers always get a color they can paint with.
	/// </summary>
	public static Color GetBackgroundColor(Control owner)
	{
		Color color = ((owner != null) ? owner.BackColor : Color.Transparent);
		if (color == Color.Transparent)
		{
			color = Color.FromKnownColor(KnownColor.Window);
		}
		return color;
	}

	/// <summary>
	/// Walks up from child.Parent, so a control is never its own parent: IsParentOf(c, c) is false.
	/// Any ancestor, not just the direct parent, gives true.
	/// </summary>
	public static bool IsParentOf(Control parent, Control child)
	{
		if (parent == null || child == null)
		{
			return false;
		}
		for (Control control = child.Parent; control != null; control = control.Parent)
		{
			if (control == parent)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Loads the assembly named by the toolbox item and resolves its TypeName there;
	/// Assembly.GetType returns null when the type is not found.
	/// </summary>
	public static Type GetType(ToolboxItem item)
	{
		if (item == null)
		{
			return null;
		}
		Assembly assembly = Assembly.Load(item.AssemblyName);
		if (null == assembly)
		{
			return null;
		}
		return assembly.GetType(item.TypeName);
	}

	/// <summary>
	/// Nearest DataRegion at or above the component; because the search runs without
	/// countDataSetContainer and the result is cast to DataRegion, custom report items are never
	/// returned.
	/// </summary>
	public static GrapeCity.ActiveReports.PageReportModel.DataRegion GetParentDataRegion(GrapeCity.ActiveReports.PageReportModel.IReportComponent item)
	{
		return GetParentDataRegionEx(item) as GrapeCity.ActiveReports.PageReportModel.DataRegion;
	}

	/// <summary>
	/// Grows the given columns or rows by size, taking the space from one neighbor: the column
	/// after the last index, or the row before the first index. grow acts as the floor neither side
	/// should fall below. Example: neighbor 3, size 1, grow 0.5, two items of 1 each; remainder 2
	/// is not below 0.5 and 1+1 is not below 0.5, so delta stays 1, the neighbor gets -1 and each
	/// item +0.5. With neighbor 1 instead, remainder 0 &lt; 0.5, so delta = 0.5 and the neighbor
	/// shrinks to exactly 0.5.
	/// </summary>
	public static void ResizeColumnsRowsSet(ICollection indicesToExtend, GrapeCity.ActiveReports.PageReportModel.Length size, GrapeCity.ActiveReports.PageReportModel.Length sizeFraction, GrapeCity.ActiveReports.PageReportModel.Length grow, bool isRow, Func<int, GridRowColumn> getter, Func<GridRowColumn, GrapeCity.ActiveReports.PageReportModel.Length> size2, Action<int, GrapeCity.ActiveReports.PageReportModel.Length, GrapeCity.ActiveReports.PageReportModel.Length> resize)
	{
		// Min and Max on an empty collection throw, so at least one index is required.
		int firstIndex = indicesToExtend.Cast<int>().Min();
		int lastIndex = indicesToExtend.Cast<int>().Max();
		int neighborIndex = (isRow ? (firstIndex - 1) : (lastIndex + 1));
		GridRowColumn neighbor = getter(neighborIndex);
		// How much the neighbor would keep if it gave up the whole requested size.
		GrapeCity.ActiveReports.PageReportModel.Length neighborRemainder = size2(neighbor) - size;
		GrapeCity.ActiveReports.PageReportModel.Length delta = size;
		if (neighborRemainder < grow)
		{
			delta = size2(neighbor) - grow;
		}
		else
		{
			foreach (int itemIndex in indicesToExtend)
			{
				GridRowColumn item = getter(itemIndex);
				// Raises delta so an item that would stay under grow after adding size is lifted
				// to grow; the largest such shortfall wins.
				if (size2(item) + size < grow && delta < grow - size2(item))
				{
					delta = grow - size2(item);
				}
			}
		}
		// The neighbor shrinks by delta and each listed item grows by delta divided by the item
		// count, so the total span is unchanged; sizeFraction is passed through untouched.
		resize(neighborIndex, GrapeCity.ActiveReports.PageReportModel.Length.Multiply(delta, -1f), sizeFraction);
		foreach (int itemIndex in indicesToExtend)
		{
			resize(itemIndex, GrapeCity.ActiveReports.PageReportModel.Length.Multiply(delta, 1f / (float)indicesToExtend.Count), sizeFraction);
		}
	}

	/// <summary>
	/// Returns the component itself if it qualifies, otherwise the first qualifying ancestor, or
	/// null. With countDataSetContainer, a CustomReportItem whose IsDataRegion is true also
	/// qualifies.
	/// </summary>
	private static GrapeCity.ActiveReports.PageReportModel.ReportItem GetParentDataRegionEx(GrapeCity.ActiveReports.PageReportModel.IReportComponent component, bool countDataSetContainer = false)
	{
		if (component == null)
		{
			return null;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.DataRegion || (countDataSetContainer && component is GrapeCity.ActiveReports.PageReportModel.CustomReportItem && (component as GrapeCity.ActiveReports.PageReportModel.CustomReportItem).IsDataRegion))
		{
			return component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
		}
		for (GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer parent = component.Parent; parent != null; parent = parent.Parent)
		{
			if (parent is GrapeCity.ActiveReports.PageReportModel.DataRegion || (countDataSetContainer && parent is GrapeCity.ActiveReports.PageReportModel.CustomReportItem && (parent as GrapeCity.ActiveReports.PageReportModel.CustomReportItem).IsDataRegion))
			{
				return parent as GrapeCity.ActiveReports.PageReportModel.ReportItem;
			}
		}
		return null;
	}

	/// <summary>
	/// A data region is nested when a container above it qualifies under the wider rule that
	/// includes data-region custom items, unless that nearest container is a FixedPage.
	/// </summary>
	public static bool IsNestedDataRegion(GrapeCity.ActiveReports.PageReportModel.ReportItem item)
	{
		if (!IsDataRegionEx(item))
		{
			return false;
		}
		GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer parent = item.Parent;
		if (parent == null)
		{
			return false;
		}
		// The search starts at the parent so the item does not find itself; only the nearest match
		// is examined, so a FixedPage stops the check even if another region lies further up.
		GrapeCity.ActiveReports.PageReportModel.ReportItem parentDataRegionEx = GetParentDataRegionEx(parent, countDataSetContainer: true);
		if (parentDataRegionEx != null && !(parentDataRegionEx is GrapeCity.ActiveReports.PageReportModel.FixedPage))
		{
			return true;
		}
		return false;
	}

	public static bool IsHostedInTable(GrapeCity.ActiveReports.PageReportModel.IReportComponent component)
	{
		// For a data region the search starts at its parent, so a Table never reports itself as
		// hosted. Only the nearest region counts: a List inside a Table gives false for its own
		// children.
		GrapeCity.ActiveReports.PageReportModel.DataRegion parentDataRegion = ((!(component is GrapeCity.ActiveReports.PageReportModel.DataRegion)) ? GetParentDataRegion(component) : GetParentDataRegion(component.Parent));
		if (parentDataRegion is GrapeCity.ActiveReports.PageReportModel.Table)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Accepts 16-, 32- and 64-bit integers, Single, Double and Decimal; Byte, SByte, Char and
	/// nullable numerics, whose type code is Object, count as non-numeric. A null type throws at
	/// IsArray.
	/// </summary>
	public static bool IsNumericType(Type type)
	{
		if (type.IsArray)
		{
			return false;
		}
		switch (Type.GetTypeCode(type))
		{
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int64:
		case TypeCode.UInt64:
		case TypeCode.Single:
		case TypeCode.Double:
		case TypeCode.Decimal:
			return true;
		default:
			return false;
		}
	}

	private static bool IsDateTimeType(Type type)
	{
		if (type.IsArray)
		{
			return false;
		}
		if (Type.GetTypeCode(type) == TypeCode.DateTime)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Numeric by IsNumericType or exactly DateTime; field must be non-null.
	/// </summary>
	public static bool IsNumericOrDateField(ISchemaField field)
	{
		if (!IsNumericType(field.DataType))
		{
			return IsDateTimeType(field.DataType);
		}
		return true;
	}

	public static string GetAggregate(ISchemaField field)
	{
		return GetAggregate(field, countDataRows: false);
	}

	/// <summary>
	/// Sum is chosen for numeric fields and also whenever the type is unknown: null field, null
	/// DataType or object. Any other type gives First, or Count when countDataRows is set.
	/// </summary>
	private static string GetAggregate(ISchemaField field, bool countDataRows)
	{
		if (field == null || field.DataType == null || field.DataType == typeof(object) || IsNumericType(field.DataType))
		{
			return "Sum";
		}
		if (!countDataRows)
		{
			return "First";
		}
		return "Count";
	}

	/// <summary>
	/// Builds a "=" expression for the first node of a dragged dataset field, plus a human-readable
	/// label. Example: numeric field UnitPrice from dataset Orders dropped on a textbox in a report
	/// with two datasets gives "=Sum(&lt;field expression&gt;, "Orders")" and label "Unit Price".
	/// Out values stay empty when the navigator holds no dataset with a schema-field node.
	/// </summary>
	public static ExpressionInfo GetFieldValue(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem, DataObjectNavigator dataNavigator, bool aggregate, bool countDataRows, out ExpressionInfo expressionLabel, out string dataSetName, out string dataElementName)
	{
		dataSetName = string.Empty;
		expressionLabel = ExpressionInfo.FromString(string.Empty);
		dataElementName = string.Empty;
		if (reportItem == null || dataNavigator == null || !(dataNavigator.GetObject() is GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet) || dataNavigator.Nodes.Count == 0 || !(dataNavigator.Nodes[0].GetObject() is ISchemaField schemaField))
		{
			return ExpressionInfo.FromString(string.Empty);
		}
		bool scopeToDataSet = false;
		GrapeCity.ActiveReports.PageReportModel.DataRegion dataRegion = reportItem as GrapeCity.ActiveReports.PageReportModel.DataRegion;
		// A data region aggregates only when it is already bound to a different dataset, compared
		// case-insensitively in the current culture; then the aggregate is scoped to the dragged
		// dataset by name.
		if (dataRegion != null)
		{
			if (!string.IsNullOrEmpty(dataRegion.DataSetName) && string.Compare(dataRegion.DataSetName, dataSet.Name, ignoreCase: true, CultureInfo.CurrentCulture) != 0)
			{
				aggregate = true;
				scopeToDataSet = true;
			}
		}
		else
		{
			// Items outside a data region always aggregate; they add the dataset scope when the
			// report has several datasets or its only one is not the dragged dataset.
			if (reportItem.Site != null)
			{
				IDesignerHost designerHost = reportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designerHost != null && designerHost.RootComponent is PageReport pageReport && pageReport.Report != null && (pageReport.Report.DataSets.Count > 1 || string.Compare(pageReport.Report.DataSets[0].Name, dataSet.Name, ignoreCase: true, CultureInfo.CurrentCulture) != 0))
				{
					scopeToDataSet = true;
				}
			}
			aggregate = true;
		}
		dataSetName = dataSet.Name;
		dataElementName = schemaField.Name;
		// Inserts a space before each capital that follows a non-capital, so "UnitPrice" becomes
		// "Unit Price" while "ID" is unchanged.
		string label = Regex.Replace(dataElementName, "([^A-Z])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();
		expressionLabel = ExpressionInfo.FromString(label);
		StringBuilder stringBuilder = new StringBuilder("=");
		string aggregateName = (aggregate ? GetAggregate(schemaField, countDataRows) : string.Empty);
		if (aggregate && string.IsNullOrEmpty(aggregateName))
		{
			aggregateName = "First";
		}
		if (aggregate)
		{
			stringBuilder.Append(aggregateName).Append("(");
		}
		stringBuilder.Append(GenerateFieldValueExpression(schemaField.Name));
		if (aggregate)
		{
			if (scopeToDataSet)
			{
				// Closes the aggregate with the dataset name as a quoted scope argument instead of
				// a bare parenthesis.
				stringBuilder.Append(", \"").Append(dataSet.Name).Append("\")");
			}
			else
			{
				stringBuilder.Append(")");
			}
		}
		return ExpressionInfo.FromString(stringBuilder.ToString());
	}

	/// <summary>
	/// Returns just the aggregate name GetAggregate would use for the dragged field, or empty when
	/// the navigator does not hold a dataset with a schema-field node.
	/// </summary>
	public static string GetFieldAggregate(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem, DataObjectNavigator dataNavigator, bool countDataRows)
	{
		if (reportItem == null || !(dataNavigator?.GetObject() is GrapeCity.ActiveReports.PageReportModel.IDataSet) || dataNavigator.Nodes.Count == 0 || !(dataNavigator.Nodes[0].GetObject() is ISchemaField schemaField))
		{
			return string.Empty;
		}
		string aggregateName = GetAggregate(schemaField, countDataRows);
		if (string.IsNullOrEmpty(aggregateName))
		{
			aggregateName = "First";
		}
		return aggregateName;
	}

	/// <summary>
	/// Same expression building as GetFieldValue, without the label, for custom report items: only
	/// a custom item flagged as a data region checks its CustomData.DataSetName; every other item
	/// is treated like a free-standing item and always aggregates.
	/// </summary>
	public static ExpressionInfo GetFieldValueForCustomReportItem(GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem, DataObjectNavigator dataNavigator, bool aggregate, bool countDataRows, out string dataSetName, out string dataElementName)
	{
		dataSetName = string.Empty;
		dataElementName = string.Empty;
		if (reportItem == null || dataNavigator == null || !(dataNavigator.GetObject() is GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet) || dataNavigator.Nodes.Count == 0 || !(dataNavigator.Nodes[0].GetObject() is ISchemaField schemaField))
		{
			return ExpressionInfo.FromString(string.Empty);
		}
		bool scopeToDataSet = false;
		GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem = reportItem as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
		if (customReportItem != null && customReportItem.IsDataRegion)
		{
			if (!string.IsNullOrEmpty(customReportItem.CustomData.DataSetName) && string.Compare(customReportItem.CustomData.DataSetName, dataSet.Name, ignoreCase: true, CultureInfo.CurrentCulture) != 0)
			{
				aggregate = true;
				scopeToDataSet = true;
			}
		}
		else
		{
			if (reportItem.Site != null)
			{
				IDesignerHost designerHost = reportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designerHost != null && designerHost.RootComponent is PageReport pageReport && pageReport.Report != null && (pageReport.Report.DataSets.Count > 1 || string.Compare(pageReport.Report.DataSets[0].Name, dataSet.Name, ignoreCase: true, CultureInfo.CurrentCulture) != 0))
				{
					scopeToDataSet = true;
				}
			}
			aggregate = true;
		}
		dataSetName = dataSet.Name;
		dataElementName = schemaField.Name;
		StringBuilder stringBuilder = new StringBuilder("=");
		string aggregateName = (aggregate ? GetAggregate(schemaField, countDataRows) : string.Empty);
		if (aggregate && string.IsNullOrEmpty(aggregateName))
		{
			aggregateName = "First";
		}
		if (aggregate)
		{
			stringBuilder.Append(aggregateName).Append("(");
		}
		stringBuilder.Append(GenerateFieldValueExpression(schemaField.Name));
		if (aggregate)
		{
			if (scopeToDataSet)
			{
				stringBuilder.Append(", \"").Append(dataSet.Name).Append("\")");
			}
			else
			{
				stringBuilder.Append(")");
			}
		}
		return ExpressionInfo.FromString(stringBuilder.ToString());
	}

	/// <summary>
	/// Binds a dropped data node to an item whose designer implements IFieldSelectorDesigner and
	/// returns whether anything was applied. Handles report parameters, expressions from the report
	/// node, embedded or theme images, and dataset fields, in that order of checks.
	/// </summary>
	public static bool AdjustDataBinding(ReportItemDesigner component, DataObjectNavigator dataNavigator)
	{
		if (component == null || component.ReportItem == null || component.ReportItem.Parent == null || dataNavigator == null)
		{
			return false;
		}
		if (!(component is IFieldSelectorDesigner))
		{
			return false;
		}
		GrapeCity.ActiveReports.PageReportModel.DataRegion parentDataRegion = GetParentDataRegion(component.ReportItem);
		string dataSetName = string.Empty;
		string dataElementName = string.Empty;
		object source = dataNavigator.GetObject();
		ExpressionInfo value;
		// Default image source; the field branch below replaces it, and the parameter and report
		// branches keep it.
		GrapeCity.ActiveReports.PageReportModel.ImageSource imageSource = GrapeCity.ActiveReports.PageReportModel.ImageSource.Database;
		if (source is GrapeCity.ActiveReports.PageReportModel.ReportParameterCollection)
		{
			GrapeCity.ActiveReports.PageReportModel.ReportParameter reportParameter = dataNavigator.Nodes[0].GetObject() as GrapeCity.ActiveReports.PageReportModel.ReportParameter;
			if (reportParameter == null)
			{
				return false;
			}
			// Parameters become a plain "=" expression with no aggregate or dataset scope.
			value = ExpressionInfo.FromString(string.Format(CultureInfo.InvariantCulture, "={0}", GenerateParameterValueExpression(reportParameter.Name)));
		}
		else if (source is GrapeCity.ActiveReports.PageReportModel.Report)
		{
			if (!(dataNavigator.Nodes[0].GetObject() is ExpressionInfo expressionInfo))
			{
				return false;
			}
			value = expressionInfo;
		}
		else
		{
			if (source is GrapeCity.ActiveReports.PageReportModel.EmbeddedImageCollection)
			{
				object node = dataNavigator.Nodes[0].GetObject();
				if (node == null)
				{
					return false;
				}
				if (node is GrapeCity.ActiveReports.PageReportModel.EmbeddedImage)
				{
					imageSource = GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded;
					ExpressionInfo mimeType = ExpressionInfo.FromString((node as GrapeCity.ActiveReports.PageReportModel.EmbeddedImage).MIMEType);
					ExpressionInfo imageName = ExpressionInfo.FromString((node as GrapeCity.ActiveReports.PageReportModel.EmbeddedImage).Name);
					// Property changes are grouped between StartTransaction and EndTransaction;
					// finally guarantees EndTransaction runs even if a setter throws.
					component.StartTransaction();
					try
					{
						component.SetShadowProperty("Source", imageSource);
						component.SetShadowProperty("MIMEType", mimeType);
						component.SetShadowProperty("Value", imageName);
						component.SetShadowProperty("Sizing", GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize);
					}
					finally
					{
						component.EndTransaction();
					}
					return true;
				}
				if (!(node is GrapeCity.ActiveReports.Rdl.Themes.Image image))
				{
					return false;
				}
				imageSource = GrapeCity.ActiveReports.PageReportModel.ImageSource.Database;
				ExpressionInfo themeMimeType = ExpressionInfo.FromString(image.MIMEType);
				// Theme images are referenced by expression and read through ImageData, so the
				// source is Database rather than Embedded.
				ExpressionInfo themeImageValue = ExpressionInfo.FromString($"={GenerateThemeImageExpression(image.Name)}.ImageData");
				component.StartTransaction();
				try
				{
					component.SetShadowProperty("Source", imageSource);
					component.SetShadowProperty("MIMEType", themeMimeType);
					component.SetShadowProperty("Value", themeImageValue);
					component.SetShadowProperty("Sizing", GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize);
				}
				finally
				{
					component.EndTransaction();
				}
				return true;
			}
			// The parent data region, when present, decides aggregation: a field from the region's
			// own dataset stays a plain field reference, while a free item gets an aggregate.
			value = GetFieldValue(parentDataRegion ?? component.ReportItem, dataNavigator, aggregate: false, countDataRows: false, out var _, out dataSetName, out dataElementName);
			// A byte-array field or a node that is not a schema field keeps Database as the image
			// source; any other field type gives Embedded.
			if (!(dataNavigator.Nodes[0].GetObject() is ISchemaField schemaField) || (schemaField.DataType != null && schemaField.DataType.IsArray))
			{
				imageSource = GrapeCity.ActiveReports.PageReportModel.ImageSource.Database;
			}
			else
			{
				imageSource = GrapeCity.ActiveReports.PageReportModel.ImageSource.Embedded;
			}
		}
		component.StartTransaction();
		try
		{
			// An enclosing data region with no dataset yet is bound to the dragged field's dataset
			// through its own designer, so the new field expression resolves in that scope.
			if (parentDataRegion != null && string.IsNullOrEmpty(parentDataRegion.DataSetName) && dataSetName.Length > 0 && parentDataRegion.Site.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost && designerHost.GetDesigner(parentDataRegion) is ReportItemDesigner reportItemDesigner)
			{
				reportItemDesigner.SetShadowProperty("DataSetName", dataSetName);
			}
			if (component.ReportItem is GrapeCity.ActiveReports.PageReportModel.Image)
			{
				component.SetShadowProperty("Source", imageSource);
				// For Image items the MIME type is always set to image/bmp, whatever the field
				// holds.
				component.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
				component.SetShadowProperty("Value", value);
				component.SetShadowProperty("Sizing", GrapeCity.ActiveReports.PageReportModel.ImageSizing.AutoSize);
			}
			else
			{
				component.SetShadowProperty("Value", value);
				// DataElementName is written only when a field name was found, so parameter and
				// expression drops leave any existing value alone.
				if (!string.IsNullOrEmpty(dataElementName))
				{
					component.SetShadowProperty("DataElementName", dataElementName);
				}
			}
		}
		finally
		{
			component.EndTransaction();
		}
		return true;
	}

	/// <summary>
	/// True for report-data drags that carry exactly one EmbeddedImage node or whose first node is
	/// a dataset field typed exactly byte[].
	/// </summary>
	public static bool IsDataSuitableForImage(DataObjectNavigator dataNavigator)
	{
		if (dataNavigator == null)
		{
			return false;
		}
		if (dataNavigator.ObjectCategory != DataObjectNavigator.Category.ReportData)
		{
			return false;
		}
		if (dataNavigator.Nodes.Count == 1 && dataNavigator.Nodes[0].ObjectType == typeof(GrapeCity.ActiveReports.PageReportModel.EmbeddedImage))
		{
			return true;
		}
		if (!(dataNavigator.GetObject() is GrapeCity.ActiveReports.PageReportModel.IDataSet) || dataNavigator.Nodes.Count == 0 || !(dataNavigator.Nodes[0].GetObject() is ISchemaField schemaField))
		{
			return false;
		}
		return schemaField.DataType == typeof(byte[]);
	}

	/// <summary>
	/// Maps a component to a UI context GUID by type; the first matching test wins. Custom items
	/// are matched as banded list, then by Type name "formattedtext" or "barcode" compared
	/// case-insensitively in the invariant culture.
	/// </summary>
	public static Guid GetUserContextForComponent(object component, IDesignerHost host)
	{
		if (component == null || host == null)
		{
			return UIContexts.DefaultUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Report)
		{
			return UIContexts.ReportUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter)
		{
			return UIContexts.HeaderFooterUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Body)
		{
			return UIContexts.BodyUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.ReportSection)
		{
			return UIContexts.ReportSectionUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Container)
		{
			return UIContexts.RectangleUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Image)
		{
			return UIContexts.ImageUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Line)
		{
			return UIContexts.LineUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.List)
		{
			return UIContexts.ListUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.Subreport)
		{
			return UIContexts.SubreportUIContext;
		}
		if (component is GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem)
		{
			if (IsBandedList(customReportItem))
			{
				return UIContexts.BandedListUIContext;
			}
			if (string.Compare(customReportItem.Type, "formattedtext", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
			{
				return UIContexts.FormattedTextUIContext;
			}
			if (string.Compare(customReportItem.Type, "barcode", ignoreCase: true, CultureInfo.InvariantCulture) == 0)
			{
				return UIContexts.BarcodeUIContext;
			}
		}
		Guid result = UIContexts.DefaultUIContext;
		GrapeCity.ActiveReports.PageReportModel.ReportItem item = component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
		// Child objects that are not report items themselves use their parent item's designer.
		if (item == null && component is IReportItemChild reportItemChild)
		{
			item = reportItemChild.Parent;
		}
		// Anything not matched above takes the context of its designer's ControlGlyph, or the
		// default when there is no ReportComponentDesigner.
		if (item != null && host.GetDesigner(item) is ReportComponentDesigner reportComponentDesigner)
		{
			return reportComponentDesigner.ControlGlyph.UIContext;
		}
		return result;
	}

	/// <summary>
	/// Looks for a service in three places, stopping at the first non-null: the context itself, the
	/// context's Container when it is an IDesignerHost, then the Site of the edited instance. A
	/// null context throws.
	/// </summary>
	internal static object GetServiceFromTypeDescriptorContext(Type serviceType, ITypeDescriptorContext context)
	{
		object obj = context.GetService(serviceType);
		if (obj == null && context.Container is IDesignerHost designerHost)
		{
			obj = designerHost.GetService(serviceType);
		}
		if (obj == null && context.Instance is IComponent component && component.Site != null)
		{
			obj = component.Site.GetService(serviceType);
		}
		return obj;
	}

	/// <summary>
	/// Reads Parent from the context and Container from that parent by reflection, so the runtime
	/// types must expose both properties; if either is absent the call throws. Returns null when
	/// Container is not an IDesignerHost.
	/// </summary>
	internal static IDesignerHost GetDesignerHostFromContextParent(ITypeDescriptorContext context)
	{
		object value = context.GetType().GetProperty("Parent").GetValue(context, null);
		return value.GetType().GetProperty("Container").GetValue(value, null) as IDesignerHost;
	}

	/// <summary>
	/// Chooses the glyph that receives a drop. Charts keep the drop only when the data carries a
	/// DataObjectNavigator; TOC and composite designers always keep it. Other items pass it to
	/// their parent: the enclosing band of a banded list, the active page of a fixed page, or the
	/// parent's own glyph.
	/// </summary>
	public static Glyph GetDragTargetGlyph(Glyph glyph, DragEventArgs e)
	{
		if (glyph == null)
		{
			return null;
		}
		Control componentDesigner = glyph.ComponentDesigner;
		if (e != null && e.Data != null && e.Data.GetData(typeof(DataObjectNavigator)) != null && componentDesigner is ChartDesigner)
		{
			return glyph;
		}
		if (e != null && e.Data != null && e.Data.GetData(typeof(DataObjectNavigator)) != null && componentDesigner is DvChartDesigner)
		{
			return glyph;
		}
		if (componentDesigner is TocDesigner)
		{
			return glyph;
		}
		if (componentDesigner is IReportItemCompositeDesigner)
		{
			return glyph;
		}
		ReportComponentDesigner reportComponentDesigner = componentDesigner as ReportComponentDesigner;
		if (reportComponentDesigner == null)
		{
			// Glyphs without a ReportComponentDesigner, or without a parent designer, stay the
			// target themselves.
			return glyph;
		}
		ReportComponentDesigner parent = reportComponentDesigner.Parent;
		if (parent == null)
		{
			return glyph;
		}
		if (parent is BandedListDesigner bandedListDesigner)
		{
			return bandedListDesigner.GetParentBandGlyph(glyph);
		}
		if (parent is FixedPageDesigner fixedPageDesigner)
		{
			return fixedPageDesigner.ActivePageGlyph;
		}
		return parent.ControlGlyph;
	}

	/// <summary>
	/// Without drag data the chart tests fail, so a chart's drop is redirected to its container.
	/// </summary>
	public static Glyph GetDragTargetGlyph(Glyph glyph)
	{
		return GetDragTargetGlyph(glyph, null);
	}

	/// <summary>
	/// Same container mapping as the tail of GetDragTargetGlyph, applied to a given designer; null
	/// glyph or designer returns the glyph unchanged.
	/// </summary>
	public static Glyph GetContainerGlyph(Glyph glyph, ReportComponentDesigner designer)
	{
		if (glyph == null || designer == null)
		{
			return glyph;
		}
		if (designer is BandedListDesigner bandedListDesigner)
		{
			return bandedListDesigner.GetParentBandGlyph(glyph);
		}
		if (designer is FixedPageDesigner fixedPageDesigner)
		{
			return fixedPageDesigner.ActivePageGlyph;
		}
		return designer.ControlGlyph;
	}
}
