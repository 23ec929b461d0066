/*
 * Helper routines for the report designer. They map toolbox item names to localized display names,
 * build unique input-field and data-element names, and rewrite a renamed grouping inside
 * expressions by walking nested report items. They also check whether a name is taken, deserialize
 * report components, turn paths relative or absolute against the report file, draw background
 * images in twips and evaluate expressions into typed values. GetNewFieldName relies on
 * ExistsFieldName, GetAbsolutePath relies on GetReportPath, and FillBackgroundThroughRectangle
 * relies on Scale. EnsureSize and EnsureLength both pass through ToDisplayLength, and
 * EvaluateIfConstant evaluates only constant expressions.
 */
using NameCreationHelper = GrapeCity.ActiveReports.Design.Win.Internal.NameCreationService2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerUtilities
	{
		/// <summary>
		/// Dispatches first on the name's length and then on one telling character, and returns the
		/// ToolboxResources text only after an exact, case-sensitive comparison with the full name.
		/// A null name, an unlisted length or a failed comparison falls through to null.
		/// </summary>
		internal static string GetLocalizedItemName(string name)
		{
			string result;
			if (name != null)
			{
				switch (name.Length)
				{
					// For length 10, the first character picks the candidate: 'B' for BandedList
					// and 'I' for InputField. Any other first character leaves the switch and the
					// method returns null.
					case 10:
						{
							char c = name[0];
							if (c != 'B')
							{
								if (c != 'I')
								{
									break;
								}
								if (!(name == "InputField"))
								{
									break;
								}
								result = ToolboxResources.InputField;
								return result;
							}
							else
							{
								if (!(name == "BandedList"))
									break;
								result = ToolboxResources.BandedList;
								return result;
							}
						}
					case 7: 
						switch (name[0])
						{
							case 'B':
								if (!(name == "Barcode"))
								{
									break;
								}
								result = ToolboxResources.Barcode;
								return result;
							case 'T':
								if (!(name == "TextBox"))
								{
									break;
								}
								result = ToolboxResources.TextBox;
								return result;
						}
						break;
					case 6: 
						switch (name[0])
						{
							case 'B':
								if (!(name == "Bullet"))
								{
									break;
								}
								result = ToolboxResources.Bullet;
								return result;
							case 'M':
								if (!(name == "Matrix"))
								{
									break;
								}
								result = ToolboxResources.Matrix;
								return result;
							case 'T':
								if (!(name == "Tablix"))
								{
									break;
								}
								result = ToolboxResources.Tablix;
								return result;
						}
						break;
					case 5: 
						switch (name[0])
						{
							case 'C':
								if (!(name == "Chart"))
								{
									break;
								}
								result = ToolboxResources.Chart;
								return result;
							case 'I':
								if (!(name == "Image"))
								{
									break;
								}
								result = ToolboxResources.Image;
								return result;
							case 'S':
								if (!(name == "Shape"))
								{
									break;
								}
								result = ToolboxResources.Shape;
								return result;
							case 'T':
								if (!(name == "Table"))
								{
									break;
								}
								result = ToolboxResources.Table;
								return result;
						}
						break;
					case 9: 
						{
							// For length 9 the second character decides, because "Sparkline" and
							// "Subreport" both start with 'S'.
							switch (name[1])
							{
								case 'o':
									if (!(name == "Container"))
									{
										break;
									}
									result = ToolboxResources.Container;
									return result;
								case 'p':
									if (!(name == "Sparkline"))
									{
										break;
									}
									result = ToolboxResources.Sparkline;
									return result;
								case 'u':
									if (!(name == "Subreport"))
									{
										break;
									}
									result = ToolboxResources.Subreport;
									return result;
							}
							break;
						}
					case 13:
						{
							char c = name[0];
							if (c != 'F')
							{
								if (c != 'R')
								{
									break;
								}
								if (!(name == "ReportSection"))
								{
									break;
								}
								result = ToolboxResources.ReportSection;
								return result;
							}
							else
							{

								if (!(name == "FormattedText"))
									break;
								result = ToolboxResources.FormattedText;
								return result;
							}
						}
					case 4: 
						{
							// For length 4 the third character decides, because "Line" and "List"
							// share "Li".
							char c = name[2];
							if (c != 'n')
							{
								if (c != 's')
								{
									break;
								}
								if (!(name == "List"))
								{
									break;
								}
								result = ToolboxResources.List;
								return result;
							}
							else
							{
								if (!(name == "Line"))
									break;
								result = ToolboxResources.Line;
								return result;
							}
						}
					case 12: 
						if (!(name == "ChartClassic"))
						{
							break;
						}
						result = ToolboxResources.ChartClassic;
						return result;
					case 8: 
						if (name == "CheckBox")
						{
							result = ToolboxResources.CheckBox;
							return result;
						}
						break;
					case 18: 
						if (name == "ContentPlaceHolder")
						{
							result = ToolboxResources.ContentPlaceHolder;
							return result;
						}
						break;
					case 16: 
						if (name == "DashboardSection")
						{
							result = ToolboxResources.DashboardSection;
							return result;
						}
						break;
					case 3: 
						if (name == "Map")
						{
							result = ToolboxResources.Map;
							return result;
						}
						break;
					case 19: 
						if (name == "OverflowPlaceHolder")
						{
							result = ToolboxResources.OverflowPlaceHolder;
							return result;
						}
						break;
					case 15: 
						if (name == "TableOfContents")
						{
							result = ToolboxResources.TableOfContents;
							return result;
						}
						break;
				}
			}
			// Reached for every unmatched input. Since the comparisons are case-sensitive,
			// "textbox" ends here and returns null.
			result = null;
			return result;
		}

	 	/// <summary>
	 	/// Starts from fieldName and keeps bumping its numeric suffix until no existing InputField
	 	/// item uses the name. For example, with "Field" and "Field1" taken, the result is
	 	/// "Field2".
	 	/// </summary>
	 	private static string GetNewFieldName(IDesignerHost designerHost, string fieldName)
		{
			// Trailing digits are parsed and incremented, so "Field9" becomes "Field10". A name
			// without trailing digits gets "1" appended, so "Field" becomes "Field1".
			string Increment(string value)
			{
				var match = new Regex(@"\d+$").Match(value);
				if (match.Success)
				{
					var number = int.Parse(match.Value);
					var text = value.Substring(0, value.Length - match.Value.Length);

					return text + ++number;
				}

				return value + "1";
			}

			// An item counts as an InputField when the last dot segment of the part of Type before
			// the first comma is "InputField". For example, "A.B.InputField, Asm" qualifies.
			var all = designerHost.Container.Components.OfType<CustomReportItem>().Where(c => !string.IsNullOrEmpty(c.Type) && c.Type.Split(',')[0].Trim().Split('.').Last() == "InputField").ToList();
			var newFieldName = fieldName;
			while (ExistsFieldName(all, newFieldName))
			{
				newFieldName = Increment(newFieldName);
			}
			return newFieldName;
		}

		/// <summary>
		/// Items with an empty FieldName never collide. The comparison ignores case under the
		/// current culture, so "FIELD1" blocks "Field1".
		/// </summary>
		private static bool ExistsFieldName(List<CustomReportItem> components, string newFieldName) => components.Any(item =>
		{
			var existFieldName = item.GetCustomPropertyAsString("FieldName");
			return !string.IsNullOrEmpty(existFieldName) && string.Equals(existFieldName, newFieldName, StringComparison.CurrentCultureIgnoreCase);
		});

		/// <summary>
		/// Acts only on top-level items: nested ones, a null item or a container without Components
		/// leave the name unchanged. If the item's DataElementName already appears among the
		/// container's report items, PersistenceFilter generates a replacement from the set of
		/// names in use.
		/// </summary>
		private static void SetUniqueDataElementName(ReportItem item, IContainer container)
		{
			if (item == null || container.Components == null)
			{
				return;
			}
			if (item.Parent != null)
			{
				return;
			}
			HashSet<string> dataElementNames = new HashSet<string>(from it in container.Components.OfType<ReportItem>() select it.DataElementName);
			if (dataElementNames.Contains(item.DataElementName))
			{
				item.DataElementName = PersistenceFilter.CreateDataElementName(dataElementNames, item);
			}
		}

		/// <summary>
		/// Rewrites every grouping Parent expression and value expression under reportItem. Each
		/// identifier is passed through string.Replace, which swaps every occurrence of oldName
		/// inside it, not only whole identifiers. The type checks are separate ifs, so an item that
		/// matches several types is handled by each matching block. Contained items are handled by
		/// recursion.
		/// </summary>
		private static void ChangeGroupingNameInExpressions(ReportItem reportItem,
			string oldName, string newName)
		{
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.Chart)
			{
				foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Chart).CategoryGroupings)
				{
					// Chart category and series groupings hold their parent reference in
					// Grouping.Parent. Data values are rewritten as well, because their
					// expressions can name the grouping as a scope.
					item.DynamicCategories.Grouping.Parent = item.DynamicCategories.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
				}
				foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Chart).SeriesGroupings)
				{
					item.DynamicSeries.Grouping.Parent = item.DynamicSeries.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
				}
				foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Chart).ChartData)
				{
					foreach (var item1 in item.DataPoints)
					{
						foreach (var item2 in item1.DataValues)
						{
							item2.Value = item2.Value.ReplaceIdentifier(s => s.Replace(oldName, newName));
						}
					}
				}
			}
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.Table)
			{
				// Table groups and detail cells are visited only when Details is present. A table
				// without Details is left untouched.
				if ((reportItem as GrapeCity.ActiveReports.PageReportModel.Table).Details != null)
				{
					(reportItem as GrapeCity.ActiveReports.PageReportModel.Table).Details.Grouping.Parent = (reportItem as GrapeCity.ActiveReports.PageReportModel.Table).Details.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
					foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Table).TableGroups)
					{
						item.Grouping.Parent = item.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
					}
					foreach (var row in (reportItem as GrapeCity.ActiveReports.PageReportModel.Table).Details.TableRows)
					{
						foreach (var cell in row.TableCells)
						{
							foreach (ReportItem item in cell.ReportItems)
							{
								ChangeGroupingNameInExpressions(item, oldName, newName);
							}
						}
					}
				}
			}
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.Matrix)
			{
				foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Matrix).ColumnGroupings)
				{
					item.DynamicColumns.Grouping.Parent = item.DynamicColumns.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
				}
				foreach (var item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Matrix).RowGroupings)
				{
					item.DynamicRows.Grouping.Parent = item.DynamicRows.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
				}
				// Matrix cells are reached through ReportItemsInScope, and each item is recursed
				// into so nested regions are renamed too.
				foreach (ReportItem item in (reportItem as GrapeCity.ActiveReports.PageReportModel.Matrix).ReportItemsInScope)
				{
					ChangeGroupingNameInExpressions(item, oldName, newName);
				}
			}
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.CustomReportItem)
			{
				// Only the DataGrouping entries among ChildScopes are processed. Each group's
				// Parent is rewritten and then its own report items are visited.
				foreach (var group in (reportItem as GrapeCity.ActiveReports.PageReportModel.IScopeDefinition).ChildScopes.Cast<object>().Where(c => c is GrapeCity.ActiveReports.PageReportModel.DataGrouping).Cast<GrapeCity.ActiveReports.PageReportModel.DataGrouping>())
				{
					group.Grouping.Parent = group.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
					foreach (ReportItem item in group.ReportItems)
					{
						ChangeGroupingNameInExpressions(item, oldName, newName);
					}
				}
				foreach (ReportItem item in (reportItem as GrapeCity.ActiveReports.PageReportModel.IScopeDefinition).ReportItemsInScope)
				{
					ChangeGroupingNameInExpressions(item, oldName, newName);
				}
			}
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.Tablix)
			{
				foreach (var group in (reportItem as GrapeCity.ActiveReports.PageReportModel.Tablix).ChildScopes.Cast<object>().Where(c => c is GrapeCity.ActiveReports.PageReportModel.DataGrouping).Cast<GrapeCity.ActiveReports.PageReportModel.DataGrouping>())
				{
					group.Grouping.Parent = group.Grouping.Parent.ReplaceIdentifier(s => s.Replace(oldName, newName));
					foreach (ReportItem item in group.ReportItems)
					{
						ChangeGroupingNameInExpressions(item, oldName, newName);
					}
				}
				// Tablix items in scope are taken through the DataRegion view of the same object.
				foreach (ReportItem item in (reportItem as GrapeCity.ActiveReports.PageReportModel.DataRegion).ReportItemsInScope)
				{
					ChangeGroupingNameInExpressions(item, oldName, newName);
				}
			}
			// A TextBox is a leaf: only its Value expression is rewritten.
			if (reportItem is GrapeCity.ActiveReports.PageReportModel.TextBox)
			{
				(reportItem as GrapeCity.ActiveReports.PageReportModel.TextBox).Value = (reportItem as GrapeCity.ActiveReports.PageReportModel.TextBox).Value.ReplaceIdentifier(s => s.Replace(oldName, newName));
			}
		}

		/// <summary>
		/// Does nothing when the names are equal under a case-sensitive invariant comparison. It
		/// also does nothing when the component's designer is not a ReportComponentDesigner or has
		/// no report. Otherwise CopyLocalizedValues copies localized values from the old item name
		/// to the new one.
		/// </summary>
		private static void CopyItemResources(IDesignerHost designerHost, IComponent component, string oldItemName, string newItemName)
		{
			if (String.Equals(oldItemName, newItemName, StringComparison.InvariantCulture))
			{
				return;
			}

			var reportDesigner = designerHost.GetDesigner(component) as ReportComponentDesigner;
			if (reportDesigner != null)
			{
				var report = reportDesigner.ReportDesigner.Report;
				if (report != null)
				{
					CopyLocalizedValues(report, oldItemName, newItemName);
				}
			}
		}

		/// <summary>
		/// With the designer's own name service, the instance check runs and can take the component
		/// into account. Any other service falls back to the static container check, which ignores
		/// the component.
		/// </summary>
		internal static bool NameExists(INameCreationService nameCreationService, IContainer container, string name, IComponent component)
		{
			return nameCreationService is NameCreationHelper
				? (nameCreationService as NameCreationHelper).CheckNameExists(container, name, component)
				: NameCreationHelper.NameExists(container, name);
		}

		internal static bool NameExists(IEnumerable groupingCollection, string name, IComponent component)
		{
			return NameCreationHelper.CheckNameExists(groupingCollection, name, component);
		}

		internal static bool NameExists(IEnumerable groupingCollection, string name)
		{
			// Passes a null component, so no item is excluded from the comparison.
			return NameCreationHelper.CheckNameExists(groupingCollection, name, null);
		}

		/// <summary>
		/// Siting follows deserialization, so the component joins the host only after it is fully
		/// built.
		/// </summary>
		public static IReportComponent DeserializeReportComponent(IDesignerHost host, IComponentSerializationService serializer, Stream fromStream, PropertyDescriptor ownerPropertyDescriptor)
		{
			var reportComponent = DeserializeReportComponentWithoutSiting(host, serializer, fromStream, ownerPropertyDescriptor);
			SiteReportComponent(host, reportComponent);
			return reportComponent;
		}

		/// <summary>
		/// Throws ArgumentNullException for a null host, serializer or stream. Returns null when
		/// the deserialized object is not an IReportComponent.
		/// </summary>
		internal static IReportComponent DeserializeReportComponentWithoutSiting(IDesignerHost host, IComponentSerializationService serializer, Stream fromStream, PropertyDescriptor ownerPropertyDescriptor)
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
			var reportItem = serializer.Deserialize(fromStream) as IReportComponent;
			if (reportItem == null)
			{
				return null;
			}
			return reportItem;
		}

		/// <summary>
		/// Treats relativeTo as a directory and builds the path that reaches path from it. For
		/// example, path "C:\a\b\f.txt" with relativeTo "C:\a\c\" gives "..\b\f.txt".
		/// </summary>
		internal static string GetPathRelativeTo(string path, string relativeTo)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (path.Length == 0)
			{
				throw new ArgumentException("Empty argument", "path");
			}
			if (relativeTo == null)
			{
				throw new ArgumentNullException("relativeTo");
			}
			if (relativeTo.Length == 0)
			{
				throw new ArgumentException("Empty argument", "relativeTo");
			}
			// Roots are compared ordinally and case-sensitively, so "C:\" and "c:\" count as
			// different and path is returned unchanged.
			if (!String.Equals(Path.GetPathRoot(path), Path.GetPathRoot(relativeTo)))
			{
				return path;
			}
			var length = Math.Min(path.Length, relativeTo.Length);
			// prefixEnd ends up at the last separator inside the common prefix. In the example
			// above it is 4, the '\' after "a", and the loop stops at index 5 where 'b' differs
			// from 'c'.
			var prefixEnd = -1;
			for (var i = 0; i < length; i++)
			{
				if (path[i] != relativeTo[i])
				{
					break;
				}
				if (IsDirectorySeparatorChar(path[i]))
				{
					prefixEnd = i;
				}
				else if (length - 1 == i)
				{
					prefixEnd = i + 1;
				}
			}
			// Counts one level for each separator after the prefix and one for relativeTo's last
			// character. In the example, only index 6 ('\', also the last character) counts,
			// giving 1, and "C:\a\c" without the trailing separator also gives 1.
			var levelsUp = 0;
			for (var j = prefixEnd + 1; j < relativeTo.Length; j++)
			{
				if (IsDirectorySeparatorChar(relativeTo[j]) || j == relativeTo.Length - 1)
				{
					if (j > prefixEnd)
					{
						levelsUp++;
					}
				}
			}
			var stringBuilder = new StringBuilder();
			for (var k = 0; k < levelsUp; k++)
			{
                stringBuilder.Append("..").Append(Path.DirectorySeparatorChar);
			}
			// Appends whatever of path follows the shared prefix; the Substring start is prefixEnd + 1.
			if (prefixEnd < path.Length)
			{
				// When prefixEnd equals path.Length the guard above skips this, so "C:\a\b"
				// relative to "C:\a\b\c" yields just "..\".
				stringBuilder.Append(path.Substring(prefixEnd + 1));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Rooted paths are returned as given. For example, "img\logo.png" with the report at
		/// "C:\r\a.rdlx" becomes "C:\r\img\logo.png", and with no known report path the input comes
		/// back unchanged.
		/// </summary>
		internal static string GetAbsolutePath(IServiceProvider serviceProvider, string relativePath)
		{
			if (Path.IsPathRooted(relativePath))
				return relativePath;

			var path = GetReportPath(serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
			if (string.IsNullOrEmpty(path))
				return relativePath;

			return Path.Combine(Path.GetDirectoryName(path), relativePath);
		}

		/// <summary>
		/// Tries the page report first and then the section report. A section report gives its
		/// ResourceLocator base URI as a local path, and otherwise the ReportDesigner's DocData
		/// path is used. Returns null for a null host or when nothing is found.
		/// </summary>
		internal static string GetReportPath(IDesignerHost designerHost)
		{
			IComponent source = (designerHost != null) ? GetReportFromServiceProvider(designerHost) : null;
			if (source == null) source = (designerHost != null) ? GetSectionReportFromServiceProvider(designerHost) : null;
			if (source is GrapeCity.ActiveReports.SectionReport)
				return (source as GrapeCity.ActiveReports.SectionReport).ResourceLocator.BaseUri.LocalPath;

			var reportDesigner = source != null ? designerHost.GetDesigner(source) as ReportDesigner : null;
			var docData = reportDesigner != null ? reportDesigner.DocData : null;
			return docData?.Path;
		}

		/// <summary>
		/// Accepts both the primary and the alternate separator, so '\' and '/' both split
		/// segments.
		/// </summary>
		private static bool IsDirectorySeparatorChar(char character)
		{
			return (character == Path.DirectorySeparatorChar || character == Path.AltDirectorySeparatorChar);
		}

		/// <summary>
		/// Nothing is drawn when graphics or image is null. Both rectangles go from pixels to twips
		/// at 1440 per inch, with the factor truncated to an integer: 96 DPI gives 15 and 200 DPI
		/// gives 7. The image is then drawn into the transparent rectangle, with its offset from
		/// the background origin passed as the second rectangle.
		/// </summary>
		public static void FillBackgroundThroughRectangle(this System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Drawing.ITextMetricsProvider metricsProvider, DesignImage image, System.Drawing.Rectangle backgroundBounds, System.Drawing.Rectangle transparentRectangle)
		{
			if (graphics == null)
			{
				return;
			}

			if (image == null)
			{
				return;
			}

			var xScale = (int)(1440f / graphics.DpiX);
			var yScale = (int)(1440f / graphics.DpiY);

			transparentRectangle = transparentRectangle.Scale(xScale, yScale);
			backgroundBounds = backgroundBounds.Scale(xScale, yScale);

			image.Draw(graphics, metricsProvider,
				transparentRectangle,
				new System.Drawing.Rectangle(transparentRectangle.X - backgroundBounds.X, transparentRectangle.Y - backgroundBounds.Y, transparentRectangle.Width, transparentRectangle.Height),
				null);
		}

		/// <summary>
		/// Rectangle is a struct, so the caller's value stays unchanged and the scaled copy is
		/// returned. All four fields are multiplied, so size scales along with position.
		/// </summary>
		public static System.Drawing.Rectangle Scale(this System.Drawing.Rectangle source, int xScale, int yScale)
		{
			source.X *= xScale;
			source.Y *= yScale;
			source.Width *= xScale;
			source.Height *= yScale;
			return source;
		}

		/// <summary>
		/// A null or empty name counts as custom. Otherwise the name is parsed case-insensitively
		/// as a PaperKind, and only PaperKind.Custom returns true. Names such as "A4", and names
		/// that do not parse, return false.
		/// </summary>
		public static bool IsCustomPaperSize(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return true;
			}

			PaperKind paperKind;
			if (Enum.TryParse(name, true, out paperKind))
			{
				if (paperKind == PaperKind.Custom)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The comparison is strict, so a zero length returns false.
		/// </summary>
		public static bool GreaterThenZero(this Length length)
		{
			return length > Length.Zero;
		}

		/// <summary>
		/// Both dimensions are re-expressed in their original units, rounded through
		/// ToDisplayLength.
		/// </summary>
		public static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize EnsureSize(this GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize size)
		{
			return new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(ToDisplayLength(size.Width), ToDisplayLength(size.Height));
		}

		/// <summary>
		/// Falls back to default(T), for example 0 for int or null for string, whenever evaluation
		/// gives nothing usable.
		/// </summary>
		public static T Evaluate<T>(IExpressionEvaluatorService evaluator, ExpressionInfo exp)
		{
			return evaluator.Evaluate(exp, default(T));
		}

		/// <summary>
		/// Returns defVal for a null evaluator, an empty expression, a null result or an undefined
		/// enum name. Enum results must match a defined member name exactly. Nullable targets
		/// convert to their underlying type. Other values go through Convert with the invariant
		/// culture, so 2.5 requested as int becomes 2 under round-half-to-even, and failed
		/// conversions throw from here.
		/// </summary>
		public static T Evaluate<T>(IExpressionEvaluatorService evaluator, ExpressionInfo exp, T defVal)
		{
			if (evaluator == null)
			{
				return defVal;
			}

			if (IsEmptyExpression(exp))
			{
				return defVal;
			}

			Type type = typeof(T);

			if (type.IsEnum)
			{
				string val = evaluator.Evaluate<string>(exp);
				if (val == null || !Enum.IsDefined(type, val))
				{
					return defVal;
				}
				return (T)Enum.Parse(type, val);
			}

			var result = evaluator.Evaluate(exp);
			if (result == null)
				return defVal;

			// Without unwrapping, Convert.ChangeType could not target int? directly; it converts
			// to int, which then boxes back into T.
			var originalType = Nullable.GetUnderlyingType(type);
			if (originalType != null)
			{
				type = originalType;
			}

			if (type == typeof(string))
			{
				return (T)(object)(Convert.ToString(result, CultureInfo.InvariantCulture));
			}

			return (T)Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Null or non-constant expressions return defVal without being evaluated, so this is safe
		/// to call while values still depend on data.
		/// </summary>
		public static T EvaluateIfConstant<T>(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, T defVal)
		{
			if (evaluator == null)
			{
				return defVal;
			}

			if (exp != null)
			{
				if (exp.IsConstant)
				{
					return evaluator.Evaluate<T>(exp, defVal);
				}
			}

			return defVal;
		}

		/// <summary>
		/// Same normalization as EnsureSize, applied to a single length.
		/// </summary>
		public static Length EnsureLength(Length length)
		{
			return ToDisplayLength(length);
		}

		/// <summary>
		/// Keeps the length's original unit and rounds it to four decimals, so 1.23456789in becomes
		/// "1.2346in". A unit outside the five handled cases falls through with number 0 and no
		/// unit suffix.
		/// </summary>
		private static Length ToDisplayLength(Length length)
		{
			var unit = string.Empty;
			float number = 0;
			switch (length.OriginalUnit)
			{
				case Length.Unit.Centimeters:
					unit = "cm";
					number = length.ToCentimeters();
					break;

				case Length.Unit.Inches:
					unit = "in";
					number = length.ToInches();
					break;

				case Length.Unit.Millimeters:
					unit = "mm";
					number = length.ToMillimeters();
					break;

				case Length.Unit.Picas:
					unit = "pc";
					number = length.ToPica();
					break;

				case Length.Unit.Points:
					unit = "pt";
					number = length.ToPoints();
					break;
			}
			number = (float)Math.Round(number, 4);
			// The invariant culture keeps '.' as the decimal separator whatever the current
			// culture.
			return new Length(string.Format(CultureInfo.InvariantCulture, "{0}{1}", number, unit));
		}
	}
}
