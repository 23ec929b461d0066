/*
 * Turns a rendered report's item tree into a tree of DataMember nodes (objects, collections and
 * fields) for data-oriented text export. GetData starts at the report's visible sections, and
 * GetReportItemData is the shared entry point every container, band, cell and header goes back
 * through. GetItemData picks a builder by the item's runtime type, and each builder returns to
 * GetReportItemsData for nested items. DataElementOutput decides each node's fate: NoOutput drops
 * it, Output wraps it in a named node, and ContentsOnly puts its children straight into the
 * parent. Most results are deferred LINQ or iterator sequences, so the tree is only walked when it
 * is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix;
using CustomDataMember = GrapeCity.ActiveReports.Extensibility.Rendering.DataMember;
using DataMember = GrapeCity.ActiveReports.Export.Text.Page.DataMember;
using IDataRenderer = GrapeCity.ActiveReports.Export.Text.Page.IDataRenderer;
using TargetDeviceKind = GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal static class DataMemberBuilder
	{
		private static DataMember GetBandedListData(IBandedList list)
		{
			// Wraps the header, footer and group or detail members in one object named after the
			// list's DataElementName.
			return DataMember.Object(list.DataElementName, GetBandedListMembers(list));
		}

		/// <summary>
		/// Header items come first, then footer items, then one collection. Groups win over
		/// details: when any group exists, Details is not read at all.
		/// </summary>
		private static IEnumerable<DataMember> GetBandedListMembers(IBandedList list)
		{
			if (list.Header != null)
			{
				foreach (DataMember member in GetReportItemsData(list.Header.ReportItems))
				{
					yield return member;
				}
			}
			if (list.Footer != null)
			{
				foreach (DataMember member in GetReportItemsData(list.Footer.ReportItems))
				{
					yield return member;
				}
			}
			if (list.Groups != null && list.Groups.Count > 0)
			{
				// The whole group collection takes its name from the first group's
				// DataCollectionName, and each group becomes an object through
				// GetBandedListGroupData.
				yield return DataMember.Collection(list.Groups[0].DataCollectionName, list.Groups.Select(GetBandedListGroupData));
			}
			else if (list.Details != null && list.Details.Count > 0)
			{
				// Each detail band becomes an object named "Detail" inside a collection named
				// "Details", whatever names the bands carry.
				yield return DataMember.Collection("Details", list.Details.Select(band => DataMember.Object("Detail", GetReportItemsData(band.ReportItems))));
			}
		}

		private static DataMember GetBandedListGroupData(IBandedListGroup group)
		{
			return DataMember.Object(group.DataElementName, GetBandedListGroupMembers(group));
		}

		/// <summary>
		/// Follows the same order as GetBandedListMembers, one level down: group header items,
		/// group footer items, then either a sub-group collection or a Details collection.
		/// </summary>
		private static IEnumerable<DataMember> GetBandedListGroupMembers(IBandedListGroup group)
		{
			if (group.GroupHeader != null)
			{
				foreach (DataMember member in GetReportItemsData(group.GroupHeader.ReportItems))
				{
					yield return member;
				}
			}
			if (group.GroupFooter != null)
			{
				foreach (DataMember member in GetReportItemsData(group.GroupFooter.ReportItems))
				{
					yield return member;
				}
			}
			if (group.SubGroups != null && group.SubGroups.Count > 0)
			{
				// Recurses through GetBandedListGroupData, so nested sub-groups build a tree as
				// deep as the group hierarchy, each level named by its first sub-group's
				// DataCollectionName.
				yield return DataMember.Collection(group.SubGroups[0].DataCollectionName, group.SubGroups.Select(GetBandedListGroupData));
			}
			else if (group.Details != null && group.Details.Count > 0)
			{
				yield return DataMember.Collection("Details", group.Details.Select(band => DataMember.Object("Detail", GetReportItemsData(band.ReportItems))));
			}
		}

		private static DataMember GetChartData(IChart chart)
		{
			// A chart flagged NoRows still yields its named object, with no children, so the
			// element stays present in the output.
			if (chart.NoRows)
			{
				return DataMember.Object((chart as IReportItem).DataElementName, Empty);
			}
			IEnumerable<DataMember> source = GetChartSeriesMembers(chart.SeriesMemberCollection, chart);
			string dataElementName = (chart as IReportItem).DataElementName;
			IEnumerable<DataMember> value;
			// Any() only pulls the first series member to test for emptiness; the full series tree
			// is enumerated again later, when the collection is consumed.
			if (!source.Any())
			{
				value = Empty;
			}
			else
			{
				// All series share one collection named after the first top-level series member's
				// DataCollectionName.
				value = new DataMember[]
				{
					DataMember.Collection(((IGroup)chart.SeriesMemberCollection[0]).DataCollectionName, source)
				};
			}
			return DataMember.Object(dataElementName, value);
		}

		private static IEnumerable<DataMember> GetChartSeriesMembers(IItemCollection<IChartMember> members, IChart chart)
		{
			// Series members ignore the index argument and always start at 0; the real series
			// index is found later for each leaf series.
			return GetChartMembers(0, members, chart, (index, seriesChart, member) => GetChartSeriesMemberData(seriesChart, member));
		}

		private static IEnumerable<DataMember> GetChartCategoryMembers(int seriesIndex, IEnumerable<IChartMember> members, IChart chart)
		{
			return GetChartMembers(seriesIndex, members, chart, GetChartMemberPoints);
		}

		/// <summary>
		/// Series with children recurse into them, so only leaf series reach the category and
		/// data-point lookup.
		/// </summary>
		private static IEnumerable<DataMember> GetChartSeriesMemberData(IChart chart, IChartMember member)
		{
			if (!CollectionExtensions.IsNullOrEmpty<IChartMember>(member.Children))
			{
				return GetChartSeriesMembers(member.Children, chart);
			}
			IEnumerable<DataMember> result;
			if (!((IGroup)member).Hidden)
			{
				// Finds the leaf's position in the flattened series list; this index, paired with
				// a category index, selects the cell in DataPointCollection.
				int seriesIndex = Array.IndexOf<IChartMember>(chart.PlainSeriesMembers, member);
				// Static categories are added directly to the series content, and dynamic ones are
				// grouped below.
				IEnumerable<DataMember> staticMembers = GetChartCategoryMembers(seriesIndex, chart.CategoryMemberCollection.Where(category => category.IsStatic), chart);
				IEnumerable<DataMember> dynamicMembers = GetChartCategoryMembers(seriesIndex, chart.CategoryMemberCollection.Where(category => !category.IsStatic), chart);
				IEnumerable<DataMember> list = staticMembers;
				if (dynamicMembers.Any<DataMember>())
				{
					// Dynamic categories go into one collection named after the first category
					// member's DataCollectionName, placed after all static category output.
					list = list.Concat(new DataMember[]
					{
						DataMember.Collection(((IGroup)chart.CategoryMemberCollection[0]).DataCollectionName, dynamicMembers)
					});
				}
				result = list;
			}
			else
			{
				// A hidden leaf series contributes nothing, although its parent members may still
				// produce wrapper objects.
				result = Enumerable.Empty<DataMember>();
			}
			return result;
		}

		/// <summary>
		/// Shared walker for series and category levels. Members whose DataElementOutput is
		/// NoOutput are skipped, and renderMember supplies each member's inner content.
		/// </summary>
		private static IEnumerable<DataMember> GetChartMembers(int index, IEnumerable<IChartMember> members, IChart chart, Func<int, IChart, IChartMember, IEnumerable<DataMember>> renderMember)
		{
			foreach (IChartMember member in members.Where(item => ((IGroup)item).DataElementOutput != DataElementOutput.NoOutput))
			{
				IEnumerable<DataMember> contents = renderMember(index, chart, member);
				IGroup group = (IGroup)member;
				object labelValue = group.LabelValue;
				string label = ((labelValue != null) ? labelValue.ToString() : null);
				// A member gets its own named object when it is dynamic, top-level, or carries a
				// non-empty label. Only a static child member without a label is flattened into
				// its parent.
				if (!member.IsStatic || member.Parent == null || !string.IsNullOrEmpty(label))
				{
					// When a label exists, a "Label" field holding the raw LabelValue comes before
					// the member's contents inside the object.
					yield return DataMember.Object(group.DataElementName, (string.IsNullOrEmpty(label) ? Enumerable.Empty<DataMember>() : new DataMember[]
					{
						DataMember.Field("Label", group.LabelValue)
					}).Concat(contents));
				}
				else
				{
					foreach (DataMember dataMember in contents)
					{
						yield return dataMember;
					}
				}
			}
		}

		private static IEnumerable<DataMember> GetChartMemberPoints(int seriesIndex, IChart chart, IChartMember member)
		{
			// Category members with children recurse, so data points are read only at leaf
			// categories.
			if (member.Children != null && member.Children.Count > 0)
			{
				foreach (DataMember dataMember in GetChartCategoryMembers(seriesIndex, member.Children, chart))
				{
					yield return dataMember;
				}
			}
			else if (!((IGroup)member).Hidden)
			{
				int categoryIndex = Array.IndexOf<IChartMember>(chart.PlainCategoryMembers, member);
				// A category not found in PlainCategoryMembers yields no values instead of
				// indexing the data-point grid with -1.
				if (categoryIndex >= 0)
				{
					IChartDataPoint dataPoint = chart.DataPointCollection[seriesIndex, categoryIndex];
					foreach (DataMember dataMember in GetDataPointValues(dataPoint))
					{
						yield return dataMember;
					}
				}
			}
		}

		private static IEnumerable<DataMember> GetDataPointValues(IChartDataPoint dataPoint)
		{
			if (dataPoint.DataElementOutput == DataElementOutput.NoOutput)
			{
				// A data point marked NoOutput yields nothing at all, including no empty wrapper.
				yield break;
			}
			object[] values = dataPoint.DataValues;
			for (int i = 0; i < values.Length; i++)
			{
				// Null values are skipped, but the suffix keeps the original array index. For
				// values [5, null, 7] the fields are DataValue0 = 5 and DataValue2 = 7.
				if (values[i] != null)
				{
					yield return DataMember.Field("DataValue" + i.ToString(), values[i]);
				}
			}
		}

		public static DataMember GetData(this IReport report, TargetDeviceKind target)
		{
			// Public entry point. The report becomes one root object whose children are the data
			// of its visible sections, filtered to items meant for the target device.
			return DataMember.Object(report.DataElementName, GetReportSectionsData(((ReportBase)report).VisibleReportSections, target));
		}

		private static IEnumerable<DataMember> GetReportSectionsData(IEnumerable<ReportSectionBase> sections, TargetDeviceKind target)
		{
			return sections.SelectMany(section => section.GetReportSectionData(target));
		}

		/// <summary>
		/// Output with an empty DataElementName produces nothing. ContentsOnly lets the body's
		/// items through without a section wrapper. Any other value produces nothing.
		/// </summary>
		public static IEnumerable<DataMember> GetReportSectionData(this ReportSectionBase section, TargetDeviceKind target)
		{
			if (section.DataElementOutput != DataElementOutput.Output)
			{
				if (section.DataElementOutput == DataElementOutput.ContentsOnly)
				{
					return GetBodyData(section.Body, target);
				}
			}
			else if (!string.IsNullOrEmpty(section.DataElementName))
			{
				return new DataMember[]
				{
					DataMember.Object(section.DataElementName, GetBodyData(section.Body, target))
				};
			}
			return Enumerable.Empty<DataMember>();
		}

		private static IEnumerable<DataMember> GetBodyData(IBody body, TargetDeviceKind target)
		{
			// TargetDeviceKind is used as a bit mask: an item passes when it shares at least one
			// flag with the target.
			return GetReportItemsData(from item in (body as IReportItemContainer).ReportItems
			where (item.TargetDevice & target) != 0
			select item);
		}

		private static IEnumerable<DataMember> GetReportItemsData(IEnumerable<IReportItem> items)
		{
			// Items are ordered top to bottom by their Top position in twips. OrderBy is stable,
			// so items at the same height keep their collection order. Null entries from the
			// per-item results are then dropped.
			return items.OrderBy(item => item.Top.ToTwips()).SelectMany(GetReportItemData).Where(member => member != null);
		}

		/// <summary>
		/// Public per-item step that applies DataElementOutput to the node built for the item. It
		/// is also called directly for tablix header and cell contents.
		/// </summary>
		public static IEnumerable<DataMember> GetReportItemData(IReportItem item)
		{
			if (item.DataElementOutput == DataElementOutput.NoOutput)
			{
				return Enumerable.Empty<DataMember>();
			}
			IDataRegion dataRegion = item as IDataRegion;
			// A data region that has no rows and defines a NoRowsMessage becomes an empty object
			// named after the region, and its type-specific builder is skipped.
			DataMember value = (dataRegion != null && !string.IsNullOrEmpty(dataRegion.NoRowsMessage) && dataRegion.NoRows)
				? DataMember.Object(dataRegion.DataElementName, Empty)
				: GetItemData(item);
			// Builders such as GetSubreportData, or the renderer fallback, can return null; that
			// case becomes an empty sequence instead of a null entry.
			if (value == null)
			{
				return Enumerable.Empty<DataMember>();
			}
			// Anything other than Output here (in practice ContentsOnly) hands back the node's
			// children, so they take the item's place in the parent.
			return (item.DataElementOutput != DataElementOutput.Output) ? value.Children : ToEnumerable<DataMember>(value);
		}

		/// <summary>
		/// Picks a builder by testing interfaces in a fixed order, and the first match wins. The
		/// generic container test comes near the end, so a table or list that is also a container
		/// uses its own builder.
		/// </summary>
		private static DataMember GetItemData(IReportItem item)
		{
			ITextItem textItem = item as ITextItem;
			DataMember result;
			if (textItem != null)
			{
				result = GetTextItemData(textItem);
			}
			else
			{
				ITable table = item as ITable;
				if (table != null)
				{
					result = GetTableData(table);
				}
				else
				{
					IMap map = item as IMap;
					if (map != null)
					{
						result = GetMapData(map);
					}
					else
					{
						ITablix tablix = item as ITablix;
						if (tablix != null)
						{
							result = GetTablixData(tablix);
						}
						else
						{
							IList list = item as IList;
							if (list != null)
							{
								result = GetListData(list);
							}
							else
							{
								IBandedList bandedList = item as IBandedList;
								if (bandedList != null)
								{
									result = GetBandedListData(bandedList);
								}
								else
								{
									IFixedPage fixedPage = item as IFixedPage;
									if (fixedPage != null)
									{
										result = GetFixedPageData(fixedPage);
									}
									else
									{
										ISubreport subreport = item as ISubreport;
										if (subreport != null)
										{
											result = GetSubreportData(subreport);
										}
										else
										{
											IChart chart = item as IChart;
											if (chart != null)
											{
												result = GetChartData(chart);
											}
											else
											{
												ICustomReportItem customReportItem = item as ICustomReportItem;
												if (customReportItem != null)
												{
													result = GetCustomReportItemData(customReportItem);
												}
												else
												{
													IContentPlaceHolder contentPlaceHolder = item as IContentPlaceHolder;
													if (contentPlaceHolder != null)
													{
														result = GetContentPlaceHolderData(contentPlaceHolder);
													}
													else
													{
														IReportItemContainer reportItemContainer = item as IReportItemContainer;
														if (reportItemContainer != null)
														{
															result = GetContainerData(item.DataElementName, reportItemContainer);
														}
														else
														{
															// Items with no built-in builder are passed to an
															// IDataRenderer from the renderer factory. When no
															// renderer is registered, the null-conditional call
															// gives null, which GetReportItemData turns into no
															// output.
															result = GrapeCity.ActiveReports.Rendering.Tools.RenderersFactory.Instance.GetRenderer<IDataRenderer>(item)?.GetData(item);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		private static DataMember GetContentPlaceHolderData(IContentPlaceHolder contentPlaceHolder)
		{
			return DataMember.Object(contentPlaceHolder.DataElementName, GetReportItemsData(contentPlaceHolder.ReportItems));
		}

		private static DataMember GetContainerData(string name, IReportItemContainer container)
		{
			return DataMember.Object(name, GetReportItemsData(container.ReportItems));
		}

		private static DataMember GetTextItemData(ITextItem textItem)
		{
			// Text items are leaf fields: the element name paired with the item's value.
			return DataMember.Field(textItem.DataElementName, textItem.Value);
		}

		private static DataMember GetFixedPageData(IFixedPage fixedPage)
		{
			// The object holds exactly one "Contents" collection. It contains one "Page" object
			// per non-hidden page, across all contents, in order.
			return DataMember.Object(fixedPage.DataElementName, Enumerable.Repeat(DataMember.Collection("Contents", fixedPage.Contents
				.SelectMany(content => content.Pages.Where(page => !page.Hidden))
				.Select(page => DataMember.Object("Page", GetReportItemsData(page.ReportItems)))), 1));
		}

		private static DataMember GetSubreportData(ISubreport subreport)
		{
			// A subreport with no loaded report gives null and so adds no output. With a report,
			// it adds a Subreport object holding a Report object.
			if (subreport.Report != null)
			{
				return DataMember.Object("Subreport", new DataMember[]
				{
					DataMember.Object("Report", GetReportSectionsData(((ReportBase)subreport.Report).VisibleReportSections, TargetDeviceKind.All))
				});
			}
			return null;
		}

		private static DataMember GetListData(IList list)
		{
			// Unlike the other data regions, a list becomes a collection directly. Each content
			// becomes an object named by the content's group DataElementName.
			return DataMember.Collection(list.DataElementName, list.Contents.Select(content => DataMember.Object((content as IGroup).DataElementName, GetReportItemsData(content.ReportItems))));
		}

		/// <summary>
		/// Wraps a single node as a one-element sequence so both branches of GetReportItemData
		/// return the same type.
		/// </summary>
		private static IEnumerable<T> ToEnumerable<T>(T item)
		{
			yield return item;
		}

		private static DataMember GetCustomReportItemData(ICustomReportItem customReportItem)
		{
			CustomData customData = customReportItem.CustomData;
			// Row groupings come before column groupings. Without CustomData, only the optional
			// DataElementValue field can appear.
			IEnumerable<DataMember> enumerable = (customData != null)
				? GetDataGroupingsData(customData.DataRowGroupings).Concat(GetDataGroupingsData(customData.DataColumnGroupings))
				: Enumerable.Empty<DataMember>();
			// A non-empty DataElementValue is added last, as a field named "DataElementValue".
			DataMember item = (!string.IsNullOrEmpty(customReportItem.DataElementValue)) ? DataMember.Field(DataElementValueAttribute, customReportItem.DataElementValue) : null;
			if (item != null)
			{
				enumerable = enumerable.Concat(new DataMember[]
				{
					item
				});
			}
			return DataMember.Object(customReportItem.DataElementName, enumerable);
		}

		private static IEnumerable<DataMember> GetDataGroupingsData(DataGroupingCollection groupings)
		{
			if (groupings != null)
			{
				for (int j = 0; j < groupings.Count; j++)
				{
					// Each grouping is enumerated as a sequence of members, and null, hidden and
					// NoOutput members are skipped.
					foreach (CustomDataMember member in groupings[j].Where(item => item != null && !item.Hidden && item.DataElementOutput != DataElementOutput.NoOutput))
					{
						foreach (DataMember dataMember in GetCustomDataMemberData(member))
						{
							yield return dataMember;
						}
					}
				}
			}
		}

		private static IEnumerable<DataMember> GetCustomPropertiesData(CustomPropertyCollection properties)
		{
			if (properties != null)
			{
				for (int i = 0; i < properties.Count; i++)
				{
					CustomProperty property = properties[i];
					// Each custom property becomes a field named after the property, holding its
					// raw value.
					yield return DataMember.Field(property.Name, property.Value);
				}
			}
		}

		private static IEnumerable<DataMember> GetCustomDataMemberData(CustomDataMember member)
		{
			// A member's own properties come before the output of its child groupings, which
			// recurse through GetDataGroupingsData.
			IEnumerable<DataMember> contents = GetCustomPropertiesData(member.CustomProperties).Concat(GetDataGroupingsData(member.Children));
			if (member.DataElementOutput == DataElementOutput.Output)
			{
				string name = member.DataElementName;
				if (string.IsNullOrEmpty(name))
				{
					// Members set to Output with no name still get a wrapper, under the fixed name
					// "DataMember".
					name = "DataMember";
				}
				yield return DataMember.Object(name, contents);
			}
			else
			{
				// Any setting other than Output merges the member's properties and children
				// directly into the parent.
				foreach (DataMember dataMember in contents)
				{
					yield return dataMember;
				}
			}
		}

		private static DataMember GetMapData(IMap map)
		{
			// A map set to NoOutput yields an empty named object here, although GetReportItemData
			// already drops NoOutput items before reaching this builder.
			if (map.DataElementOutput == DataElementOutput.NoOutput)
			{
				return DataMember.Object(map.DataElementName, Enumerable.Empty<DataMember>());
			}
			return DataMember.Object(map.DataElementName, GetMapLayersData(map.Layers));
		}

		private static IEnumerable<DataMember> GetMapLayersData(IEnumerable<IMapLayer> layers)
		{
			// Only vector layers are exported. Hidden layers, NoOutput layers and layers with no
			// elements are skipped.
			foreach (IMapVectorLayer layer in layers.OfType<IMapVectorLayer>())
			{
				if (((IMapLayer)layer).VisibilityMode == MapVisibilityMode.Hidden || layer.DataElementOutput == DataElementOutput.NoOutput || layer.Elements.FirstOrDefault() == null)
				{
					continue;
				}
				// The layer's DataElementName is preferred, and the layer Name is used when it is
				// empty.
				string name = (!string.IsNullOrEmpty(layer.DataElementName)) ? layer.DataElementName : ((IMapLayer)layer).Name;
				yield return DataMember.Object(name, GetMapElementsData(layer.Elements));
			}
		}

		private static IEnumerable<DataMember> GetMapElementsData(IEnumerable<IMapSpatialElement> elements)
		{
			// num counts only unnamed elements. For elements unnamed, "A", unnamed, the rows are
			// "MapDataRow 0", "A", "MapDataRow 1".
			int num = 0;
			foreach (IMapSpatialElement element in elements)
			{
				if (!element.Hidden && element.DataElementOutput != DataElementOutput.NoOutput)
				{
					string rowName = string.IsNullOrEmpty(element.Name) ? ("MapDataRow " + num++) : element.Name;
					// The column counter restarts for every element, so unnamed values are
					// numbered Value_0, Value_1 and so on within each element.
					int columnCounter = 0;
					foreach (KeyValuePair<string, object> dataValue in element.Values)
					{
						string fieldName = string.IsNullOrEmpty(dataValue.Key) ? ("Value_" + columnCounter++) : dataValue.Key;
						// Each value becomes its own field named after the row, holding a nested
						// field, so one element with three values yields three row fields.
						yield return DataMember.Field(rowName, DataMember.Field(fieldName, dataValue.Value));
					}
				}
			}
		}

		private static DataMember GetTableData(ITable table)
		{
			return DataMember.Object(table.DataElementName, GetTableMembers(table));
		}

		/// <summary>
		/// Table header cell data comes first, then footer cell data, and then always exactly one
		/// collection: the group collection when groups exist, otherwise the details collection.
		/// </summary>
		private static IEnumerable<DataMember> GetTableMembers(ITable table)
		{
			if (!CollectionExtensions.IsNullOrEmpty<ITableRow>(table.Header))
			{
				foreach (DataMember member in GetTableRowsData<ITableRow>(table.Header))
				{
					yield return member;
				}
			}
			if (!CollectionExtensions.IsNullOrEmpty<ITableRow>(table.Footer))
			{
				foreach (DataMember member in GetTableRowsData<ITableRow>(table.Footer))
				{
					yield return member;
				}
			}
			yield return !CollectionExtensions.IsNullOrEmpty<ITableGroup>(table.TableGroups)
				? GetTableGroupsData(table.TableGroups)
				: DataMember.Collection(table.DetailDataCollectionName, GetTableDetailsData(table.Details));
		}

		private static IEnumerable<DataMember> GetTableDetailsData(IItemCollection<ITableDetail> details)
		{
			// Each detail becomes an object with a null name, holding its rows' cell data.
			return details.Select(detail => DataMember.Object((string)null, GetTableRowsData<ITableRow>(detail.Rows)));
		}

		private static IEnumerable<DataMember> GetTableRowsData<TRow>(IItemCollection<TRow> rows) where TRow : ITableRow
		{
			// Cells are flattened row by row, left to right. Every cell is cast to
			// IReportItemContainer, and its items are ordered by position through
			// GetReportItemsData.
			return rows.SelectMany(row => row.Cells).SelectMany(cell => GetReportItemsData(((IReportItemContainer)cell).ReportItems));
		}

		private static DataMember GetTableGroupsData(IItemCollection<ITableGroup> groups)
		{
			// Like the banded list, the collection is named after the first group's
			// DataCollectionName, with one object per group.
			return DataMember.Collection(groups[0].DataCollectionName, groups.Select(group => DataMember.Object(group.DataElementName, GetTableGroupMembers(group))));
		}

		private static IEnumerable<DataMember> GetTableGroupMembers(ITableGroup group)
		{
			if (!CollectionExtensions.IsNullOrEmpty<ITableRow>(group.Header))
			{
				foreach (DataMember member in GetTableRowsData<ITableRow>(group.Header))
				{
					yield return member;
				}
			}
			if (!CollectionExtensions.IsNullOrEmpty<ITableRow>(group.Footer))
			{
				foreach (DataMember member in GetTableRowsData<ITableRow>(group.Footer))
				{
					yield return member;
				}
			}
			// Recursion ends at a group with no sub-groups, which emits its own details collection
			// under its DetailDataCollectionName.
			yield return !CollectionExtensions.IsNullOrEmpty<ITableGroup>(group.SubGroups)
				? GetTableGroupsData(group.SubGroups)
				: DataMember.Collection(group.DetailDataCollectionName, GetTableDetailsData(group.Details));
		}

		private static DataMember GetTablixData(ITablix tablix)
		{
			// Tablix output follows a fixed order: attribute-style cells from ContentsOnly row
			// members, then the corner items, then the nested row and column data.
			return DataMember.Object(tablix.DataElementName, GetTablixRowAttributes(tablix).Concat(GetCornerData(tablix.Corner)).Concat(GetTablixRowsData(tablix)));
		}

		private static IEnumerable<DataMember> GetTablixRowAttributes(ITablix tablix)
		{
			// Only ContentsOnly row members contribute here, so their cells are lifted to the
			// tablix level in attribute style.
			return GetMembersAttributes(tablix.RowHierarchy.MemberCollection, rowMember => GetRowAttributeCells(rowMember, tablix));
		}

		private static IEnumerable<DataMember> GetRowAttributeCells(ITablixMember rowMember, ITablix tablix)
		{
			// A negative MemberCellIndex means the member has no body row, so there are no cells
			// to read.
			if (rowMember.MemberCellIndex < 0)
			{
				return Enumerable.Empty<DataMember>();
			}
			ITablixRow row = tablix.Body.RowCollection[rowMember.MemberCellIndex];
			// In that row, only cells under ContentsOnly column members are emitted, in attribute
			// style.
			return GetMembersAttributes(tablix.ColumnHierarchy.MemberCollection, columnMember => GetTablixCellData(row.Cells[columnMember.MemberCellIndex], DataElementStyle.AttributeNormal));
		}

		/// <summary>
		/// Shared by the attribute and element passes: header content filtered by style, then the
		/// body. A leaf member uses renderBody, while a member with children hands them to
		/// renderChildren with renderBody passed down.
		/// </summary>
		private static IEnumerable<DataMember> GetMemberContents(DataElementStyle style, ITablixMember member, Func<ITablixMember, IEnumerable<DataMember>> renderBody, Func<IEnumerable<ITablixMember>, Func<ITablixMember, IEnumerable<DataMember>>, IEnumerable<DataMember>> renderChildren)
		{
			IReportItem headerItem = member.TablixHeader?.CellContents?.ReportItem;
			IEnumerable<DataMember> header = !IsItemSkipped(headerItem, style) ? GetReportItemData(headerItem) : Enumerable.Empty<DataMember>();
			IEnumerable<DataMember> body = (member.Children.Count == 0) ? renderBody(member) : renderChildren(member.Children, renderBody);
			return header.Concat(body);
		}

		private static IEnumerable<DataMember> GetTablixRowsData(ITablix tablix)
		{
			// Each row member becomes a node built from its body-row cells and attributes. Members
			// that produce nothing come back as null and are filtered out.
			return tablix.RowHierarchy.MemberCollection
				.Select(rowMember => GetMemberData(rowMember, member => GetRowColumnsData(tablix, member), member => GetRowAttributeCells(member, tablix)))
				.Where(member => member != null);
		}

		private static IEnumerable<DataMember> GetCellData(ITablixRow row, ITablixMember member, DataElementStyle style)
		{
			// Same negative-index guard as GetRowAttributeCells, for column members that have no
			// body cell.
			if (member.MemberCellIndex < 0)
			{
				return Enumerable.Empty<DataMember>();
			}
			return GetTablixCellData(row.Cells[member.MemberCellIndex], style);
		}

		private static IEnumerable<DataMember> GetRowColumnsData(ITablix tablix, ITablixMember rowMember)
		{
			if (rowMember.MemberCellIndex < 0)
			{
				return Enumerable.Empty<DataMember>();
			}
			ITablixRow row = tablix.Body.RowCollection[rowMember.MemberCellIndex];
			// Crosses the row with every column member, so each body cell is reached by pairing a
			// row leaf with a column leaf.
			return tablix.ColumnHierarchy.MemberCollection
				.Select(columnMember => GetMemberData(columnMember, member => GetCellData(row, member, DataElementStyle.ElementNormal), member => GetCellData(row, member, DataElementStyle.AttributeNormal)))
				.Where(member => member != null);
		}

		/// <summary>
		/// Returns null rather than an empty node when nothing survives, and callers filter those
		/// nulls. Attribute content is gathered only for members set to Output; element content
		/// only when RenderMembers is true.
		/// </summary>
		private static DataMember GetMemberData(ITablixMember member, Func<ITablixMember, IEnumerable<DataMember>> renderBody, Func<ITablixMember, IEnumerable<DataMember>> getAttributes)
		{
			if (member.DataElementOutput == DataElementOutput.NoOutput)
			{
				return null;
			}
			IEnumerable<DataMember> attributeMembers;
			if (member.DataElementOutput != DataElementOutput.Output)
			{
				attributeMembers = Empty;
			}
			else
			{
				// Attributes recurse through GetMembersAttributes, so only ContentsOnly
				// descendants add attribute-style cells to this member.
				attributeMembers = GetMemberContents(Attribute, member, getAttributes, GetMembersAttributes);
			}
			IEnumerable<DataMember> elementMembers = member.RenderMembers
				? GetMemberContents(Element, member, renderBody, (children, renderChildBody) => GetMembersData(children, renderChildBody, getAttributes))
				: Empty;
			IEnumerable<DataMember> filledContents = attributeMembers.Concat(elementMembers).Where(IsNotNull);
			if (filledContents.Any<DataMember>())
			{
				// IsCollection decides whether the surviving content is wrapped as an object or as
				// a collection, under the same name either way.
				if (!member.IsCollection)
				{
					return DataMember.Object(member.DataElementName, filledContents);
				}
				return DataMember.Collection(member.DataElementName, filledContents);
			}
			return null;
		}

		private static IEnumerable<DataMember> GetMembersData(IEnumerable<ITablixMember> members, Func<ITablixMember, IEnumerable<DataMember>> renderBody, Func<ITablixMember, IEnumerable<DataMember>> renderBodyAttributes)
		{
			return members.Select(member => GetMemberData(member, renderBody, renderBodyAttributes)).Where(IsNotNull);
		}

		private static IEnumerable<DataMember> GetMembersAttributes(IEnumerable<ITablixMember> members, Func<ITablixMember, IEnumerable<DataMember>> renderBodyAttributes)
		{
			// Members that are not ContentsOnly are dropped here, and those that are merge their
			// attribute-style header and body content into the caller.
			return members.Where(IsContentsOnly).SelectMany(member => GetMemberContents(Attribute, member, renderBodyAttributes, GetMembersAttributes));
		}

		private static IEnumerable<DataMember> GetTablixCellData(ITablixCell cell, DataElementStyle style)
		{
			// Only cells set to ContentsOnly are exported; every other setting, Output included,
			// yields nothing from this path.
			if (cell.DataElementOutput != DataElementOutput.ContentsOnly)
			{
				return Enumerable.Empty<DataMember>();
			}
			IReportItem reportItem = cell.CellContents?.ReportItem;
			if (IsItemSkipped(reportItem, style))
			{
				return Enumerable.Empty<DataMember>();
			}
			return GetReportItemData(reportItem);
		}

		/// <summary>
		/// A null or hidden item is always skipped. A text item passes only when its
		/// DataElementStyle matches the pass and it is not NoOutput. Any other item passes only in
		/// the attribute pass.
		/// </summary>
		private static bool IsItemSkipped(IReportItem item, DataElementStyle style)
		{
			bool result;
			if (item == null || item.Hidden)
			{
				result = true;
			}
			else
			{
				ITextItem textItem = item as ITextItem;
				if (textItem != null)
				{
					result = (textItem.DataElementStyle != style || textItem.DataElementOutput == DataElementOutput.NoOutput);
				}
				else
				{
					result = (style == DataElementStyle.ElementNormal);
				}
			}
			return result;
		}

		private static IEnumerable<DataMember> GetCornerData(ITablixCorner corner)
		{
			if (corner == null)
			{
				return Enumerable.Empty<DataMember>();
			}
			// Every corner cell with a report item is included, with no style filter. All corner
			// items are then ordered by position together.
			return GetReportItemsData(from row in corner.RowCollection
			from cell in row.CellCollection
			where cell.CellContents != null && cell.CellContents.ReportItem != null
			select cell.CellContents.ReportItem);
		}

		private static bool IsContentsOnly(ITablixMember member)
		{
			return member.DataElementOutput == DataElementOutput.ContentsOnly;
		}

		private static bool IsNotNull(DataMember member)
		{
			return member != null;
		}

		/// <summary>
		/// Name of the field that carries a custom report item's DataElementValue.
		/// </summary>
		private static readonly string DataElementValueAttribute = "DataElementValue";

		/// <summary>
		/// Shared empty result used where a builder needs an empty child sequence.
		/// </summary>
		private static IEnumerable<DataMember> Empty = Enumerable.Empty<DataMember>();

		/// <summary>
		/// Short aliases for the two styles that GetMemberData and GetMembersAttributes pass to
		/// GetMemberContents.
		/// </summary>
		private static DataElementStyle Attribute = DataElementStyle.AttributeNormal;

		private static DataElementStyle Element = DataElementStyle.ElementNormal;
	}
}
