/*
 * Represents one node of a chart's series or category hierarchy. Each node is bound to its
 * definition node and to the TablixMemberScope that evaluates its expressions. The constructor
 * builds children through a factory that receives the new member, so the tree can be assembled
 * top-down with parent links. Label, element name and sort order are all derived from the
 * definition: labels are evaluated in the member's own scope and formatted through the chart.
 * Several grouping-related members return fixed values (not hidden, not a toggle child, no custom
 * properties).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using SortOrder = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.SortOrder;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ChartMember : GroupItemBase, IChartMember, IGroup, IDocumentMapItem
	{
		private GrapeCity.ActiveReports.Rendering.Components.Chart.Chart chart;

		private ChartNode definition;

		/// <summary>
		/// The scope supplies both expression evaluation for this member and the DefIndex that the
		/// data point collection uses to find point definitions.
		/// </summary>
		private TablixMemberScope dataMember;

		private IItemCollection<IChartMember> children;

		private IChartMember parent;

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Chart Chart
		{
			get
			{
				return chart;
			}
			private set
			{
				chart = value;
			}
		}

		public ChartNode Definition
		{
			get
			{
				return definition;
			}
			private set
			{
				definition = value;
			}
		}

		public TablixMemberScope DataMember
		{
			get
			{
				return dataMember;
			}
			private set
			{
				dataMember = value;
			}
		}

		private GrapeCity.ActiveReports.Rendering.Components.Chart.Chart OwnerChart
		{
			get
			{
				return Chart;
			}
		}

		private string DefaultElementName
		{
			get
			{
				if (!Definition.IsCategory)
				{
					// A fallback name used only when there is no grouping and the label evaluates
					// to an empty string.
					return "Series0";
				}
				return "Category0";
			}
		}

		public override object LabelValue
		{
			get
			{
				return DataMember.Evaluate(Definition.Label);
			}
		}

		public IItemCollection<IChartMember> Children
		{
			get
			{
				return children;
			}
			private set
			{
				children = value;
			}
		}

		/// <summary>
		/// A member is innermost when the factory produced no children for it.
		/// </summary>
		public bool IsInnerMostMember
		{
			get
			{
				return Children.Count == 0;
			}
		}

		public bool IsStatic
		{
			get
			{
				return Definition.IsStatic;
			}
		}

		private Grouping GroupingDefinition
		{
			get
			{
				return Definition.Grouping;
			}
		}

		public override DataElementOutput DataElementOutput
		{
			get
			{
				if (GroupingDefinition == null)
				{
					return DataElementOutput.Output;
				}
				// Static members have no grouping and always output. Dynamic members take the
				// grouping's setting, converted against the chart definition.
				return RenderTools.ConvertRdlDataElementOutput(GroupingDefinition.DataElementOutput, OwnerChart.Definition);
			}
		}

		public override string DataElementName
		{
			get
			{
				// Order of precedence: the grouping's DataElementName, then the grouping's Name,
				// then the evaluated label (as invariant text), then Series0/Category0. For
				// example, a static category whose label evaluates to null gets Convert.ToString
				// result "", so it is named Category0.
				if (GroupingDefinition != null)
				{
					if (!string.IsNullOrEmpty(GroupingDefinition.DataElementName))
					{
						return GroupingDefinition.DataElementName;
					}
					return GroupingDefinition.Name;
				}
				string text = Convert.ToString(LabelValue, CultureInfo.InvariantCulture);
				if (string.IsNullOrEmpty(text))
				{
					return DefaultElementName;
				}
				return text;
			}
		}

		public int MemberDataPointIndex
		{
			get
			{
				// The definition's StaticIndex; ChartModelAdapter returns this value for series
				// members.
				return Definition.StaticIndex;
			}
		}

		public IChartMember Parent
		{
			get
			{
				return parent;
			}
			private set
			{
				parent = value;
			}
		}

		public override string Label
		{
			get
			{
				return ChartExtensions2.FormatString(OwnerChart, LabelValue);
			}
		}

		public object MemberLabel
		{
			get
			{
				return LabelValue;
			}
		}

		public SortOrder SortOrder
		{
			get
			{
				// Only dynamic members with at least one sort expression report a direction, and
				// only the first expression counts. Any direction other than Ascending is reported
				// as Descending. Static members, and members with a null or empty sorting list,
				// report None.
				if (!IsStatic)
				{
					if (Definition.Sorting != null)
					{
						if (Definition.Sorting.Count > 0)
						{
							if (Definition.Sorting[0].Direction != SortByDirection.Ascending)
							{
								return SortOrder.Descending;
							}
							return SortOrder.Ascending;
						}
					}
				}
				return SortOrder.None;
			}
		}

		public override CustomPropertyCollection CustomProperties
		{
			get
			{
				return null;
			}
		}

		public bool Hidden
		{
			get
			{
				return false;
			}
		}

		public bool IsToggleChild
		{
			get
			{
				return false;
			}
		}

		public ITextBox ToggleParent
		{
			get
			{
				return null;
			}
		}

		public int MemberHeadingSpan
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The base group item is named after the definition's GroupName.
		/// </summary>
		public ChartMember(GrapeCity.ActiveReports.Rendering.Components.Chart.Chart chart, ChartNode definition, TablixMemberScope dataMember, IChartMember parent, Func<IChartMember, IEnumerable<IChartMember>> childrenFactory)
			: base(definition.GroupName)
		{
			Chart = chart;
			Definition = definition;
			DataMember = dataMember;
			Parent = parent;
			// Children are assigned last, so the factory sees Chart, Definition, DataMember and
			// Parent already set. It must not read Children or IsInnerMostMember on the member it
			// is given, because Children is still null at that point.
			Children = childrenFactory(this).ToItemCollection();
		}
	}
}
