using System;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

using DataElementStyle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementStyle;
using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents a TextBox object initialized with rendering data instead of report definition data.
	/// </summary>
	internal sealed class TextBox : ReportItemRenderer<PageReportModel.TextBox, TextBoxProgram>, ITextBoxHost,
		ITextBox, ITextItem, IReportItem, IRenderComponent, IServiceProvider, IDocumentMapItem, IToggleController,
		ISortingControllerInternal, ISortingController
	{
		/// <summary>
		/// Toggle items register their initial state at construction so later IsExpanded and Toggle
		/// calls find an entry for this ReportItemKey.
		/// </summary>
		public TextBox(TextBoxProgram program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
			if (program.IsToggleItem)
				Program.RenderingContext.Interactivity.ToggleStates.SetInitialState(ReportItemKey);
		}

		string ITextBox.Key
		{
			get
			{
				return ReportItemKey.ToString();
			}
		}

		/// <summary>
		/// Indicates whether the text box content should be represented by a text node or an attribute node of its data element.
		/// </summary>
		public DataElementStyle DataElementStyle
		{
			get
			{
				var dataElementStyle = ReportItemDefinition.DataElementStyle;
				// Auto defers to the parent report's style and falls back to AttributeNormal only
				// when there is no parent report; any unlisted value maps to ElementNormal.
				switch (dataElementStyle)
				{
					case PageReportModel.DataElementStyle.Auto:
						return ParentReport?.DataElementStyle ?? DataElementStyle.AttributeNormal;
					case PageReportModel.DataElementStyle.AttributeNormal:
						return Extensibility.Rendering.Components.DataElementStyle.AttributeNormal;
					case PageReportModel.DataElementStyle.ElementNormal:
						return Extensibility.Rendering.Components.DataElementStyle.ElementNormal;
					default:
						return Extensibility.Rendering.Components.DataElementStyle.ElementNormal;
				}
			}
		}

		/// <summary>
		/// Indicates whether the report item is rendered as an attribute or element node of data element.
		/// </summary>
		public override DataElementOutput DataElementOutput
			=> RenderTools.ConvertRdlDataElementOutput(ReportItemDefinition.DataElementOutput, ReportItemDefinition);

		/// <summary>
		/// Retrieves the text box value.
		/// </summary>
		public object Value => Program.Value.Invoke(this);

		/// <summary>
		/// Retrieves the value expression when the value must always be evaluated at runtime.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				// Returns null unless the program must always evaluate, so callers can treat null
				// as "use the precomputed value".
				return Program.AlwaysEvaluate ? Program.ValueExpression.ToString() : null;
			}
		}

		/// <summary>
		/// TabStops are not currently supported.
		/// </summary>
		public IItemCollection<TabStop> TabStops => ItemCollectionExtensions.Empty<TabStop>();
		
		/// <summary>
		/// Indicates whether the text box allows the ReportItem to grow if its contents are too large.
		/// </summary>
		public bool CanGrow => !Program.IsHostedInFixedPage && ReportItemDefinition.CanGrow && !Style.ShrinkToFit;

		/// <summary>
		/// Indicates whether the text box allows the ReportItem to shrink if extra space is available.
		/// </summary>
		public bool CanShrink => ReportItemDefinition.CanShrink;

		/// <summary>
		/// Retrieves the formatted text box value.
		/// </summary>
		public string ContentValue
		{
			get
			{
				if (WithAutoNumbering)
				{
					// With auto numbering the content is the document-map path and the formatted
					// value joined by a tab, for example "1.2" and "Total" become "1.2\tTotal"; a
					// null path becomes an empty prefix.
					return string.Join("\t", ((IDocumentMapEntry)this).Path ?? string.Empty, FormatValue());
				}
				
				return FormatValue();
			}
		}

		/// <summary>
		/// Null and DBNull give an empty string and strings pass through unformatted; other values
		/// use the extended style's format and culture when available, otherwise the formatting
		/// service.
		/// </summary>
		private string FormatValue()
		{
			var value = Value;
			if(value == null || value is DBNull)
				return string.Empty;
			var stringValue = value as string;
			if(stringValue != null)
				return stringValue;
			var style = Style;
			var styleExtended = style as IStyleExtended;
			if(styleExtended != null)
			{
				if(!styleExtended.NeedsFormatting)
					return value.ToString();
				return ValueFormatter.ApplyFormat(value, styleExtended.Format, styleExtended.Culture);
			}
			// Otherwise the formatting is done by the formatting service
			return ((IFormattingService) ParentReport.GetService(typeof(IFormattingService))).Format(value, style);
			
		}

		/// <summary>
		/// Indicates the resulting characteristics of the report item instance since it was instantiated from
		/// its definition.
		/// </summary>
		public Characteristics Characteristics
			=> Program.Characteristics | (WithAutoNumbering ? Characteristics.HasDocumentMapPath : Characteristics.None);

		/// <summary>
		/// Numbering applies only when the box has no label, no document-map path from its
		/// definition, a non-zero heading level, and a numbering style other than None for that
		/// level.
		/// </summary>
		private bool WithAutoNumbering
		{
			get
			{
				var style = Style;
				return string.IsNullOrEmpty(this.Label) &&
					(Program.Characteristics & Characteristics.HasDocumentMapPath) == 0 &&
					style.HeadingLevel != 0 &&
					ReportExtensions2.GetLevelNumberingStyle(ParentReport, style.HeadingLevel) != NumberingStyle.None;
			}
		}

		public override ChangeResult OnClick(IReportItem reportItem, int x, int y, string imageMapId, MouseButton button)
		{
			// Image map ids are matched case-insensitively; an unrecognized id yields no change
			// rather than an error.
			if (imageMapId == null) 
				throw new ArgumentNullException("imageMapId");

			if(string.Equals(imageMapId, ".toggle", StringComparison.InvariantCultureIgnoreCase))
			{
				Toggle();
				return new ChangeResult(ChangeType.Relayout);
			}

			if(string.Equals(imageMapId, ".sorting", StringComparison.InvariantCultureIgnoreCase))
			{
				DoSort();
				// Toggling and sorting both return Relayout because either can change the number
				// of rendered rows.
				return new ChangeResult(ChangeType.Relayout); // sorted data sets could change page structure
			}

			if (string.Equals(imageMapId, ".action", StringComparison.InvariantCultureIgnoreCase))
			{
				// When there is more than one theme the report item is wrapped by another report item,
				// so this condition check avoids handling server mouse events twice
				var services = Program?.Services;
				if (services != null && services.ThemeCount > 1)
					return ChangeResult.None;
				return new ChangeResult(Action, ChangeType.Action);
			}

			return ChangeResult.None;
		}

		/// <summary>
		/// Indicates if this item is a toggle item. If it is, and if it is expanded, this item can be collapsed and vice versa.
		/// </summary>
		public bool IsToggle => Program.IsToggleItem && RenderingContext.Interactivity.ToggleStates.HasToggledContent(ReportItemKey);

		/// <summary>
		/// Indicates whether this toggle item is expanded if it is a toggle item.
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				// Both "expanded" and "true" count as initially expanded, in any letter case.
				var expanded = string.Equals(Program.InitialToggleState.Invoke(DataScope), "expanded", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Program.InitialToggleState.Invoke(DataScope), "true", StringComparison.OrdinalIgnoreCase);
				// A recorded toggle inverts the initial state, so toggling twice returns to it
				// only if the toggle store tracks parity.
				return RenderingContext.Interactivity.ToggleStates.IsToggleStateChanged(ReportItemKey) ? !expanded : expanded;
			}
		}

		string IToggleController.ActionKey
		{
			get
			{
				if (IsToggle)
					return new ActionKey(ReportItemKey, ActionKind.Toggle, null).ToString();
				return null;
			}
		}


		/// <summary>
		/// Toggles the expanded state if this is a toggle item.
		/// </summary>
		public void Toggle()
		{
			// The document map cache is reset because expanding or collapsing changes which
			// entries are visible.
			RenderingContext.Interactivity.ToggleStates.Toggle(ReportItemKey);
			// reset bookmarks cache
			RenderingContext.DocumentMapContext.Reset();
		}

		/// <summary>
		/// Indicates whether this toggle item is initially expanded if it is a toggle item.
		/// </summary>
		public bool InitialState => IsExpanded;

		string ISortingController.ActionKey
		{
			get
			{
				// The sort action key uses the resolved target scope id, not this item's own
				// scope, so boxes sorting the same target share a key.
				var scopeId = ResolveSortTarget();
				if (scopeId >= 0)
					return new ActionKey(
						new ReportItemKey(scopeId, ReportItemDefinition.Name, RenderingContext.ReportInternalName),
						ActionKind.Sort,
						null
					).ToString();

				return null;
			}
		}

		public bool CanSort => ResolveSortTarget() >= 0;

		public SortState SortTargetState
		{
			get
			{
				var scopeId = ResolveSortTarget();
				return scopeId >= 0
					? InteractiveSortExtensions.GetSortState(RenderingContext.Interactivity.SortStates, scopeId, ReportItemDefinition.UserSort.SortExpression)
					: SortState.None;
			}
		}

		public void DoSort()
		{
			var scopeId = ResolveSortTarget();
			// Callers are expected to check CanSort first; with no resolvable target this throws.
			if (scopeId < 0)
				throw new InvalidOperationException();
			InteractiveSortExtensions.ToggleSort(RenderingContext.Interactivity.SortStates, this.ReportItemDefinition.UserSort.SortExpression, this.ReportItemDefinition.UserSort.SortExpressionScope, scopeId);
			// reset bookmarks cache
			RenderingContext.DocumentMapContext.Reset();
		}

		/// <summary>
		/// Returns -1 when there is no sort expression or the target cannot be found. Lookup order:
		/// own scope when no target is named, then peer regions, then each ancestor scope by name
		/// or by one of its regions.
		/// </summary>
		private int ResolveSortTarget()
		{
			var sort = ReportItemDefinition.UserSort;
			if (sort == null ||
				sort.SortExpression.IsNullOrEmpty())
				return -1;

			var dataScope = DataScope;
			if (string.IsNullOrEmpty(sort.SortTarget))
				return dataScope.Id;

			var scopeId = ResolvePeerScope(dataScope as DataScopeBase, sort.SortTarget);
			if (scopeId >= 0) return scopeId;

			// Walks up through the first parent only; a parent that is not IDataScopeInternal ends
			// the search.
			while (dataScope != null)
			{
				if (string.Equals(dataScope.Name, sort.SortTarget, StringComparison.InvariantCultureIgnoreCase))
					return dataScope.Id;

				var region = dataScope.Scope.Regions.FirstOrDefault(r => string.Equals(r.Name, sort.SortTarget, StringComparison.InvariantCultureIgnoreCase));
				if (region != null)
					return region.Scope.Id;

				dataScope = dataScope.Parents.FirstOrDefault() as IDataScopeInternal;
			}

			return -1;
		}

		/// <summary>
		/// Searches sibling regions of the scope's data content. A data set is searched one level
		/// deeper by region name; matches are positional, so definition region indexes must line up
		/// with instance scope regions. An empty scope gives -1.
		/// </summary>
		private static int ResolvePeerScope(DataScopeBase dataScope, string name)
		{
			if (dataScope == null)
				return -1;
			for (int i = 0; i < dataScope.DataContent.Regions.Length; i++)
			{
				var region = dataScope.DataContent.Regions[i];
				if (region is GrapeCity.Enterprise.Data.DataEngine.Definitions.DataSet set)
				{
					// Region names inside data sets are compared with ordinal, case-sensitive
					// equality, unlike the case-insensitive ancestor search.
					var index = Array.FindIndex(set.Content.Regions, by => by.Name == name);
					if (index >= 0)
					{
						if (dataScope.Scope.IsEmpty)
							return -1;
						var dataRegion = dataScope.Scope.Regions[i];
						return dataRegion.Scope.IsEmpty ? -1 : dataRegion.Scope.Regions[index].Scope.Id;
					}
				}
				else
				{
					if (region.Name == name)
						return dataScope.Scope.IsEmpty ? -1 : dataScope.Scope.Regions[i].Scope.Id;
				}
			}
			return -1;
		}
	}
}
