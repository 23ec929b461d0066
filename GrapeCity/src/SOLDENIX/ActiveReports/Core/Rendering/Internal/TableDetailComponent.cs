/*
 * Presents a table's details section as a render component and as a group. Its rows are built
 * lazily from the row definitions, and its render components are the cells of all rows in row
 * order. The group-identity members return empty values, while page-break settings come from the
 * details' Grouping when there is one. Hidden combines the Hidden expression with one of two
 * toggle lookups. A recursive walk up group levels is used when the details have a parent grouping
 * and the toggle item sits in their own cells; otherwise a toggle-map ancestor lookup is used.
 * When createSharedData is set, the constructor can register an empty toggle state for the
 * detail's toggle key.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using Table = GrapeCity.ActiveReports.Rendering.Components.Table.Table;
using CustomPropertyCollection = GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using PageBreakLocation = GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents table detail.
	/// </summary>
	/// <preliminary/>
	internal class TableDetailComponent : RenderComponentBase, ITableDetail, IRenderComponent, System.IServiceProvider, IToggleReceiver, ISectionRegion, IGroup, IDocumentMapItem
	{
		/// <summary>
		/// Level() is evaluated in the current scope; a result of 0 marks the top level of a
		/// recursive hierarchy.
		/// </summary>
		private static readonly ExpressionInfo LevelExpression = ExpressionInfo.FromString("=Level()");
		private readonly Table ownerTable;
		private readonly Details details;
		private readonly bool hasGroupParent;
		private IItemCollection<ITableRow> rows;
		private IDataScopeInternal dataScope;

		/// <summary>
		/// Initializes a new instance of the TableDetail class.
		/// </summary>
		/// <param name="table">PageReport table detail owner.</param>
		/// <param name="detail">Instance of PageReport table detail.</param>
		/// <param name="dataScope">Table detail data scope</param>
		public TableDetailComponent(Table table, Details detail, IDataScopeInternal dataScope, bool createSharedData = false)
		{
			ownerTable = table;
			this.details = detail;
			this.DataScope = dataScope;

			// Computed once and reused by Hidden.
			hasGroupParent = HasGroupParent(this.details);
			var toggleItem = this.ToggleItem;
			// A key is registered only when createSharedData is set, the grouping has a parent and
			// a toggle item is named; a Null key means none could be resolved, so nothing is
			// registered.
			if (createSharedData && hasGroupParent && toggleItem != null)
			{
				var toggleItemKey = DataScopeExtensions2.GetToggleItemKey(dataScope, this.ownerTable.RenderingContext, detail, toggleItem);
				if (!toggleItemKey.Equals(ReportItemKey.Null))
				{
					this.ownerTable.RenderingContext.Interactivity.ToggleStates.SetEmptyToggle(toggleItemKey);
				}
			}
		}

		/// <summary>
		/// Requests for IDataScopeInternal return this detail's own scope, so expressions resolve
		/// against it; any other type goes to the base.
		/// </summary>
		public override object GetService(System.Type serviceType)
		{
			if (serviceType == typeof(IDataScopeInternal))
			{
				return this.DataScope;
			}

			return base.GetService(serviceType);
		}

		/// <summary>
		/// Gets data scope.
		/// </summary>
		public IDataScopeInternal DataScope
		{
			get { return dataScope; }
			private set { dataScope = value; }
		}

		/// <summary>
		/// Gets rows.
		/// </summary>
		public IItemCollection<ITableRow> Rows
		{
			get
			{
				// Double-checked locking on this instance: the inner check returns rows that
				// another thread built while this one waited. Row infos are built in TableRows
				// order, so each pairs by index with its definition.
				if (rows == null)
				{
					lock (this)
					{
						if (rows != null)
						{
							return rows;
						}

						var rowDefinitions =
							this.details.TableRows.Select(CreateRowInfo).ToArray();

						return rows = ownerTable.CreateRows(this.details.TableRows, rowDefinitions, DataScope).ToItemCollection<ITableRow>();
					}
				}

				return rows;
			}
		}

		/// <summary>
		/// Gets page break flag.
		/// </summary>
		public PageBreakLocation PageBreak
		{
			get
			{
				// With no Grouping, PageBreak is None, but EndSection falls back to PageBreak.
				return details.Grouping != null ? (PageBreakLocation)details.Grouping.PageBreak.BreakLocation : PageBreakLocation.None;
			}
		}

		/// <summary>
		/// Gets end section.
		/// </summary>
		public GrapeCity.ActiveReports.Layout.EndSection EndSection
		{
			get
			{
				return details.Grouping != null ? details.Grouping.PageBreak.NewPage.ToEndSection() : GrapeCity.ActiveReports.Layout.EndSection.PageBreak;
			}
		}

		/// <summary>
		/// Gets keep together.
		/// </summary>
		public bool KeepTogether
		{
			get { return details.KeepTogether; }
		}

		/// <summary>
		/// Gets new section.
		/// </summary>
		public bool NewSection
		{
			get { return details.Grouping != null && details.Grouping.NewSection; }
		}

		/// <summary>
		/// Gets render components.
		/// </summary>
		public override IEnumerable<IRenderComponent> RenderComponents
		{
			// Reading this builds Rows if they are not built yet.
			get { return this.Rows.SelectMany(r => r.Cells, (row, cell) => (IRenderComponent)cell); }
		}

		/// <summary>
		/// The IGroup members report no name, label or value. DataElementOutput is ContentsOnly,
		/// and CustomProperties returns a new empty collection on each call.
		/// </summary>
		object IGroup.LabelValue
		{
			get { return null; }
		}

		string IGroup.Custom
		{
			get { return null; }
		}

		string IGroup.Name
		{
			get { return null; }
		}

		string IGroup.DataElementName
		{
			get { return null; }
		}

		public string Label
		{
			get { return null; }
		}

		DataElementOutput IGroup.DataElementOutput
		{
			get { return DataElementOutput.ContentsOnly; }
		}

		string IGroup.DataCollectionName
		{
			get { return null; }
		}

		CustomPropertyCollection IGroup.CustomProperties
		{
			get
			{
				return new CustomPropertyCollection();
			}
		}

		/// <summary>
		/// Gets a value indicating whether Hidden.
		/// </summary>
		public bool Hidden
		{
			get
			{
				var visibility = details.Visibility;
				//if no visibility specified all fine
				if (visibility == null)
				{
					return false;
				}

				var isHidden = ((IExpressionEvaluatorService)this.DataScope).Evaluate<bool>(visibility.Hidden);
				// handled means the details are recursive (they have a parent grouping) and one of
				// their own cell items is the toggle item.
				var handled = hasGroupParent && AnyItemMatchesToggle(details);
				// If level is zero and details has grouping and visibility set rdl spec
				if (isHidden && handled && ((IExpressionEvaluatorService)this.DataScope).Evaluate<int>(LevelExpression) == 0)
				{
					return false;
				}

				if (!string.IsNullOrEmpty(visibility.ToggleItem))
				{
					// Visibility is toggled/bindable for this item.
					if (!handled)
					{
						var isToggled = this.IsToggleStateChanged(this.DataScope, this.details, visibility.ToggleItem);
						return isToggled ? !isHidden : isHidden;
					}

					// If the scope is not a GroupMemberScope, the cast yields null and the method
					// returns isHidden unchanged.
					return this.IsToggleStateChanged(this.DataScope as GroupMemberScope, visibility.ToggleItem, isHidden);
				}

				return isHidden;
			}
		}

		/// <summary>
		/// True only when Grouping.Parent is present and not an empty string; null details or a
		/// null grouping give false.
		/// </summary>
		internal static bool HasGroupParent(Details details)
		{
			var group = details?.Grouping;
			var parent = group?.Parent;
			return parent != null && !parent.IsEmptyString;
		}

		/// <summary>
		/// Searches every report item in every cell of every detail row for a name equal to the
		/// toggle item, ignoring case.
		/// </summary>
		internal static bool AnyItemMatchesToggle(Details details)
		{
			if (details == null)
			{
				return false;
			}

			var toggleItem = details.Visibility?.ToggleItem ?? string.Empty;
			return
				details.TableRows.SelectMany(r => r.TableCells, (r, c) => c).SelectMany(c => c.ReportItems)
					.Any(item => string.Equals(toggleItem, item.Name, System.StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Climbs parent group levels one at a time. Level 0 returns false, so the row is shown.
		/// With no parent GroupMemberScope, the method returns isHidden. Otherwise the local result
		/// is isHidden, flipped when the parent level's toggle state has changed. For example, with
		/// isHidden true and the parent unchanged, the method returns true at once. If the parent
		/// has changed, the local result is false and the walk moves up; a parent at Level 0 then
		/// returns false.
		/// </summary>
		private bool IsToggleStateChanged(GroupMemberScope dataScope, string toggleItemName, bool isHidden)
		{
			if (dataScope == null)
			{
				return isHidden;
			}

			// Stop recursion on last group.
			if (((IExpressionEvaluatorService)dataScope).Evaluate<int>(LevelExpression) == 0)
			{
				return false;
			}

			var parentLevel = dataScope.ParentLevel as GroupMemberScope;
			if (parentLevel == null)
			{
				return isHidden;
			}

			var isToggled = ownerTable.RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(
					new ReportItemKey(((IDataScope)parentLevel).Id, toggleItemName, ownerTable.RenderingContext.ReportInternalName))
				? !isHidden
				: isHidden;

			return isToggled || this.IsToggleStateChanged(parentLevel, toggleItemName, isHidden);
		}

		/// <summary>
		/// Works like the column's version, with the Details definition as the ToggleMap key.
		/// </summary>
		private bool IsToggleStateChanged(IDataScopeInternal dataScope, object owner, string toggleItemName)
		{
			var context = this.ownerTable.RenderingContext;
			// Reading from hierarchy map how many levels up we need to go to find the right parent.
			if (!context.ToggleMap.TryGetValue(owner, out var hierarchyLevel))
			{
				// Not found
				return false;
			}

			while (dataScope != null && hierarchyLevel-- > 0)
			{
				dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			return dataScope != null && context.Interactivity.ToggleStates.IsToggleStateChanged(new ReportItemKey(dataScope.Id, toggleItemName, context.ReportInternalName));
		}

		/// <summary>
		/// Gets toggle item.
		/// </summary>
		public string ToggleItem
		{
			get
			{
				return details.Visibility?.ToggleItem;
			}
		}

		/// <summary>
		/// Casting the program through object to TableProgram throws if the program is of another
		/// type.
		/// </summary>
		private RowRenderInfo CreateRowInfo(TableRow row)
		{
			return new RowRenderInfo(row, this.ownerTable.Definition, (TableProgram)(object)this.ownerTable.Program);
		}
	}
}
