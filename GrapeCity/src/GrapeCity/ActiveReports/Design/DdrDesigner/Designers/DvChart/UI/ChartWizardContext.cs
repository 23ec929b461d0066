/*
 * Holds the chart wizard's state: the chosen data set name and template type, plus a private
 * snapshot of the selected plot's encodings. SaveSnapshot copies the data set name and the
 * category, detail, size and value encodings into new objects that later plot edits do not touch.
 * LoadSnapshot writes the data set name back, applies the template and then re-adds those
 * encodings through the designer. The Clear methods strip encodings, axes, legends, the selected
 * plot and the area adorner from the designer. LoadSnapshot before any SaveSnapshot sets the
 * report item's data set name to null and adds no encodings.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Provides wizard context.
	/// </summary>
	internal class ChartWizardContext
	{
		/// <summary>
		/// A null property means nothing has been saved for that part yet.
		/// </summary>
		internal class ChartWizardSnapshot
		{
#nullable enable
			public string? DataSetName { get; set; }
			public ValueAggregateEncoding.CategoryEncoding? Category { get; set; }
			public Collection<ValueAggregateEncoding.DetailEncoding>? Details { get; set; }
			public ValueAggregateEncoding.AggregateEncoding? Size { get; set; }
			public Collection<ValueAggregateEncoding>? Values { get; set; }
#nullable disable
		}

		public ChartWizardContext(DvChartDesigner chartDesigner)
		{
			ChartTemplateType = DvChartTemplateType.Column;
			ChartDesigner = chartDesigner;
			Snapshot = new ChartWizardSnapshot();
		}

		/// <summary>
		/// Created once in the constructor and then overwritten field by field by SaveSnapshot.
		/// </summary>
		private ChartWizardSnapshot Snapshot { get; set; }

		public string DataSetName { get; set; }

		public DvChartTemplateType ChartTemplateType { get; set; }

		public DvChartDesigner ChartDesigner { get; set; }

		/// <summary>
		/// Null when no designer is set.
		/// </summary>
		public PlotDesigner PlotDesigner => ChartDesigner?.SelectedPlot;

		public void ClearEncoding()
		{
			ChartDesigner.RemoveAllValuesFromPlot();
			ChartDesigner.RemoveAllCategoryValuesFromPlot();
			ChartDesigner.RemoveAllDetailsFromPlot();
			ChartDesigner.RemoveAllColorValueFromPlot();
			ChartDesigner.RemoveAllShapeValuesFromPlot();
			ChartDesigner.RemoveAllSizeValuesFromPlot();
		}

		/// <summary>
		/// Encodings are cleared first, and the plot is removed only if one is selected.
		/// </summary>
		public void ClearDesigner()
		{
			ClearEncoding();
			
			// Clear Axises
			ChartDesigner.RemoveAllAxis();

			// Clear Legends
			ChartDesigner.RemoveAllLegends();

			// Clear Plots
			if (PlotDesigner != null)
			{
				ChartDesigner.RemovePlot(PlotDesigner.Component);
			}

			// clear area adorner
			ChartDesigner.RemoveAreaAdorner();
		}

		public void ClearDesignerAndSetDefault()
		{
			ClearDesigner();
			ChartDesigner.SetDefault();
		}

		/// <summary>
		/// Encodings are added after SetTemplate so they land on the plot that is selected once the
		/// template is applied.
		/// </summary>
		public void LoadSnapshot()
		{
			ChartDesigner.ReportItem.DataSetName = Snapshot.DataSetName;
			ChartDesigner.SetTemplate(ChartTemplateType);
#nullable enable
			if (Snapshot.Values?.Count > 0)
			{
				foreach (var valueEncoding in Snapshot.Values)
				{
					// Complex fields do not add new values. Each item's key is matched by
					// substring against the subfield keys of every existing value designer, and
					// the first match takes the item's expression. For example, item key "A" would
					// match subfield key "AB".
					if (valueEncoding.Field is ComplexField complexField)
					{
						foreach (var valueDesigner in ChartDesigner.SelectedPlot.Encodings.Values)
						{
							foreach (var item in complexField.Items)
							{
								var subfield = valueDesigner.Subfields
									.FirstOrDefault(a => a.Key.Contains(item.Key));
								if (subfield != null)
								{
									subfield.Expression = item.Value.Value;
								}
							}
						}
					}
					else
					{
						// For a simple field, the first expression creates the value with the
						// saved aggregate, and the rest are appended to the last value designer.
						// For example, [e1, e2, e3] gives AddValueToPlot(e1, agg), then adds e2
						// and e3.
						var valuesItems = valueEncoding.GetFieldItems().Select(a => a.Value).ToList();
						if (valuesItems.Count > 0)
						{
							ChartDesigner.AddValueToPlot(valuesItems[0], valueEncoding.Aggregate);
							if (ChartDesigner.SelectedPlot.Encodings.Values.LastOrDefault() is
								{ } valueDesigner)
							{
								foreach (var value in valuesItems.Skip(1))
								{
									valueDesigner.Value.AddNew().Expression = value;
								}
							}
						}
					}
				}
			}

			// The sort settings are reassigned on each iteration with the same saved values.
			if (Snapshot.Category?.Field?.Items?.Count > 0)
			{
				foreach (var categoryItem in Snapshot.Category.Field.Items)
				{
					ChartDesigner.AddCategoryValueToPlot(categoryItem.Value);
					ChartDesigner.SelectedPlot.Encodings.Category.Component.Sort = Snapshot.Category.Sort;
					ChartDesigner.SelectedPlot.Encodings.Category.Component.SortingAggregate = Snapshot.Category.SortingAggregate;
					ChartDesigner.SelectedPlot.Encodings.Category.Component.SortingField = Snapshot.Category.SortingField;
				}
			}

			if (Snapshot.Details?.Count > 0)
			{
				foreach (var detailsItem in Snapshot.Details)
				{
					ChartDesigner.AddDetailsToPlot(detailsItem);
				}
			}

			if (Snapshot.Size?.Field?.Items?.Count > 0)
			{
				foreach (var valueInfo in Snapshot.Size.GetFieldItems().Select(a => a.Value).ToList())
				{
					ChartDesigner.AddSizeValueToPlot(valueInfo);
				}
			}
#nullable disable
		}

		/// <summary>
		/// Category and Size are always replaced. When the plot has no details or values, the
		/// earlier copied collection is cleared instead of being replaced, and it stays null if it
		/// was never set.
		/// </summary>
		public void SaveSnapshot()
		{
			Snapshot.DataSetName = ChartDesigner.ReportItem.DataSetName;
			Snapshot.Category = CopyCategoryEncoding(ChartDesigner.SelectedPlot.Component.Encodings.Category);
			if (ChartDesigner.SelectedPlot.Component.Encodings.Details.Count > 0)
			{
				Snapshot.Details = CopyDetailEncodingCollection(ChartDesigner.SelectedPlot.Component.Encodings.Details);
			}
			else
			{
				Snapshot.Details?.Clear();
			}

			Snapshot.Size = CopySizeEncoding(ChartDesigner.SelectedPlot.Component.Encodings.Size);

			if (ChartDesigner.SelectedPlot.Component.Encodings.Values.Count > 0)
			{
				Snapshot.Values = CopyValueAggregateEncodingCollection(ChartDesigner.SelectedPlot.Component.Encodings.Values);
			}
			else
			{
				Snapshot.Values?.Clear();
			}
		}

		/// <summary>
		/// Only Field, rebuilt with new objects, and Aggregate are carried into each new encoding.
		/// </summary>
		private Collection<ValueAggregateEncoding> CopyValueAggregateEncodingCollection(Collection<ValueAggregateEncoding> values)
		{
			var newCollection = new Collection<ValueAggregateEncoding>();
			foreach (var value in values)
			{
				var field = CopyEncodingField(value.Field);
				newCollection.Add(new ValueAggregateEncoding()
				{
					Field = field,
					Aggregate = value.Aggregate
				});
			}

			return newCollection;
		}

		/// <summary>
		/// With no items this returns a blank encoding without a field. Otherwise the item
		/// expressions become a new SimpleField and the sort settings are copied.
		/// </summary>
		private ValueAggregateEncoding.CategoryEncoding CopyCategoryEncoding(ValueAggregateEncoding.CategoryEncoding encoding)
		{
			var items = encoding.GetFieldItems().Select(a => a.Value).ToArray();

			if (items.Length == 0)
			{
				return new ValueAggregateEncoding.CategoryEncoding();
			}

			var categoryField = CreateSimpleField(items);

			return new ValueAggregateEncoding.CategoryEncoding()
			{
				Field = categoryField,
				Sort = encoding.Sort,
				SortingAggregate = encoding.SortingAggregate,
				SortingField = encoding.SortingField
			};
		}

		/// <summary>
		/// Every detail is copied, including one with no items, which gets an empty SimpleField.
		/// </summary>
		private Collection<ValueAggregateEncoding.DetailEncoding> CopyDetailEncodingCollection(
			Collection<ValueAggregateEncoding.DetailEncoding> details)
		{
			var newDetails = new Collection<ValueAggregateEncoding.DetailEncoding>();
			foreach (var detail in details)
			{
				var items = detail.GetFieldItems().Select(a => a.Value).ToArray();
				var detailField = CreateSimpleField(items);

				newDetails.Add(new ValueAggregateEncoding.DetailEncoding
				{
					Field = detailField,
					ExcludeNulls = detail.ExcludeNulls,
					Group = detail.Group,
					Sort = detail.Sort,
					SortingAggregate = detail.SortingAggregate,
					SortingField = detail.SortingField
				});
			}

			return newDetails;
		}

		private ValueAggregateEncoding.AggregateEncoding CopySizeEncoding(
			ValueAggregateEncoding.AggregateEncoding encoding)
		{
			var items = encoding.GetFieldItems().Select(a => a.Value).ToArray();
			if (items.Length == 0)
			{
				return new ValueAggregateEncoding.AggregateEncoding();
			}

			var sizeField = CreateSimpleField(items);

			return new ValueAggregateEncoding.AggregateEncoding()
			{
				Field = sizeField,
				Aggregate = encoding.Aggregate
			};
		}

		/// <summary>
		/// Complex fields keep their keys and get a new FieldItem for each expression. Any other
		/// field is cast to SimpleField, so a different EncodingField type throws here.
		/// </summary>
		private EncodingField CopyEncodingField(EncodingField field)
		{
			if (field is ComplexField complexField)
			{
				var items = new System.Collections.Generic.Dictionary<string, FieldItem>();
				foreach (var item in complexField.Items)
				{
					items.Add(item.Key, new FieldItem(item.Value.Value));
				}

				return CreateComplexField(items);
			}

			var errors =
				((SimpleField)field).Items.Select(
					a => a.Value).ToArray();
			return CreateSimpleField(errors);
		}

		/// <summary>
		/// Adds one new FieldItem per expression, in order. An empty array gives an empty field.
		/// </summary>
		private SimpleField CreateSimpleField(ExpressionInfo[] markers)
		{
			var field = new SimpleField();
			markers.ForEach(error => field.Items.Add(new FieldItem(error)));

			return field;
		}

		/// <summary>
		/// The dictionary passed in becomes the field's Items.
		/// </summary>
		private ComplexField CreateComplexField(System.Collections.Generic.Dictionary<string, FieldItem> items)
		{
			return new ComplexField
			{
				Items = items
			};
		}
	}
}
