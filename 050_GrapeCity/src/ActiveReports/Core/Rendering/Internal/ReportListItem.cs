/*
 * Wraps an existing table-of-contents list so that its rows come from a document map tree instead
 * of its own data. Most members simply forward to the wrapped list, while fixed size and
 * horizontal growth are copied once in the constructor. Contents are built lazily on first access:
 * the document map delegate is invoked, its nodes are flattened depth-first up to MaxLevel, a
 * banner node is put first when the report's license level is neither Professional nor
 * ProfessionalTrial, and each node with levels becomes a ListContentItem. Each ListContentItem
 * holds a single NumberingLabels text box styled from the level chosen by the node's level
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	internal sealed class ReportListItem : ITocList
	{
		private readonly ITocList _originalList;
		private readonly IProgramServices _services;
		/// <summary>
		/// Evaluated only when Levels is read; building any ListContentItem reads list.Levels, so
		/// building contents forces it.
		/// </summary>
		private readonly Lazy<IItemCollection<ITocLevel>> _levels;
		/// <summary>
		/// Lazy caches the built collection, so the document map delegate runs at most once per
		/// instance.
		/// </summary>
		private readonly Lazy<IItemCollection<IListContent>> _contents;
		private readonly string _licenseBannerText;
		private Length _fixedWidth;
		private Length _fixedHeight;
		private bool _canGrowHorizontally;

		private sealed class ListContentItem : MemoryReportItem, IListContent
		{
			private readonly ITextBox _textBox;
			private CustomPropertyCollection _customProperties;

			/// <summary>
			/// Throws InvalidOperationException when the list cannot supply an
			/// IExpressionEvaluatorService; the label text itself is produced by NumberingLabels
			/// from the data assembled here.
			/// </summary>
			public ListContentItem(IReport report, ITocList list, IProgramServices services, DocumentMapNode levelInfo, bool isLicenseBanner, int index)
			{
				CustomProperties = new CustomPropertyCollection();
				TargetDevice = list.TargetDevice;
				Name = "";
				Style = list.Style;
				Width = list.Width;
				Height = list.Height;
				DataElementName = "Item";
				// The level numbers are summed to pick a level style, e.g. Levels {1, 2} gives 3,
				// which GetLevel turns into index 2.
				int levelValue = levelInfo.Levels.Sum();
				var level = GetLevel(list, levelValue);
				var levelStyle = level.Style;
				var indent = isLicenseBanner ? Length.Zero : levelStyle.PaddingLeft; // overridden in licensebanner case.
				var expressionEvaluator = list.GetService(typeof(IExpressionEvaluatorService)) as IExpressionEvaluatorService;
				if (expressionEvaluator == null) throw new InvalidOperationException();
				// displayFillCharacters is a plain text check for "Chr(9)" inside the level's
				// label expression.
				var data = new NumberingLabels.Data
				{
					LevelDef = level,
					LabelExpression = (Enterprise.Data.Expressions.ExpressionInfo)levelStyle.LabelExpression,
					Evaluator = expressionEvaluator,
					Label = levelInfo.Label,
					Levels = levelInfo.Levels,
					Bookmark = levelInfo.Bookmark,
					Indent = indent,
					IsLicenseBanner = isLicenseBanner,
					displayFillCharacters = levelStyle.LabelExpression.Contains("Chr(9)")
				};
				// Without a tab in the expression but with page numbers wanted, the label is
				// replaced by one joining label and page number with a tab.
				if (!data.displayFillCharacters && data.DisplayPageNumber)
				{
					data.LabelExpression =
						Enterprise.Data.Expressions.ExpressionInfo.FromString(
							"=DocumentMap.Label & Chr(9) & DocumentMap.PageNumber");
				}

				var style = new StyleDecorator(levelStyle);
				// The banner gets a fixed look with zero paddings, and its label expression is
				// reset to the label alone, overriding any page-number expression set above.
				if (isLicenseBanner)
				{
					style.OverrideColor("Red");
					style.OverrideTextAlign("Center");
					style.SetFontSize(10);
					style.OverrideFontFamily("Arial");
					style.OverrideFontStyle("Normal");
					style.OverrideFontWeight("Normal");
					style.OverrideTextDecoration("None");
					style.OverrideBackgroundColor("Transparent");
					style.SetPaddingsToZero();
					data.LabelExpression = Enterprise.Data.Expressions.ExpressionInfo.FromString("=DocumentMap.Label");
				}
				_textBox = new NumberingLabels(report, this, services, data, style, index) {Width = list.Width};
			}

			/// <summary>
			/// Services resolve through the text box rather than through the list.
			/// </summary>
			public override object GetService(Type serviceType) => _textBox.GetService(serviceType);

			public string DataCollectionName => null;

			public object LabelValue => null;

			public string Custom => null;

			public CustomPropertyCollection CustomProperties
			{
				get => _customProperties;
				private set => _customProperties = value;
			}

			/// <summary>
			/// Each content item yields exactly one text box, the same object as in
			/// RenderComponents.
			/// </summary>
			public IEnumerable<IReportItem> ReportItems
			{
				get
				{
					yield return _textBox;
				}
			}

			public override IEnumerable<IRenderComponent> RenderComponents
			{
				get
				{
					yield return _textBox;
				}
			}

			public bool NewSection => false;

			/// <summary>
			/// Clamps to the last level, e.g. value 5 with three levels gives index min(4, 2) = 2;
			/// value 0 gives index 1 through Math.Abs. At least one level is expected.
			/// </summary>
			private static ITocLevel GetLevel(ITocList list, int value)
			{
				return list.Levels[Math.Min(Math.Abs(value - 1), list.Levels.Count - 1)];
			}

			public bool ConsumeWhiteSpace => false;

			public PageBreakLocation PageBreak => PageBreakLocation.None;
			public Layout.EndSection EndSection => Layout.EndSection.PageBreak;
		}

		/// <summary>
		/// A separate subclass lets BuildContents recognise the banner with an "is" check; it
		/// passes null to the base for the fourth argument.
		/// </summary>
		private class LicenseBannerNode : DocumentMapNode
		{
			public LicenseBannerNode(string label, string bookmark, int[] levels, IEnumerable<DocumentMapNode> children)
				: base(label, bookmark, levels, null, children)

			{
			}
		}

		/// <summary>
		/// documentMap is a delegate, so the map is only fetched when Contents is first enumerated,
		/// not at construction.
		/// </summary>
		public ReportListItem(IReport report, ITocList item, IProgramServices services, Func<DocumentMapNode> documentMap, Lazy<IItemCollection<ITocLevel>> levels, string licenseBannerText)
		{
			_originalList = item;
			_services = services;
			_levels = levels;
			_licenseBannerText = licenseBannerText;
			
			// Copy values from originals. They aren't changing here.
			if (item is IFixedSizeItem fitem)
			{
				FixedWidth = fitem.FixedWidth;
				FixedHeight = fitem.FixedHeight;
			}
			if (item is IList list)
			{
				CanGrowHorizontally = list.CanGrowHorizontally;
			}

			// contents ITocItems associated with their levels
			// Associated "fake lazy document map as render components" for Lazy enumeration when Contents is accessed.
			_contents = new Lazy<IItemCollection<IListContent>>(() => BuildContents(report, documentMap()));
		}

		/// <summary>
		/// ListContentItem finds the expression evaluator through this forwarding to the wrapped
		/// list.
		/// </summary>
		public object GetService(Type serviceType) => _originalList.GetService(serviceType);

		/// <summary>
		/// Reading RenderComponents triggers the lazy content build.
		/// </summary>
		public IEnumerable<IRenderComponent> RenderComponents => Contents.Cast<IRenderComponent>();

		public string Name => _originalList.Name;
		public string DataElementName => _originalList.DataElementName;
		public DataElementOutput DataElementOutput => _originalList.DataElementOutput;
		public Length Top => _originalList.Top;
		public Length Left => _originalList.Left;
		public Length Width => _originalList.Width;
		public Length Height => _originalList.Height;
		public string Bookmark => _originalList.Bookmark;
		public string ToolTip => _originalList.ToolTip;
		public string Label => _originalList.Label;
		public int ZIndex => _originalList.ZIndex;
		public IStyle Style => _originalList.Style;
		public bool Hidden => _originalList.Hidden;
		public IAction Action => _originalList.Action;
		public string ToggleItem => _originalList.ToggleItem;
		public void Initialize(IDataScope dataContext, IPropertyBag properties) =>
			_originalList.Initialize(dataContext, properties);
		public ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId,
			MouseButton button) => _originalList.OnClick(reportItem, xPosition, yPosition, imageMapId, button);

		public bool IsDynamicallyHidden => _originalList.IsDynamicallyHidden;
		public string StyleName => _originalList.StyleName;
		public PageReportModel.TargetDeviceKind TargetDevice => _originalList.TargetDevice;

		public string OverflowName => _originalList.OverflowName;
		public bool NewSection => _originalList.NewSection;
		public string DataSetName => _originalList.DataSetName;

		public string NoRowsMessage => _originalList.NoRowsMessage;

		public bool NoRows => _originalList.NoRows;

		public bool KeepTogether => _originalList.KeepTogether;

		public bool PageBreakAtStart => _originalList.PageBreakAtStart;

		public bool PageBreakAtEnd => _originalList.PageBreakAtEnd;

		public Layout.EndSection EndSection => _originalList.EndSection;

		public ITextBox NoRowsTextBox => _originalList.NoRowsTextBox;

		public Length FixedWidth
		{
			get => _fixedWidth;
			private set => _fixedWidth = value;
		}

		public Length FixedHeight
		{
			get => _fixedHeight;
			private set => _fixedHeight = value;
		}

		public IEnumerable<IListContent> Contents => _contents.Value;

		public bool CanGrowHorizontally
		{
			get => _canGrowHorizontally;
			private set => _canGrowHorizontally = value;
		}

		/// <summary>
		/// Flattening starts at the root's children at level 1, so the root node itself never
		/// becomes a row.
		/// </summary>
		private IItemCollection<IListContent> BuildContents(IReport report, DocumentMapNode documentMap)
		{
			IEnumerable<DocumentMapNode> childrenToRender = Flatten(documentMap.Children, node => node.Children, 1, MaxLevel), contentsList;
			if (!(report.LicenseLevel == LicenseLevel.Professional || report.LicenseLevel == LicenseLevel.ProfessionalTrial)) // no license
			{
				// The banner has an empty bookmark, level array {0} and no children; it is not
				// flattened, so its null children are never enumerated.
				var info = new LicenseBannerNode(_licenseBannerText, string.Empty, new[] { 0 }, null);
				contentsList = new[] { info }.Concat(childrenToRender);
			}
			else
				contentsList = childrenToRender;
			
			// Nodes with null or empty Levels are dropped before indexing, so row indexes stay
			// contiguous and the banner, when present, is index 0.
			return contentsList
									.Where(node => node.Levels != null && node.Levels.Length > 0)
									.Select((node, index) => (IListContent)new ListContentItem(report, this, _services, node, node is LicenseBannerNode, index)).ToLazyItemCollection();
		}

		/// <summary>
		/// Lazy pre-order walk: each item is yielded before its descendants. A maxLevel of zero or
		/// less means no limit; with maxLevel 2, level-1 and level-2 nodes are yielded and deeper
		/// nodes are cut off.
		/// </summary>
		static IEnumerable<T> Flatten<T>(IEnumerable<T> items, Func<T, IEnumerable<T>> childrenSelector, int currentLevel, int maxLevel)
		{
			if (maxLevel > 0 && currentLevel > maxLevel)
				yield break;

			foreach (T item in items)
			{
				yield return item;

				foreach (T childItem in Flatten(childrenSelector(item), childrenSelector, currentLevel + 1, maxLevel))
				{
					yield return childItem;
				}
			}
		}

		public bool ConsumeWhiteSpace => false;

		/// <summary>
		/// Read from the wrapped list's style on every access, not copied.
		/// </summary>
		public int MaxLevel => _originalList.Style.MaxLevel;

		public IItemCollection<ITocLevel> Levels => _levels.Value;
	}
}
