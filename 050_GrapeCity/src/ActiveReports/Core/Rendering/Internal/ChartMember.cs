/*
 * Represents one node of a chart's series or category hierarchy and links the member's model
 * definition to the data member that supplies its values. The constructor passes itself to a
 * child-building callback, so children are created with this node as their parent while it is
 * still being constructed. Labels, data element names and sort order come from the definition and
 * are evaluated in the data member's scope. Hidden, toggle and custom-property members return
 * fixed values.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Data;
using ActionType = GrapeCity.ActiveReports.PageReportModel.Action;
using Convert = System.Convert;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed partial class ChartMember : GroupBase, IChartMember, IGroup, IDocumentMapItem
	{
		private Chart chart;

		private ChartMemberDefinition definition;

		private TablixDataMember dataMember;

		private IItemCollection<IChartMember> children;

		private IChartMember parent;

		public ChartMember(Chart owner, ChartMemberDefinition definition, TablixDataMember dataMember, IChartMember parent, System.Func<IChartMember, IEnumerable<IChartMember>> makeChildren) : base(definition.GroupName)
		{
			Chart = owner;
			Definition = definition;
			DataMember = dataMember;
			Parent = parent;
			// This runs last so that the makeChildren callback, which receives this instance, sees
			// Chart, Definition, DataMember and Parent already set.
			Children = makeChildren(this).ToItemCollection();
		}

		public Chart Chart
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

		public ChartMemberDefinition Definition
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

		public TablixDataMember DataMember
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

		private Chart Owner
		{
			get
			{
				return Chart;
			}
		}

		private string DefaultName
		{
			get
			{
				if (!Definition.IsCategory)
				{
					// Fallback name used by DataElementName when a member without grouping has an
					// empty label.
					return "Series0";
				}

				return "Category0";
			}
		}

		public override object LabelValue
		{
			get
			{
				// The label expression is evaluated in this member's data scope. Label formats
				// that value for display, while MemberLabel returns it raw.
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

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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

		private PageReportModel.Grouping Grouping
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
				// Members without grouping are always output; grouped members convert the
				// grouping's setting with the chart definition.
				if (Grouping == null)
				{
					return DataElementOutput.Output;
				}
				return RenderTools.ConvertRdlDataElementOutput(Grouping.DataElementOutput, Owner.Definition);
			}
		}

		public override string DataElementName
		{
			get
			{
				// Name precedence: the grouping's DataElementName, then the grouping name. Without
				// grouping, the label is converted to text in the invariant culture, so a label of
				// 42 gives "42", and an empty or null label gives Series0 or Category0.
				if (Grouping != null)
				{
					if (!string.IsNullOrEmpty(Grouping.DataElementName))
					{
						return Grouping.DataElementName;
					}
					return Grouping.Name;
				}
				string text = Convert.ToString(LabelValue, CultureInfo.InvariantCulture);
				if (string.IsNullOrEmpty(text))
				{
					return DefaultName;
				}
				return text;
			}
		}

		public int MemberDataPointIndex
		{
			get
			{
				// Taken from the definition's StaticIndex; ChartContextAdapter returns it for a
				// position in the flattened series list.
				return Definition.StaticIndex;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
				return Owner.FormatString(LabelValue);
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
				// Static members report no sort. Otherwise only the first sort expression's
				// direction counts, and any direction other than ascending is reported as
				// descending.
				if (!IsStatic)
				{
					if (Definition.Sorting != null)
					{
						if (Definition.Sorting.Count > 0)
						{
							if (Definition.Sorting[0].Direction != PageReportModel.SortByDirection.Ascending)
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
	}
}
